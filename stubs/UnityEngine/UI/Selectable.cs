// Stand-in for UnityEngine.UI's selectable controls: a button calls its onClick listeners when the host clicks it; a toggle
// calls its onValueChanged listeners when its value changes. A control keeps its colours and its up/down navigation.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors;
        public Navigation navigation;
    }

    [System.Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
    }

    /// <summary>The controls that stand above and below this one for the up and down inputs.</summary>
    [System.Serializable]
    public struct Navigation
    {
        public Selectable selectOnUp;
        public Selectable selectOnDown;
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
