// Stand-in for UnityEngine.EventSystems.EventSystem: the scene's event system keeps the selected game object.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject { get; private set; }

        protected void OnEnable()
        {
            current = this;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }
    }
}
