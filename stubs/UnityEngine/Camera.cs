// Stand-in for UnityEngine.Camera: an orthographic camera's size and aspect, and the main camera; nothing is rendered.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;

        /// <summary>The camera on the object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }
    }
}
