// Stand-in of Unity's UI package and its events, not the package: the members the game's scripts
// call, holding their values; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        /// <summary>Listeners added at run time are not copied with the object.</summary>
        [NonSerialized]
        public UnityEvent onClick = new UnityEvent();
    }

    /// <summary>Keeps value between 0 and maxValue, as the engine's slider does.</summary>
    public class Slider : MonoBehaviour
    {
        [SerializeField]
        private float sliderValue;
        [SerializeField]
        private float sliderMaxValue = 1f;

        public float value
        {
            get { return sliderValue; }
            set { sliderValue = Math.Clamp(value, 0f, sliderMaxValue); }
        }

        public float maxValue
        {
            get { return sliderMaxValue; }
            set { sliderMaxValue = value; this.value = sliderValue; }
        }
    }

    public class Image : MonoBehaviour
    {
    }

    public class Text : MonoBehaviour
    {
        public string text;
    }
}
