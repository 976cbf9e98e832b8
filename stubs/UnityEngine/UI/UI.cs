// Stand-in for Unity's UI and events: the controls' values, with their change events.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_Listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Slider : MonoBehaviour
    {
        float m_Value;
        public readonly UnityEvent<float> onValueChanged = new UnityEvent<float>();

        /// <summary>Setting a new value invokes onValueChanged.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                // Unity's Slider clamps the value to its minimum and maximum, 0 to 1 by default,
                // before this comparison; this stub keeps any value.
                if (value != m_Value)
                {
                    m_Value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text;
        }

        int m_Value;
        public List<OptionData> options = new List<OptionData>();
        public readonly UnityEvent<int> onValueChanged = new UnityEvent<int>();

        /// <summary>Setting a new value invokes onValueChanged.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                // Unity's Dropdown clamps the index to the options; this stub does not.
                if (value != m_Value)
                {
                    m_Value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public void ClearOptions()
        {
            options.Clear();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                this.options.Add(new OptionData { text = option });
            }
        }
    }
}
