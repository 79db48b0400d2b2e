// Stand-in for the platformer kit's Character and CharacterStates: the facing, the movement and condition states, and the
// abilities, which it runs each frame, and the input manager linked to them.
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class CharacterStates
    {
        public enum MovementStates
        {
            Idle,
            Walking,
            Jumping,
            Dashing,
        }

        public enum CharacterConditions
        {
            Normal,
            Paused,
            Dead,
        }
    }

    public class Character : MonoBehaviour
    {
        public enum FacingDirections
        {
            Left,
            Right,
        }

        public enum CharacterTypes
        {
            Player,
            AI,
        }

        /// <summary>A player character reads the input manager; an AI character has none.</summary>
        public CharacterTypes CharacterType = CharacterTypes.AI;

        public MMStateMachine<CharacterStates.MovementStates> MovementState;
        public MMStateMachine<CharacterStates.CharacterConditions> ConditionState;

        public bool IsFacingRight { get; protected set; }
        public InputManager LinkedInputManager { get; protected set; }
        public Animator _animator { get; protected set; }

        protected virtual void Awake()
        {
            MovementState = new MMStateMachine<CharacterStates.MovementStates>(gameObject, true);
            ConditionState = new MMStateMachine<CharacterStates.CharacterConditions>(gameObject, true);
            IsFacingRight = true;
            _animator = GetComponent<Animator>();
            if (CharacterType == CharacterTypes.Player)
            {
                LinkedInputManager = InputManager.Instance;
            }
        }

        protected virtual void Update()
        {
            CharacterAbility[] abilities = GetComponents<CharacterAbility>();
            foreach (CharacterAbility ability in abilities)
            {
                if (ability.enabled)
                {
                    ability.EarlyProcessAbility();
                }
            }
            foreach (CharacterAbility ability in abilities)
            {
                if (ability.enabled)
                {
                    ability.ProcessAbility();
                }
            }
        }

        /// <summary>Links the character and its abilities to an input manager; with none, nothing reads the input for it.</summary>
        public virtual void SetInputManager(InputManager inputManager)
        {
            LinkedInputManager = inputManager;
            foreach (CharacterAbility ability in GetComponents<CharacterAbility>())
            {
                ability.SetInputManager(inputManager);
            }
        }

        /// <summary>Turns the character around: its scale is mirrored and every ability hears of it.</summary>
        public virtual void Flip()
        {
            IsFacingRight = !IsFacingRight;
            Vector3 scale = transform.localScale;
            scale.x = -scale.x;
            transform.localScale = scale;
            foreach (CharacterAbility ability in GetComponents<CharacterAbility>())
            {
                ability.Flip();
            }
        }
    }
}
