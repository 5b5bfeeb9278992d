// Stand-in for the Unity engine: rendering, animation, sound and GUI parts as plain data (nothing is drawn or played),
// and the phone bridge, which logs each call and answers as ADSdk does off the phone.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Vector3 size;
        public Bounds bounds { get => new Bounds(transform.position, size); set => size = value.size; }
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera main => Engine.Objects.Where(o => o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>A perspective projection looking down +z from the camera's position.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var d = p - transform.position;
            float k = Screen.height * 0.5f / (Mathf.Max(d.z, 0.01f) * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad));
            return new Vector3(Screen.width * 0.5f + d.x * k, Screen.height * 0.5f + d.y * k, d.z);
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
    }

    public class MeshFilter : Component { public Mesh mesh; }
    public class Material : Object { }
    public class Texture2D : Object { }
    public class Sprite : Object { public Bounds bounds; }
    public class AudioClip : Object { }
    public class Canvas : Behaviour { }

    public struct AnimatorStateInfo
    {
        public bool IsName(string name) => false;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => values[name] = value;
        public void SetFloat(string name, float value) => values[name] = value;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
    }

    public class GUIStyle { public int fontSize; }

    public static class GUI
    {
        /// <summary>Keeps the label's text for the host's screen.</summary>
        public static void Label(Rect position, string text, GUIStyle style) => Engine.labels.Add(text);
    }

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) =>
            Debug.Log("phone: " + methodName + "(" + string.Join(", ", args.Select(a => System.Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture))) + ")");
        /// <summary>Answers true for a bool and 0 for an int; nothing calls back.</summary>
        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return typeof(T) == typeof(bool) ? (T)(object)true : default;
        }
        public T GetStatic<T>(string fieldName) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
