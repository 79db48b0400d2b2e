// Stand-in for UnityEngine.UI.Text: a label that keeps the text and colour set on it; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = new Color(0f, 0f, 0f, 1f);
    }
}
