/*
 * Moves a thrown projectile to its landing point along a DOTween jump arc while rotating it, and
 * can drive a Spine marker. Both tweens share one per-instance id, which OnEnable registers with
 * EvoManager and OnDisable uses to kill them. SetMarker plays the marker's entry animation and
 * then its loop. On disable, the marker plays its exit animation and is deactivated after that
 * animation's length plus 0.1 seconds.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class HellboyScrubProjectile : MonoBehaviour
{
    public Ease jumpEase = Ease.Linear;
    public Ease rotateEase = Ease.Linear;
    public MonsterDamageOnTouch damageOnTouch;
    [MoreMountains.Tools.ReadOnly] public SkeletonAnimation marker;
    protected float jumpDuration;
    protected Vector3 startPos;
    protected Vector3 endPos;
    protected string tweenId;

    protected void OnEnable()
    {
        tweenId = "ScrubProjectile" + GetInstanceID();
        CGSingleton<EvoManager>.Instance.AddTween(tweenId);
    }

    public void Setup(int damage, Vector3 endPos, float endRotation, float jumpPower, float jumpDuration)
    {
        damageOnTouch.DamageCaused = damage;
        // A single jump over the given duration; false leaves positions unsnapped.
        transform.DOJump(endPos, jumpPower, 1, jumpDuration, false).SetId(tweenId).SetEase(jumpEase);
        transform.DORotate(new Vector3(0, 0, endRotation), jumpDuration, RotateMode.Fast).SetId(tweenId).SetEase(rotateEase);
    }

    public void SetMarker(GameObject markerObj)
    {
        marker = markerObj.GetComponent<SkeletonAnimation>();
        // Loop unsubscribes itself, so later completions of the looping animation do not restart
        // it.
        marker.state.Complete += Loop;
        marker.state.SetAnimation(0, "entry", false);
    }

    public void Loop(Spine.TrackEntry trackEntry)
    {
        marker.state.Complete -= Loop;
        marker.state.SetAnimation(0, "loop", true);
    }

    protected void OnDisable()
    {
        if (marker)
        {
            marker.state.Complete -= Loop;
            marker.state.SetAnimation(0, "exit", false);
            // A local copy is needed because marker is cleared before the delayed lambda runs.
            SkeletonAnimation tempMarker = marker;
            marker = null;
            float delayTime = tempMarker.skeleton.Data.FindAnimation("exit").Duration + 0.1f;
            CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => tempMarker.gameObject.SetActive(false), delayTime));
        }
        DOTween.Kill(tweenId);
    }
}
