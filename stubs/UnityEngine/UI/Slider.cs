// Stand-in for UnityEngine.UI.Slider: a value kept between 0 and its maximum; a change calls the onValueChanged
// listeners.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public float maxValue = 1f;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        [SerializeField] float m_Value;

        public float value
        {
            get { return m_Value; }
            set
            {
                float clamped = Mathf.Clamp(value, 0f, maxValue);
                if (m_Value != clamped)
                {
                    m_Value = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }
    }
}
