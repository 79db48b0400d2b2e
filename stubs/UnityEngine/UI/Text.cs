// Stand-in for UnityEngine.UI.Text: a label that keeps the text and colour set on it; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = new Color(1f, 1f, 1f, 1f);
    }
}
