// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): the widgets hold their values and
// raise their events as Unity's do; nothing is drawn and input comes from the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase { }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        /// <summary>
        /// Only listeners added with AddListener are called in this stub. Unity's UnityEvent.Invoke
        /// also calls the persistent listeners set up in the Inspector.
        /// </summary>
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToList()) call(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1, T2>> listeners = new List<UnityAction<T0, T1, T2>>();
        public void AddListener(UnityAction<T0, T1, T2> call) => listeners.Add(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> call in listeners.ToList()) call(arg0, arg1, arg2); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
        public Sprite sprite;
    }

    public class RawImage : Graphic { }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool on;

        /// <summary>Raises onValueChanged when the value changes.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float min, max = 1, current;
        [SerializeField] bool whole;

        public float minValue { get => min; set { min = value; Set(current); } }
        public float maxValue { get => max; set { max = value; Set(current); } }
        public bool wholeNumbers { get => whole; set { whole = value; Set(current); } }
        public float value { get => current; set => Set(value); }

        /// <summary>Clamps to min..max, rounds whole numbers, and raises onValueChanged when the value changes.</summary>
        void Set(float input)
        {
            float clamped = Mathf.Clamp(input, min, max);
            if (whole) clamped = (float)Math.Round(clamped);
            if (clamped == current) return;
            current = clamped;
            onValueChanged.Invoke(clamped);
        }
    }
}
