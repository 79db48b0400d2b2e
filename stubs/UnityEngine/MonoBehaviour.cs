// Stand-in for UnityEngine.MonoBehaviour and its coroutines: the loop finds the messages (Awake, Start, Update...) by name and runs the coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>Runs the routine at once up to its first yield; the loop resumes it. Not on an inactive object, as in the engine.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            FrameLoop.coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>A running routine: a stack of enumerators (a yielded enumerator runs nested) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        int waitFrame;
        float waitUntilTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Done
        {
            get { return stack.Count == 0; }
        }

        internal void Stop()
        {
            stack.Clear();
        }

        internal bool Ready
        {
            get { return Time.frameCount > waitFrame && Time.time >= waitUntilTime; }
        }

        internal void Resume()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    FrameLoop.Report(e);
                    stack.Clear();
                    return;
                }
                if (stack.Count == 0)
                {
                    // The step turned its object off, which stopped the coroutine.
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitFrame = Time.frameCount;
                waitUntilTime = top.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
                return;
            }
        }
    }
}
