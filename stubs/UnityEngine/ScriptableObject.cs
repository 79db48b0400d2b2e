// Stand-in for UnityEngine.ScriptableObject: a data asset; one loaded from Resources gets the text of its file.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        /// <summary>Receives the data that the asset's file holds after its first line (which names the class).</summary>
        internal virtual void LoadText(string text)
        {
        }
    }
}
