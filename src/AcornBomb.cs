using DG.Tweening;
using UnityEngine;

/// <summary>
/// An acorn that drops from where it was placed onto a point on the ground after a delay, hurting with the boss's attack,
/// and bursts there like a thrown one.
/// </summary>
public class AcornBomb : AcornBombProjectile
{
    public float fallDuration = 0.6f;
    public Ease fallEase = Ease.Linear;
    public MonsterDamageOnTouch damageTouch;

    public void Fall(Vector3 groundPos, Boss boss, float delay, VoidDelegate onDone)
    {
        damageTouch.DamageCaused = boss.Monster.attack;
        Launch(onDone);
        // The delay runs in the tween, so a hit pause holds it too.
        transform.DOMove(groundPos, fallDuration).SetId(tweenId).SetEase(fallEase).SetDelay(delay).OnComplete(() => Land(boss));
    }
}
