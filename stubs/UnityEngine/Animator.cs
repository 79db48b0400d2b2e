// Stand-in for the engine's Animator and state machine behaviours: the controller's states, each with its behaviours; entering
// a state calls their OnStateEnter. Bool parameters are taken and not kept; no transitions.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, List<StateMachineBehaviour>> states = new Dictionary<string, List<StateMachineBehaviour>>();

        public void SetBool(string name, bool value)
        {
        }

        /// <summary>Puts a behaviour on a state of the controller, as the controller asset would hold it.</summary>
        public void AddBehaviour(string stateName, StateMachineBehaviour behaviour)
        {
            if (!states.ContainsKey(stateName))
            {
                states.Add(stateName, new List<StateMachineBehaviour>());
            }
            states[stateName].Add(behaviour);
        }

        /// <summary>Enters the state on layer 0: each of its behaviours hears of it.</summary>
        public void Play(string stateName)
        {
            if (!states.TryGetValue(stateName, out List<StateMachineBehaviour> behaviours))
            {
                return;
            }
            foreach (StateMachineBehaviour behaviour in behaviours)
            {
                behaviour.OnStateEnter(this, new AnimatorStateInfo(), 0);
            }
        }
    }
}
