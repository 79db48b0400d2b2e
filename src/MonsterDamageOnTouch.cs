/*
 * Applies a monster hit to whatever this trigger collider touches: it tints the victim, starts the
 * enemy's attacked routine or the camera hit effect, knocks it back, damages it, damages this
 * object, plays a sound and starts a hit pause. Awake fixes the transform that velocity is sampled
 * from and finds the owning Monster up the hierarchy. OnCollideWithDamageable uses GetMonster to
 * find a victim Monster, either directly or through a HealthSyncher. It stores the side of the hit
 * in flipped, which decides the knockback direction. The weapons and projectiles in this folder
 * add or fetch this component and set its damage and target layer.
 */
using System.Collections;
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class MonsterDamageOnTouch : DamageOnTouch
{
    /// <summary>
    /// Number of red tint cycles per hit; the whole blink lasts BLINK_LOOP_DURATION, so each tween
    /// step lasts 0.4 / 8 = 0.05 s.
    /// </summary>
    public const int BLINK_LOOP_COUNT = 8;
    public const float BLINK_LOOP_DURATION = 0.4f;
    public const string HIT_ANIMATION_NAME = "hitstop";
    /// <summary>
    /// Scales the invincibility time only when the victim is the player.
    /// </summary>
    public const float INVINCIBILITY_MULTIPLIER = 1.5f;

    [ReadOnly]
    public Transform controllerTransform;
    [ReadOnly]
    public bool flipped;
    [ReadOnly]
    public Monster owner;

    protected override void Awake()
    {
        base.Awake();

        // Takes the immediate parent as the controller transform, which ComputeVelocity then
        // samples every frame; a root object, such as a pooled projectile, samples itself.
        if (controllerTransform == null)
        {
            controllerTransform = transform.parent != null ? transform.parent : transform;
        }

        // Climbs parent by parent and stops at the first object with a Monster. Without a parent
        // the loop body does nothing and owner keeps its inspector value. With parents but no
        // Monster among them, owner ends up null.
        Transform parent = transform.parent;

        do
        {
            if (parent != null)
            {
                owner = parent.GetComponent<Monster>();
                parent = parent.parent;
            }
        } while (parent != null && owner == null);
    }

    protected override void OnCollideWithDamageable(Health health)
    {
        // 무적이면 리턴
        if (health.Invulnerable)
        {
            return;
        }

        // True when the victim stands to the left of this collider; the knockback code below uses
        // it to point the push away from the hit.
        flipped = health.transform.position.x < transform.position.x;

        bool applyKnockback = true;
        _colliderCorgiController = null;
        Monster victim = GetMonster(health);

        // 피격 모션
        if (victim)
        {
            // 색상 틴트 효과
            Hashtable hash = new Hashtable();
            // Yoyo loops of 0.05 s each, going to red and back, so the tint lasts 0.4 s in total.
            hash.Add("duration", BLINK_LOOP_DURATION / BLINK_LOOP_COUNT);
            hash.Add("targetColor", Color.red);
            hash.Add("loopCount", BLINK_LOOP_COUNT);
            hash.Add("loopType", LoopType.Yoyo);
            victim.Tint(hash);

            if (victim.IsEnemy)
            {
                victim.GetComponent<Enemy>().PerformAttackedRoutine(InvincibilityDuration);
            }
            else
            {
                CGSingleton<CameraLookDown>.Instance.OnHit();
            }

            // A victim Monster can opt out of knockback, and it supplies its own CorgiController
            // so no component lookup is needed.
            applyKnockback = victim.applyKnockBack;
            _colliderCorgiController = victim.ControllerRef;
        }
        // 몬스터 아니면 Corgi Controller 추출
        if (_colliderCorgiController == null)
        {
            // Covers non-monster targets and monsters whose ControllerRef is null; for a monster
            // the lookup repeats ControllerRef, so it can still stay null and knockback is then
            // skipped.
            if (victim)
            {
                _colliderCorgiController = victim.ControllerRef;
            }
            else
            {
                _colliderCorgiController = health.gameObject.GetComponentNoAlloc<CorgiController>();
            }
        }

        // 넉백 처리
        if (applyKnockback && _colliderCorgiController != null && DamageCausedKnockbackForce != Vector2.zero && !_colliderHealth.Invulnerable)
        {
            // _velocity comes from ComputeVelocity as previous minus current position over
            // deltaTime, so it points against the controller's motion. Example: a move from x=1 to
            // x=1.1 in 0.02 s gives -5.
            Vector2 currentSpeed = _colliderCorgiController.Speed + _velocity;
            // knockbackForce 초기화
            _knockbackForce.x = -1 * Mathf.Sign(currentSpeed.x) * DamageCausedKnockbackForce.x;
            // Whatever sign the speed gave, the push is forced away from this collider: for a
            // victim at x=2 and a collider at x=5, flipped is true, so +3 becomes -3. Only the
            // magnitude of DamageCausedKnockbackForce.x survives.
            if (flipped && _knockbackForce.x > 0f || !flipped && _knockbackForce.x < 0f)
            {
                _knockbackForce.x = -_knockbackForce.x;
            }
            _knockbackForce.y = DamageCausedKnockbackForce.y;
            // Set Force
            if (DamageCausedKnockbackType == KnockbackStyles.SetForce)
            {
                _colliderCorgiController.SetForce(_knockbackForce);
            }
            // Add Force
            if (DamageCausedKnockbackType == KnockbackStyles.AddForce)
            {
                _colliderCorgiController.AddForce(_knockbackForce);
            }

            // 날아다니는 모드인 경우 처리
            if (victim)
            {
                EnemyAIFlyPatrol flyAI = victim.GetComponent<EnemyAIFlyPatrol>();
                if (flyAI)
                {
                    flyAI.KnockBack();
                }
            }
        }

        // Example: 0.5 s invincibility, 0.1 s pause and 0.05 s delay give 0.65 s, and 0.975 s for
        // the player. The pause time is added so that protection outlasts the freeze.
        float invincibilityTime = InvincibilityDuration + CGSingleton<EvoManager>.Instance.HitPauseDuration + CGSingleton<EvoManager>.Instance.HitPauseDelay;
        if (victim && victim.IsPlayer)
        {
            // 플레이어일땐 무적시간 늘림
            invincibilityTime *= INVINCIBILITY_MULTIPLIER;
        }
        // The same time is passed as both the flicker and the invincibility duration of Corgi's
        // Health.Damage.
        _colliderHealth.Damage(DamageCaused, gameObject, invincibilityTime, invincibilityTime);
        // SelfDamage below ignores a total of zero.
        SelfDamage(DamageTakenEveryTime + DamageTakenDamageable);

        if (victim)
        {
            if (victim.parts.ContainsKey(BodyPartSlot.MOUTH))
            {
                victim.parts[BodyPartSlot.MOUTH].LockAnimation(HIT_ANIMATION_NAME);
            }

            // A surviving victim gets the hit sound. A killed non-boss enemy gets the death sound,
            // and a killed player or boss gets neither.
            if (_colliderHealth.CurrentHealth > 0)
            {
                CGSingleton<EvoManager>.Instance.PlayHitSfx(victim.transform);
            }
            else if (victim.IsEnemy && !victim.IsBoss)
            {
                CGSingleton<EvoManager>.Instance.PlayDeathSfx(victim.transform);
            }
        }

        // Objects tagged IgnorePause still take the damage and effects above and only skip the hit
        // pause.
        if (health.gameObject.tag == "IgnorePause")
        {
            return;
        }

        // 맞은 쪽의 레이어에 따라 히트 포즈
        if (health.gameObject.layer == LayerMask.NameToLayer("Enemies"))
        {
            CGSingleton<EvoManager>.Instance.EnemyHitPause();
        }
        else if (health.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            CGSingleton<EvoManager>.Instance.PlayerHitPause();
        }
    }

    protected override void SelfDamage(int damage)
    {
        // A zero amount returns before the base call, so no self-damage processing runs for it.
        if (damage == 0)
        {
            return;
        }

        base.SelfDamage(damage);
    }

    /// <summary>
    /// Returns the Monster on the Health's object or, failing that, the Monster on a
    /// HealthSyncher's synchedHealth; returns null when neither exists.
    /// </summary>
    protected Monster GetMonster(Health health)
    {
        Monster monster = health.GetComponent<Monster>();
        if (monster == null)
        {
            // 플레이어인 경우
            HealthSyncher healthSyncher = health.GetComponent<HealthSyncher>();
            if (healthSyncher)
            {
                monster = healthSyncher.synchedHealth.GetComponent<Monster>();
            }
        }

        return monster;
    }

    protected override void ComputeVelocity()
    {
        // Samples controllerTransform rather than this transform, so a child hitbox reports its
        // controller's motion.
        _velocity = (_lastPosition - (Vector2)controllerTransform.position) / Time.deltaTime;
        _lastPosition = controllerTransform.position;
    }
}
