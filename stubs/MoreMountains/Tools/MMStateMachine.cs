// Stand-in for the platformer kit's state machine and input button: a current state that changes on request; a button's state
// follows the input from one frame to the next.
using UnityEngine;

namespace MoreMountains.Tools
{
    public class MMStateMachine<T> where T : struct
    {
        public MMStateMachine(GameObject target, bool triggerEvents)
        {
        }

        public T CurrentState { get; protected set; }

        public virtual void ChangeState(T newState)
        {
            CurrentState = newState;
        }
    }

    public static class MMInput
    {
        public enum ButtonStates
        {
            Off,
            ButtonDown,
            ButtonPressed,
            ButtonUp,
        }

        /// <summary>A virtual button read from the engine's input by its name.</summary>
        public class IMButton
        {
            public MMStateMachine<ButtonStates> State { get; protected set; }
            public string ButtonID;

            public IMButton(string buttonID)
            {
                ButtonID = buttonID;
                State = new MMStateMachine<ButtonStates>(null, false);
            }

            /// <summary>Down on the first frame held, pressed while held, up on the first frame released, then off.</summary>
            internal void Read()
            {
                bool held = Input.GetButton(ButtonID);
                bool wasHeld = State.CurrentState == ButtonStates.ButtonDown || State.CurrentState == ButtonStates.ButtonPressed;
                State.ChangeState(held ? (wasHeld ? ButtonStates.ButtonPressed : ButtonStates.ButtonDown) : (wasHeld ? ButtonStates.ButtonUp : ButtonStates.Off));
            }

            /// <summary>Without reading the input, a down moves on to pressed and an up to off, so neither lasts past its frame.</summary>
            internal void Settle()
            {
                if (State.CurrentState == ButtonStates.ButtonDown || State.CurrentState == ButtonStates.ButtonUp)
                {
                    State.ChangeState(State.CurrentState == ButtonStates.ButtonDown ? ButtonStates.ButtonPressed : ButtonStates.Off);
                }
            }
        }
    }

    public static class GameObjectExtensions
    {
        public static T GetComponentNoAlloc<T>(this GameObject gameObject) where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }
}
