// Stand-in for Unity's UI (UnityEngine.UI) and event system: widgets keep their values; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        /// <summary>
        /// All zero here; in Unity a new Image starts white.
        /// </summary>
        public Color color;
    }

    // a new value calls the listeners, as a click on the toggle does
    public class Toggle : Component
    {
        bool on;
        public System.Action<bool> onValueChanged;

        public bool isOn
        {
            get => on;
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged?.Invoke(value);
                }
            }
        }
    }

    public class Scrollbar : Component
    {
        float current;
        public float value { get => current; set => current = Mathf.Clamp01(value); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
}
