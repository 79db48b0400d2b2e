// Stand-in for UnityEngine.EventSystems' event data and the select handler that the event system calls.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }
}
