// Stand-in for UnityEngine.Renderer, MeshRenderer, SpriteRenderer and Sprite: keep the values set on them; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f, 1f);
        public bool flipX;
    }

    public class Sprite : Object
    {
    }
}
