// Stand-in for UnityEngine.EventSystems.EventSystem: the scene's event system keeps the selected game object and tells a
// newly selected object's select handlers.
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

        /// <summary>Selecting the object already selected changes nothing; a new selection calls its OnSelect handlers.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject)
            {
                return;
            }
            currentSelectedGameObject = selected;
            if (selected == null)
            {
                return;
            }
            BaseEventData eventData = new BaseEventData();
            foreach (ISelectHandler handler in selected.GetComponents<ISelectHandler>())
            {
                handler.OnSelect(eventData);
            }
        }
    }
}
