using DG.Tweening;
using UnityEngine;

/// <summary>
/// An acorn thrown in an arc at a point on the ground: its damage child hurts what it touches, and where it lands it
/// bursts with the thrower's slam effect and goes back to its pool. Whoever threw it hears back once, when it is gone,
/// also when it is cut short.
/// </summary>
public class AcornBombProjectile : MonoBehaviour
{
    public float jumpPower = 3;
    public float jumpDuration = 1;
    public Ease jumpEase = Ease.Linear;
    public Vector3 VfxScale = Vector3.one;

    protected VoidDelegate onDone;
    protected string tweenId;

    public void Shoot(Vector3 target, Boss boss, VoidDelegate onDone)
    {
        // Pooled acorns come out inactive, and the thrower leaves them so.
        gameObject.SetActive(true);
        Launch(onDone);
        transform.DOJump(target, jumpPower, 1, jumpDuration).SetId(tweenId).SetEase(jumpEase).OnComplete(() => Land(boss));
    }

    /// <summary>
    /// Keeps the callback and puts this acorn's tweens on the hit pause list.
    /// </summary>
    protected void Launch(VoidDelegate onDone)
    {
        this.onDone = onDone;
        tweenId = "AcornBomb" + gameObject.GetInstanceID();
        CGSingleton<EvoManager>.Instance.AddTween(tweenId);
    }

    protected void Land(Boss boss)
    {
        CGSingleton<EvoManager>.Instance.SpawnSlamVfx(transform.position, boss.Monster, VfxScale);
        gameObject.SetActive(false);
    }

    protected void OnDisable()
    {
        DOTween.Kill(tweenId);
        VoidDelegate done = onDone;
        onDone = null;

        if (done != null)
        {
            done();
        }
    }
}
