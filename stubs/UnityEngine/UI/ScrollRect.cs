// Stand-in for UnityEngine.UI.ScrollRect: keeps its vertical scroll position (1 at the top, 0 at the bottom); nothing is drawn.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition = 1f;
    }
}
