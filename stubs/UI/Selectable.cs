// Stand-in for Unity (not the engine): Selectable, Button and Slider.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>A control the user can press or drag (see UiProbe).</summary>
    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }

        // The target graphic as an Image, else the object's own Image.
        public Image image => targetGraphic as Image ?? GetComponent<Image>();
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    /// <summary>A value in 0..1; setting a new value tells onValueChanged.</summary>
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        private float current;

        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get => current;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool notify)
        {
            input = Mathf.Clamp01(input);
            if (current == input) return;
            current = input;
            if (notify) onValueChanged.Invoke(input);
        }
    }
}
