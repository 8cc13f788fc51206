// Stand-in for Unity's UI controls (UnityEngine.UI): plain state and events, nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Image : Graphic
    {
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite;
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Math.Clamp(value, 0f, 1f); } }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour
    {
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_IsOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;
        public float value { get { return m_Value; } set { m_Value = Math.Clamp(value, 0f, 1f); } } // Unity's default range
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        [SerializeField] int m_Value;
        public List<OptionData> options = new List<OptionData>();

        // With no options the value stays; otherwise it is kept within the options.
        public int value { get { return m_Value; } set { if (options.Count > 0) m_Value = Math.Clamp(value, 0, options.Count - 1); } }
        public void ClearOptions() { options.Clear(); m_Value = 0; }
        public void AddOptions(List<string> labels) { foreach (string s in labels) options.Add(new OptionData(s)); }
        public void RefreshShownValue() { } // no caption is drawn
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        /// <summary>
        /// Here this is a plain stored number; Unity's ScrollRect derives it from the content and
        /// viewport and moves the content when it is set.
        /// </summary>
        public float verticalNormalizedPosition { get; set; }
    }
}
