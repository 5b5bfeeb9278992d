// Stand-in for the Unity engine: the UI components as plain data, and pointer events that the host's tap sends.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class PointerEventData { }

    public class EventTrigger : MonoBehaviour
    {
        /// <summary>
        /// These bodies are empty here; Unity's EventTrigger runs the callbacks registered for the
        /// event.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic { public string text = ""; }
    public class Image : Graphic { public Sprite sprite; }
    public class Selectable : UIBehaviour { public bool interactable = true; }
    public class Button : Selectable { }
    public class Slider : Selectable { public float value; }
    public class Toggle : Selectable { public bool isOn; }
    public class InputField : Selectable { public string text = ""; }
}
