// Stand-in for UnityEngine.Renderer and MeshRenderer: keeps the sorting order set on it; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public class MeshRenderer : Renderer
    {
    }
}
