// Stand-in for UnityEngine.UI.Image: keeps its colour and sprite; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public Sprite sprite;
    }
}
