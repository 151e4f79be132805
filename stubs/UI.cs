// Plain stand-in for Unity's UI (UnityEngine.UI: Graphic, Text, Image, RawImage, Selectable,
// Button, Toggle, InputField, CanvasScaler; UnityEngine.Events.UnityEvent<T>), written from the
// game's callers: values are kept, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        readonly List<Action<T0>> listeners = new List<Action<T0>>();

        public void AddListener(Action<T0> _call) { listeners.Add(_call); }
        public void Invoke(T0 _arg) { foreach (Action<T0> call in listeners.ToArray()) call(_arg); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        private float fill = 1f;
        /// <summary>Kept between 0 and 1, as the engine keeps it.</summary>
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool value = true;

        /// <summary>Not copied by Instantiate: listeners belong to the scene's toggle.</summary>
        [NonSerialized] public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>A change raises onValueChanged.</summary>
        public bool isOn
        {
            get => value;
            set
            {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}
