// Stand-in for UnityEngine.Events: actions and events that call their listeners in order; Instantiate carries an event's listeners onto the copy.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [System.Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }

        /// <summary>The copy that Instantiate makes, as of a listener wired in the editor: a listener on an object of the copied
        /// hierarchy calls that object's copy.</summary>
        internal UnityEvent Copy(Dictionary<Object, Object> map)
        {
            var copy = new UnityEvent();
            foreach (UnityAction call in listeners)
            {
                copy.AddListener(call.Target is Object target && map.TryGetValue(target, out Object own)
                    ? (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), own, call.Method) : call);
            }
            return copy;
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
