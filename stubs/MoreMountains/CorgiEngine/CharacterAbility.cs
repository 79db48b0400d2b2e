// Stand-in for the platformer kit's character abilities: each reads its input and acts every frame; jump, horizontal movement,
// pause (its button sends the Pause event), button activation and weapon handling do the plain work that the game's scripts rely on.
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class CharacterAbility : MonoBehaviour
    {
        public bool AbilityPermitted = true;

        protected Character _character;
        protected CorgiController _controller;
        protected InputManager _inputManager;
        protected MMStateMachine<CharacterStates.MovementStates> _movement;
        protected MMStateMachine<CharacterStates.CharacterConditions> _condition;

        protected virtual void Start()
        {
            Initialization();
        }

        protected virtual void Initialization()
        {
            _character = GetComponent<Character>();
            _controller = GetComponent<CorgiController>();
            _inputManager = _character.LinkedInputManager;
            _movement = _character.MovementState;
            _condition = _character.ConditionState;
        }

        /// <summary>Reads the input before the abilities act; only a player character, once the ability is initialized.</summary>
        public virtual void EarlyProcessAbility()
        {
            if (_inputManager != null && _condition != null)
            {
                HandleInput();
            }
        }

        protected virtual void HandleInput()
        {
        }

        public virtual void SetInputManager(InputManager inputManager)
        {
            _inputManager = inputManager;
        }

        public virtual void ProcessAbility()
        {
        }

        public virtual void Flip()
        {
        }
    }

    public class CharacterJump : CharacterAbility
    {
        public float JumpHeight = 3f;
        public int NumberOfJumps = 1;
        public int NumberOfJumpsLeft { get; protected set; }

        protected override void Initialization()
        {
            base.Initialization();
            ResetNumberOfJumps();
        }

        public virtual void StoreJumpHeight()
        {
        }

        public virtual void ResetNumberOfJumps()
        {
            NumberOfJumpsLeft = NumberOfJumps;
        }

        protected override void HandleInput()
        {
            if (_inputManager.JumpButton.State.CurrentState == MMInput.ButtonStates.ButtonDown)
            {
                JumpStart();
            }
        }

        /// <summary>Pushes the character up fast enough to rise JumpHeight, while it has jumps left (they come back on the ground).</summary>
        public virtual void JumpStart()
        {
            if (!AbilityPermitted || _condition.CurrentState != CharacterStates.CharacterConditions.Normal || NumberOfJumpsLeft <= 0)
            {
                return;
            }
            NumberOfJumpsLeft--;
            _movement.ChangeState(CharacterStates.MovementStates.Jumping);
            _controller.SetVerticalForce((float)System.Math.Sqrt(2f * JumpHeight * _controller.Gravity));
        }

        public override void ProcessAbility()
        {
            if (_controller.State.IsGrounded && _controller.Speed.y <= 0f)
            {
                if (_movement.CurrentState == CharacterStates.MovementStates.Jumping)
                {
                    _movement.ChangeState(CharacterStates.MovementStates.Idle);
                }
                ResetNumberOfJumps();
            }
        }
    }

    public class CharacterHorizontalMovement : CharacterAbility
    {
        public float WalkSpeed = 6f;
        public float MovementSpeed { get; set; }
        protected float _horizontalMovement;

        protected override void Initialization()
        {
            base.Initialization();
            MovementSpeed = WalkSpeed;
        }

        /// <summary>With the input detection switched off, the movement is left to SetHorizontalMove.</summary>
        protected override void HandleInput()
        {
            if (_inputManager.InputDetectionActive)
            {
                _horizontalMovement = _inputManager.PrimaryMovement.x;
            }
        }

        public virtual void SetHorizontalMove(float value)
        {
            _horizontalMovement = value;
        }

        /// <summary>Moves the character at MovementSpeed in the asked direction, turning it to face that way.</summary>
        public override void ProcessAbility()
        {
            if (!AbilityPermitted || _condition.CurrentState != CharacterStates.CharacterConditions.Normal
                || _movement.CurrentState == CharacterStates.MovementStates.Dashing)
            {
                return;
            }
            if ((_horizontalMovement > 0f && !_character.IsFacingRight) || (_horizontalMovement < 0f && _character.IsFacingRight))
            {
                _character.Flip();
            }
            // This stub sets the horizontal force straight to input times MovementSpeed, with no
            // acceleration, whereas the Corgi Engine eases the speed toward that target.
            _controller.SetHorizontalForce(_horizontalMovement * MovementSpeed);
            UpdateAnimator();
        }

        public virtual void UpdateAnimator()
        {
            if (_movement.CurrentState == CharacterStates.MovementStates.Idle || _movement.CurrentState == CharacterStates.MovementStates.Walking)
            {
                _movement.ChangeState(_horizontalMovement != 0f ? CharacterStates.MovementStates.Walking : CharacterStates.MovementStates.Idle);
            }
        }
    }

    public class CharacterPause : CharacterAbility
    {
        /// <summary>The pause button sends the Pause event.</summary>
        protected override void HandleInput()
        {
            if (_inputManager.PauseButton.State.CurrentState == MMInput.ButtonStates.ButtonDown)
            {
                MMEventManager.TriggerEvent(new CorgiEngineEvent(CorgiEngineEventTypes.Pause));
            }
        }

        public virtual void PauseCharacter()
        {
            GetComponent<Character>().ConditionState.ChangeState(CharacterStates.CharacterConditions.Paused);
        }

        public virtual void UnPauseCharacter()
        {
            GetComponent<Character>().ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);
        }
    }

    public class CharacterButtonActivation : CharacterAbility
    {
        public bool InButtonActivatedZone { get; set; }
        public ButtonActivated ButtonActivatedZone { get; set; }

        /// <summary>The interact button activates the zone the character stands in.</summary>
        protected override void HandleInput()
        {
            if (InButtonActivatedZone && ButtonActivatedZone != null
                && _inputManager.InteractButton.State.CurrentState == MMInput.ButtonStates.ButtonDown)
            {
                ButtonActivatedZone.TriggerButtonAction();
            }
        }
    }

    public class CharacterHandleWeapon : CharacterAbility
    {
        /// <summary>
        /// Empty in this stub, whereas the Corgi Engine's ShootStart makes the current weapon start
        /// firing.
        /// </summary>
        public virtual void ShootStart()
        {
        }
    }
}
