using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// A charging attack: the active weapons fire, and after attackDelay the character dashes DashDistance the way it faces at
/// DashForce.
/// </summary>
public class CharacterCharge : CharacterAbility
{
    public float DashDistance = 3f;
    public float DashForce = 20f;
    public float attackDelay;

    protected CharacterHandlePartWeapon handleWeapon;
    protected TimedFunction dashFunction;
    protected bool dashing;
    protected float dashOrigin;

    /// <summary>
    /// Sets the ability up at once, for one added while the game runs.
    /// </summary>
    public void PublicInitialization()
    {
        Initialization();
    }

    protected override void Initialization()
    {
        base.Initialization();
        handleWeapon = GetComponent<CharacterHandlePartWeapon>();
    }

    /// <summary>
    /// Ignored while a charge is under way.
    /// </summary>
    public void InputAttackRoutine()
    {
        if (dashing || dashFunction != null)
        {
            return;
        }

        handleWeapon.ShootStart();
        dashFunction = new TimedFunction(delegate
        {
            dashFunction = null;
            StartDash();
        }, attackDelay);
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(dashFunction);
    }

    public virtual void StartDash()
    {
        dashing = true;
        dashOrigin = transform.position.x;
        _movement.ChangeState(CharacterStates.MovementStates.Dashing);
    }

    public override void ProcessAbility()
    {
        if (!dashing)
        {
            return;
        }

        if (Mathf.Abs(transform.position.x - dashOrigin) >= DashDistance)
        {
            dashing = false;
            _controller.SetHorizontalForce(0);
            _movement.ChangeState(CharacterStates.MovementStates.Idle);
            return;
        }
        _controller.SetHorizontalForce((_character.IsFacingRight ? 1 : -1) * DashForce);
    }
}
