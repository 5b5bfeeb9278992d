// Stand-in for the Unity engine: objects, components, the frame loop, time, input, preferences and resources.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed, pendingDestroy;
        string _name = "";
        public virtual string name { get => _name; set => _name = value; }

        static Object Live(Object o) => (object)o == null || o.destroyed ? null : o;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object b ? this == b : o == null && Live(this) == null;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;
        internal Object Copy() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t)
        {
            if (Live(obj) == null) return;
            if (t <= 0) { obj.pendingDestroy = true; Engine.destroyQueue.Add(obj); }
            else Engine.timedDestroys.Add((obj, Time.time + t));
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }
    }

    public class ScriptableObject : Object { }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, asset, dontDestroy;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when a tag that is not
        /// defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            asset = Engine.buildingAsset > 0;
            if (!asset) Engine.objects.Add(this);
            // Every object gets a RectTransform in this stub, whereas Unity gives a plain
            // Transform to objects outside a canvas, so casting transform to RectTransform works
            // on any object here.
            transform = new RectTransform();
            Attach(transform);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !asset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Engine.Activate(this);
            else if (was && !activeInHierarchy) Engine.Deactivate(this);
        }

        /// <summary>An active object by name, or by a path of names such as "PropSetting/btn1".</summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => !o.destroyed && o.activeInHierarchy && Named(o.transform, name));
        static bool Named(Transform t, string path)
        {
            int slash = path.LastIndexOf('/');
            if (slash < 0) return t.name == path;
            return t.name == path.Substring(slash + 1) && t.parent != null && Named(t.parent, path.Substring(0, slash));
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (!asset) Engine.Register(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(System.Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in r.types)
                    if (GetComponent(t) == null) AddComponent(t);
            var c = (Component)System.Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour && Engine.loading == 0 && activeInHierarchy) Engine.Activate(this);
            return c;
        }

        public Component GetComponent(System.Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public bool CompareTag(string t) => tag == t;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.tag == t;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour m && gameObject.activeInHierarchy)
                {
                    if (value) Engine.Activate(gameObject);
                    else if (m.onEnabled) { m.onEnabled = false; Engine.Send(m, "OnDisable"); }
                }
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Call { owner = this, method = methodName, due = Time.time + time });
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Call { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });
        public void CancelInvoke() => Engine.invokes.RemoveAll(c => c.owner == (object)this);
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(c => c.owner == (object)this && c.method == methodName);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var r = new Coroutine { owner = this, routine = routine };
            Engine.routines.Add(r);
            // The coroutine runs to its first yield at once, as in Unity. On an inactive object,
            // though, Step drops it silently, whereas Unity refuses to start it and logs an error.
            Engine.Step(r);
            return r;
        }
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root => _parent == null ? this : _parent.root;
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var pos = position; var rot = rotation;
            bool was = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (!was && gameObject.activeInHierarchy && Engine.loading == 0) Engine.Activate(gameObject);
            else if (was && !gameObject.activeInHierarchy) Engine.Deactivate(gameObject);
        }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var d = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void Translate(Vector3 translation) => position = position + rotation * translation;
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// A settable field in this stub; in Unity, rect is read-only and computed from the anchors
        /// and size.
        /// </summary>
        public Rect rect;
        /// <summary>
        /// Maps straight to the x and y of localPosition and ignores anchors and pivot, which Unity
        /// takes into account.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame = -1;
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public virtual bool isDone => done;
        public float progress { get; internal set; }
    }

    /// <summary>Done on the frame after it was asked for, as an asynchronous load is.</summary>
    public class ResourceRequest : AsyncOperation
    {
        readonly int frame = Engine.frame;
        public override bool isDone => Engine.frame > frame;
        public Object asset { get; internal set; }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)] public sealed class SerializeField : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Field)] public sealed class HideInInspector : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Class)] public sealed class ExecuteInEditMode : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : System.Attribute
    {
        public readonly System.Type[] types;
        public RequireComponent(params System.Type[] types) { this.types = types; }
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }

    public static class Time
    {
        /// <summary>
        /// These values advance only when the host runs a frame: time by timeScale/60 and
        /// realtimeSinceStartup by 1/60 whatever the scale, whereas Unity's values follow the real
        /// clock.
        /// </summary>
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
    }

    /// <summary>
    /// Only Escape exists in this stub, whereas Unity's KeyCode has a member for every key.
    /// </summary>
    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 and assignable in this stub, whereas in Unity these are read-only
        /// and report the real screen.
        /// </summary>
        public static int width = 1280, height = 720;
    }

    public static class Application
    {
        /// <summary>
        /// Stored but without effect in this stub, which always steps frames of 1/60 s.
        /// </summary>
        public static int targetFrameRate;
        /// <summary>
        /// Settable in this stub, and the host points it at the save folder; in Unity it is
        /// read-only.
        /// </summary>
        public static string persistentDataPath = ".";
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
    }

    /// <summary>Kept in a file under persistentDataPath, so progress survives a restart.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string loaded;
        static string Path => System.IO.Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        static Dictionary<string, object> Data
        {
            get
            {
                if (loaded == Path) return data;
                loaded = Path;
                data = new Dictionary<string, object>();
                if (File.Exists(Path))
                    foreach (var line in File.ReadAllLines(Path))
                    {
                        var p = line.Split('\t');
                        var inv = System.Globalization.CultureInfo.InvariantCulture;
                        data[p[1]] = p[0] == "i" ? int.Parse(p[2], inv) : p[0] == "f" ? float.Parse(p[2], inv) : (object)p[2];
                    }
                return data;
            }
        }
        static void Set(string key, object value)
        {
            Data[key] = value;
            // Every Set rewrites the whole file at once, whereas Unity keeps changes in memory
            // until PlayerPrefs.Save or quit.
            File.WriteAllLines(Path, data.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + kv.Key + "\t" +
                System.Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture)));
        }
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
    }

    /// <summary>Prefabs come from the host's builder; ScriptableObjects from &lt;path&gt;.json in the build's Resources folder.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly System.Text.Json.JsonSerializerOptions json = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, System.Type type)
        {
            if (!cache.TryGetValue(path, out var o))
            {
                var file = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".json");
                // ScriptableObjects are read from JSON files beside the build rather than from
                // Unity assets, and every other path is handed to the host's builder.
                if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(file))
                    o = (Object)System.Text.Json.JsonSerializer.Deserialize(File.ReadAllText(file), type, json);
                else if (Engine.PrefabBuilder != null)
                {
                    Engine.buildingAsset++;
                    try { o = Engine.PrefabBuilder(path); } finally { Engine.buildingAsset--; }
                }
                if (o != null) cache[path] = o;
            }
            return type.IsInstanceOfType(o) ? o : null;
        }
        /// <summary>
        /// The asset is loaded synchronously at the call and progress is 1 at once, so only isDone
        /// waits a frame, whereas Unity loads in the background.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path), progress = 1 };
    }

    /// <summary>The host's side of the engine: runs frames, builds scenes and prefabs, sends messages.</summary>
    public static class Engine
    {
        internal class Call { public MonoBehaviour owner; public string method; public float due, rate; }

        public static readonly Dictionary<string, System.Action> SceneBuilders = new Dictionary<string, System.Action>();
        public static System.Func<string, Object> PrefabBuilder;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<Call> invokes = new List<Call>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(Object obj, float due)> timedDestroys = new List<(Object, float)>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<string> labels = new List<string>();
        internal static int loading, buildingAsset, frame;
        static float fixedTime;

        public static IEnumerable<GameObject> Objects => objects.Where(o => o.activeInHierarchy);
        public static IEnumerable<GameObject> All => objects;
        public static IReadOnlyList<string> Labels => labels;

        /// <summary>A fresh start: every object is gone (no messages are sent), time starts again, preferences read from dataPath.</summary>
        public static void Reset(string dataPath)
        {
            Application.persistentDataPath = dataPath;
            foreach (var o in objects.ToArray()) Mark(o);
            objects.Clear(); behaviours.Clear(); colliders.Clear(); bodies.Clear(); invokes.Clear(); routines.Clear();
            timedDestroys.Clear(); destroyQueue.Clear(); labels.Clear(); Input.down.Clear(); Resources.cache.Clear();
            SceneManagement.SceneManager.Reset();
            Time.time = Time.realtimeSinceStartup = fixedTime = 0;
            Time.timeScale = 1;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)System.Math.Round(seconds * 60); i > 0; i--) Frame();
        }

        public static void PressKey(KeyCode key) { Input.down.Add(key); Frame(); }

        /// <summary>Sends a message to every active behaviour, as Unity does for OnApplicationPause.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var b in behaviours.ToArray()) if (b.isActiveAndEnabled) Send(b, message, args);
        }

        /// <summary>Sends a message to the components of one object, as UnitySendMessage does.</summary>
        public static void SendMessage(GameObject go, string message, params object[] args)
        {
            foreach (var c in go.components.OfType<MonoBehaviour>().ToArray()) Send(c, message, args);
        }

        public static void Frame()
        {
            frame++;
            Time.realtimeSinceStartup += 1 / 60f;
            SceneManagement.SceneManager.Process();
            StartPending();
            Time.deltaTime = Time.fixedDeltaTime;
            for (fixedTime += Time.timeScale / 60f; fixedTime >= Time.fixedDeltaTime - 1e-5f; fixedTime -= Time.fixedDeltaTime)
            {
                Each("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;
            StartPending();
            Each("Update");
            foreach (var c in invokes.Where(c => c.due <= Time.time).OrderBy(c => c.due).ToList())
            {
                if (!invokes.Contains(c)) continue;
                if (c.owner.destroyed) { invokes.Remove(c); continue; }
                if (c.rate > 0) c.due += c.rate; else invokes.Remove(c);
                Send(c.owner, c.method);
            }
            foreach (var d in timedDestroys.Where(d => d.due <= Time.time).ToList()) { timedDestroys.Remove(d); Object.Destroy(d.obj); }
            foreach (var r in routines.ToArray()) if (r.frame != frame && !(r.wait is WaitForEndOfFrame)) Step(r);
            labels.Clear();
            Each("OnGUI");
            foreach (var r in routines.ToArray()) if (r.wait is WaitForEndOfFrame) Step(r);
            while (destroyQueue.Count > 0)
            {
                var q = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in q) DestroyNow(o);
            }
            Input.down.Clear();
        }

        static void StartPending()
        {
            foreach (var b in behaviours.ToArray())
                if (!b.started && b.awoken && b.isActiveAndEnabled && !b.destroyed) { b.started = true; Send(b, "Start"); }
        }

        static void Each(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled && Method(b.GetType(), message, 0) != null) Send(b, message);
        }

        internal static void Step(Coroutine r)
        {
            if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); return; }
            if (r.wait is AsyncOperation op && !op.isDone) return;
            r.frame = frame;
            if (!r.routine.MoveNext()) { routines.Remove(r); return; }
            r.wait = r.routine.Current;
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour m) behaviours.Add(m);
            else if (c is Collider col) colliders.Add(col);
            else if (c is Rigidbody b) bodies.Add(b);
        }

        internal static void Activate(GameObject go)
        {
            if (loading > 0 || !go.activeInHierarchy) return;
            foreach (var c in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
                if (c.enabled && !c.onEnabled && !c.destroyed && go.activeInHierarchy) { c.onEnabled = true; Send(c, "OnEnable"); }
            }
            foreach (var t in go.transform.children.ToArray()) Activate(t.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.OfType<MonoBehaviour>().ToArray())
                if (c.onEnabled) { c.onEnabled = false; Send(c, "OnDisable"); }
            foreach (var t in go.transform.children.ToArray()) Deactivate(t.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is Component c)
            {
                if (c is MonoBehaviour m && m.onEnabled) { m.onEnabled = false; Send(m, "OnDisable"); }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                Forget(c);
                return;
            }
            var go = obj as GameObject;
            if (go == null) { obj.destroyed = true; return; }
            if (go.activeInHierarchy) Deactivate(go);
            go.transform.parent?.children.Remove(go.transform);
            Mark(go);
        }

        static void Mark(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (var c in go.components) { c.destroyed = true; Forget(c); }
            foreach (var t in go.transform.children) Mark(t.gameObject);
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour m) { behaviours.Remove(m); invokes.RemoveAll(i => i.owner == (object)m); routines.RemoveAll(r => r.owner == (object)m); }
            else if (c is Collider col) colliders.Remove(col);
            else if (c is Rigidbody b) bodies.Remove(b);
        }

        /// <summary>Clones a GameObject with its children and components; references inside point at the clones.</summary>
        internal static Object Clone(Object original)
        {
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            var copy = CloneTree(src, null, map);
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)).ToList()) Remap(c, map);
            if (Engine.loading == 0) Activate(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(parent == null ? src.name + "(Clone)" : src.name) { tag = src.tag, active = src.active };
            map[src] = go; map[src.transform] = go.transform;
            var t = go.transform;
            t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
            ((RectTransform)t).rect = ((RectTransform)src.transform).rect;
            if (parent != null) { t.parent = parent; t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; }
            foreach (var c in src.components.Where(c => !(c is Transform)))
            {
                var n = (Component)c.Copy();
                if (n is MonoBehaviour m) m.awoken = m.onEnabled = m.started = false;
                go.Attach(n);
                map[c] = n;
            }
            foreach (var child in src.transform.children.ToArray()) CloneTree(child.gameObject, t, map);
            return go;
        }

        static void Remap(Component c, Dictionary<object, object> map)
        {
            for (var type = c.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out var n)) f.SetValue(c, n);
                    else if (v is System.Array a)
                    {
                        var b = (System.Array)a.Clone();
                        for (int i = 0; i < b.Length; i++)
                            if (b.GetValue(i) is Object e && map.TryGetValue(e, out var ne)) b.SetValue(ne, i);
                        f.SetValue(c, b);
                    }
                }
        }

        static readonly Dictionary<(System.Type, string, int), MethodInfo> methods = new Dictionary<(System.Type, string, int), MethodInfo>();
        static MethodInfo Method(System.Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= args).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name, args)] = m;
        }

        /// <summary>Calls a method by name, as Unity's messages and Invoke do; a missing method is no error.</summary>
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var m = Method(b.GetType(), message, args.Length);
            if (m == null) return;
            try { m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }
}
