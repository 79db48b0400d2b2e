// Stand-in for UnityEngine.RectTransform: the transform of a UI object, made by new GameObject(name, typeof(RectTransform));
// its anchored position is its local position in the plane.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
