// Stand-in for UnityEngine.Camera: an orthographic camera's size and aspect; nothing is rendered.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;
    }
}
