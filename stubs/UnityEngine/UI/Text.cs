// Stand-in for UnityEngine.UI.Text: a label that keeps the text set on it; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}
