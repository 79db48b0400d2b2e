/*
 * Flies a pooled projectile along a single DOTween jump arc to a target point while rotating it.
 * Awake builds a per-instance tween id, Start registers that id with EvoManager, Toss starts the
 * tweens and OnDisable kills them so a pooled object doesn't keep moving.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class MonsterHomingArcProjectile : Projectile
{
    protected string tweenId;

    public Ease shootEase;
    public float startingRotation = -45;
    public float shootPower;
    public float shootDuration = 1.5f;
    public float defaultDistance = 2f;

    protected override void Awake()
    {
        base.Awake();

        // The instance id keeps the tween id unique, so DOTween.Kill in OnDisable stops only this
        // projectile's tweens.
        tweenId = "HomingArcProjectile" + gameObject.GetInstanceID();
    }

    protected virtual void Start()
    {
        CGSingleton<EvoManager>.Instance.AddTween(tweenId);
    }

    public virtual void Toss(Vector3 targetPos, float directionMultiplier)
    {
        transform.localEulerAngles = new Vector3(0f, 0f, startingRotation);

        // Rotates from startingRotation to -90° when directionMultiplier is 1, or to 90° when it
        // is -1, while one jump of height shootPower reaches targetPos in shootDuration.
        transform.DORotate(new Vector3(0f, 0f, -90 * directionMultiplier), shootDuration, RotateMode.Fast).SetId(tweenId);
        transform.DOJump(targetPos, shootPower, 1, shootDuration).SetEase(shootEase).SetId(tweenId);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        DOTween.Kill(tweenId);
    }
}
