/*
 * Lets the grounded player hold down on the vertical axis to pan the camera below its normal view,
 * then brings it back and returns control. Update drives a five-state machine: NONE waits for down
 * input, WAIT holds for startupTime, DOWN lowers the camera, UP raises it back, and HIT is a
 * cooldown after OnHit. While a look-down runs, the normal camera controller and the player's
 * speed component are disabled, and EndDownMovement is the one place that re-enables them. Start
 * caches references through EvoManager's player, so that player must exist before this component
 * starts.
 */
using System.Collections;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class CameraLookDown : CGSingleton<CameraLookDown>
{
    /// <summary>
    /// Camera whose transform is moved directly while the camera controller is switched off.
    /// </summary>
    public Camera targetCamera;
    public float startupTime = 0.5f;
    public float camDownSpeed = 10f;
    public float camUpSpeed = 40f;
    public float maxDistanceOffset = 10f;

    protected Transform cameraTransform;

    /// <summary>
    /// Y the camera started from and the lowest Y it may reach, both captured in StartDownMovement;
    /// e.g. a start of 5 with maxDistanceOffset 10 gives 5 and -5.
    /// </summary>
    protected float highYPos;
    protected float lowYPos;

    protected CamDownState state = CamDownState.NONE;

    protected EvoCameraController cameraController;
    protected CountdownTimer waitTimer;
    protected MMStateMachine<CharacterStates.CharacterConditions> playerCondition;
    protected CorgiController playerController;
    protected Monster playerMonster;

    protected void Start()
    {
        cameraController = GetComponent<EvoCameraController>();
        cameraTransform = targetCamera.transform;
        Player player = EvoManager.Instance.player;
        playerMonster = player.Monster;
        playerController = playerMonster.ControllerRef;
        playerCondition = playerMonster.CharacterRef.ConditionState;
    }

    protected void Update()
    {
        // A paused or airborne player freezes the state machine as it is, so the WAIT and HIT
        // timers do not tick and the camera does not move until the player lands again.
        if ((playerCondition.CurrentState == CharacterStates.CharacterConditions.Paused) || !playerController.State.IsGrounded)
        {
            return;
        }

        // Jump is checked before the input-detection test, so it cancels a look-down even when
        // input detection is off.
        if (JumpDown())
        {
            return;
        }

        if (!InputManager.Instance.InputDetectionActive)
        {
            return;
        }

        float direction = Input.GetAxis(InputManager.Instance._axisVertical);
        switch (state)
        {
            case CamDownState.NONE:
                // Only a negative axis value starts the look-down; zero or up does nothing in
                // NONE.
                if (direction < 0)
                {
                    StartDownMovement();
                }
                break;
            case CamDownState.DOWN:
                // Releasing or pushing up while moving down switches to UP, which then returns the
                // camera whatever the stick does.
                if (MathUtil.GreaterThanOrEqualTo(direction, 0))
                {
                    state = CamDownState.UP;
                }
                else
                {
                    MoveDown();
                }
                break;
            case CamDownState.UP:
                MoveUp();
                break;
            case CamDownState.WAIT:
                // Letting go during the startup wait cancels before the camera has moved, so
                // EndDownMovement just restores the components and the state.
                if (MathUtil.GreaterThanOrEqualTo(direction, 0))
                {
                    waitTimer = null;
                    EndDownMovement();
                    return;
                }
                waitTimer.Update();
                if (waitTimer.HasElapsed())
                {
                    waitTimer = null;
                    state = CamDownState.DOWN;
                }
                break;
            case CamDownState.HIT:
                // After a hit, a new look-down is blocked until startupTime has run out.
                waitTimer.Update();
                if (waitTimer.HasElapsed())
                {
                    waitTimer = null;
                    state = CamDownState.NONE;
                }
                break;
        }
    }

    protected bool JumpDown()
    {
        // Acts only while a look-down or the hit cooldown is active; in NONE it returns false and
        // Update carries on.
        if (InputManager.Instance.JumpButton.State.CurrentState == MMInput.ButtonStates.ButtonDown
            && state != CamDownState.NONE)
        {
            waitTimer = null;
            EndDownMovement();
            return true;
        }
        return false;
    }

    protected void StartDownMovement()
    {
        // Input, force, movement state and animator are all zeroed before speedRef is disabled, so
        // the player stands idle instead of keeping its last velocity while the camera pans.
        InputManager.Instance.SetMovement(Vector2.zero);
        playerController.SetForce(Vector2.zero);
        playerMonster.CharacterRef.MovementState.ChangeState(CharacterStates.MovementStates.Idle);
        playerMonster.speedRef.SetHorizontalMove(0);
        playerMonster.speedRef.UpdateAnimator();

        playerMonster.speedRef.enabled = false;
        // The controller is turned off so it does not pull the camera back to the player each
        // frame.
        cameraController.enabled = false;
        highYPos = cameraTransform.position.y;
        lowYPos = highYPos - maxDistanceOffset;
        waitTimer = new CountdownTimer(startupTime, false, 1f);
        state = CamDownState.WAIT;
    }

    public void EndDownMovement()
    {
        // Also clears HIT, which is why OnHit sets its own state after calling this.
        state = CamDownState.NONE;
        cameraController.enabled = true;
        playerMonster.speedRef.enabled = true;
    }

    public void OnHit()
    {
        // Hits outside a look-down change nothing.
        if (state == CamDownState.NONE)
        {
            return;
        }
        EndDownMovement();
        waitTimer = new CountdownTimer(startupTime, false, 1f);
        state = CamDownState.HIT;
    }

    protected float GetTargetY(Vector3 targetPos)
    {
        // The "yMin" entry must be a boxed float. The higher floor wins, e.g. lowYPos -5 and a
        // bounds yMin of -2 stop the camera at -2.
        Hashtable camPosAdjust = cameraController.CheckCameraBounds(targetPos);
        return Mathf.Max(lowYPos, (float)camPosAdjust["yMin"]);
    }

    protected void MoveDown()
    {
        if (EvoManager.Instance.HitPaused)
        {
            return;
        }

        // The step scales with frame time: speed 10 and a 0.02 s frame move 0.2 units along the
        // camera's up vector.
        Vector3 movement = cameraTransform.up * Time.deltaTime * camDownSpeed;
        Vector3 targetPos = cameraTransform.position - movement;
        float minY = GetTargetY(targetPos);
        // Keeps the camera between the bounded floor and its starting height.
        targetPos.y = Mathf.Clamp(targetPos.y, minY, highYPos);
        cameraTransform.position = targetPos;
    }

    protected void MoveUp()
    {
        if (EvoManager.Instance.HitPaused)
        {
            return;
        }

        // With the default speeds the camera rises four times faster than it falls (40 against
        // 10).
        Vector3 movement = cameraTransform.up * Time.deltaTime * camUpSpeed;
        Vector3 targetPos = cameraTransform.position + movement;
        // Clamping makes the last step land exactly on highYPos, so the Approximately test below
        // is met and the look-down ends.
        targetPos.y = Mathf.Clamp(targetPos.y, lowYPos, highYPos);
        cameraTransform.position = targetPos;
        if (Mathf.Approximately(targetPos.y, highYPos))
        {
            EndDownMovement();
        }
    }
}
