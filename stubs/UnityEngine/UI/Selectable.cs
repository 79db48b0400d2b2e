// Stand-in for UnityEngine.UI's selectable controls, which keep their colours: a button calls its onClick listeners when the host clicks it; a toggle
// calls its onValueChanged listeners when its value changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        [SerializeField] bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}
