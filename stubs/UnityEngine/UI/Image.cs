// Stand-in for UnityEngine.UI.Image: keeps its colour, sprite and fill amount; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public Sprite sprite;
        public float fillAmount = 1f;
    }
}
