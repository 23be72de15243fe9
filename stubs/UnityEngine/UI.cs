// Stand-in for the Unity engine: UI components (data only; nothing is drawn or clicked by the engine).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Slider : Behaviour
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_Value;

        [field: System.NonSerialized] public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        // Clamped to 0..1; listeners hear only real changes.
        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Behaviour
    {
        /// <summary>
        /// A plain field in this stub, so setting it notifies no one, unlike Unity's Toggle, whose
        /// isOn setter raises onValueChanged.
        /// </summary>
        public bool isOn;
    }

    public class Outline : Behaviour
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
    }
}
