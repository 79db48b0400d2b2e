/*
 * Performs a repeated jump-and-dive attack. Each jump tweens the boss in an arc on the side facing
 * the player, and each dive tweens it down while a damage hitbox is active. When the slam
 * animation completes, the attack either starts another jump or finishes. Setup rolls the number
 * of jumps, and EndAttack counts them down; on the last one it re-enables Corgi movement and calls
 * postAttackRoutine. All tweens share one per-instance id, so EndAttack can kill them together.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RatatoskrPogoSlam : MonoBehaviour
{
    /// <summary>
    /// Passed to the int overload of Random.Range, whose upper bound is exclusive, so 3 and 5 give
    /// 3 or 4 jumps.
    /// </summary>
    public int minjumpCount = 3;
    public int maxjumpCount = 5;

    [Header("Jump and Dive")]
    public Vector2 jumpPosOffset;
    public Vector2 landPosOffset;
    public float jumpPower;
    public float jumpDuration;
    public Ease jumpEase;
    public float jumpDelay;
    public float diveDuration;
    public float diveDelay;
    public Ease diveEase;
    public float slamVfxDelay = 0.2f;
    public MonsterDamageOnTouch damageTouch;
    public VoidDelegate postAttackRoutine;

    [Header("Camera Shake")]
    public float camShakeDuration = 0.5f;
    public float camShakeStrength = 1.0f;
    public int camShakeVibrato = 10;

    [Header("Wall")]
    public float viewDistance;
    public Vector2 raycastOffset;
    public LayerMask wallLayer;

    [Header("VFX and SFX")]
    public Vector3 VfxScale;
    public AudioClip impactSfx;

    protected Character character;
    protected SkeletonAnimation spineAnim;
    protected Boss boss;
    protected int jumpCount;
    protected BoxCollider2D wallDetector;
    protected WalkDustVFX dustVFX;
    protected string tweenId;

    public virtual void Start()
    {
        this.wallDetector = GetComponent<BoxCollider2D>();
        this.boss = GetComponent<Boss>();
        this.spineAnim = this.boss.Monster.torso.spineAnim;
        this.character = this.boss.Monster.CharacterRef;
        // The instance id keeps tween ids distinct between objects that both use this component.
        this.tweenId = "PogoSlam" + gameObject.GetInstanceID().ToString();
        CGSingleton<EvoManager>.Instance.AddTween(this.tweenId);
    }

    public WalkDustVFX DustVFX
    {
        get => this.dustVFX;
        set => this.dustVFX = value;
    }

    public virtual void Setup()
    {
        // Damage is set once per attack here, not once per dive.
        this.damageTouch.DamageCaused = this.boss.Monster.attack;
        this.dustVFX.SetEmissionGrounded(false);
        this.jumpCount = Random.Range(this.minjumpCount, this.maxjumpCount);
        Jump();
    }

    /// <summary>
    /// Returns the current position moved offset.x toward the facing side, stopped at a wall when
    /// the ray from the collider's front edge hits one closer. Example: facing right at x 0 with
    /// offset.x 4, a hit at distance 2.5 gives 2.5 and no hit gives 4. offset.y is added unchanged.
    /// </summary>
    public virtual Vector3 CalculateTargetPos(Vector3 offset)
    {
        Bounds bounds = this.wallDetector.bounds;
        float horzOffset = bounds.extents.x;
        Vector2 direction = Vector2.left;

        if (this.character.IsFacingRight)
        {
            horzOffset = -horzOffset;
            direction = Vector2.right;
        }

        Vector2 raycastPos = (Vector2)bounds.center - new Vector2(horzOffset, 0) + this.raycastOffset;
        RaycastHit2D raycastHit2D = MMDebug.RayCast(raycastPos, direction, this.viewDistance, this.wallLayer, Color.red);
        Vector3 targetPos = transform.position;

        if (this.character.IsFacingRight)
        {
            float distance = targetPos.x + offset.x;
            float wallDist = targetPos.x + raycastHit2D.distance;

            if (raycastHit2D.collider != null && wallDist < distance)
            {
                targetPos.x = wallDist;
            }
            else
            {
                targetPos.x = distance;
            }

            targetPos.y += offset.y;
        }
        else
        {
            float distance = targetPos.x - offset.x;
            float wallDist = targetPos.x - raycastHit2D.distance;

            if (raycastHit2D.collider != null && wallDist > distance)
            {
                targetPos.x = wallDist;
            }
            else
            {
                targetPos.x = distance;
            }

            targetPos.y += offset.y;
        }

        return targetPos;
    }

    public virtual void Jump()
    {
        // Corgi control is switched off under this component's instance id; EndAttack re-enables
        // it with the same id.
        this.boss.Monster.DisableCorgi(this.GetInstanceID());

        // The boss turns to face the player before the target is computed, so the jump goes toward
        // them.
        if (transform.position.x < this.boss.targetPlayer.transform.position.x)
        {
            if (!this.character.IsFacingRight)
            {
                this.character.Flip();
            }
        }
        else
        {
            if (this.character.IsFacingRight)
            {
                this.character.Flip();
            }
        }

        Vector3 targetPos = CalculateTargetPos(this.jumpPosOffset);
        this.spineAnim.state.SetAnimation(0, "jump", false);
        transform.DOJump(targetPos, this.jumpPower, 0, this.jumpDuration)
            .SetId(this.tweenId)
            .SetEase(this.jumpEase)
            .SetDelay(this.jumpDelay)
            .OnComplete(() => Dive());
    }

    public virtual void Dive()
    {
        // landPosOffset.y is negated, so a positive value moves the dive downward.
        Vector3 targetPos = CalculateTargetPos(new Vector3(this.landPosOffset.x, -this.landPosOffset.y));

        // The impact effect and sound are scheduled slamVfxDelay after the dive starts,
        // independent of the move tween.
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() =>
        {
            CGSingleton<EvoManager>.Instance.SpawnSlamVfx(targetPos, this.boss.Monster, this.VfxScale);
            PersistentSingleton<SoundManager>.Instance.PlaySound(this.impactSfx, this.boss.transform, false, 1f, true);
        }, this.slamVfxDelay));

        this.damageTouch.gameObject.SetActive(true);
        // EndAttack runs when the slam animation completes, not when the dive tween does.
        this.spineAnim.state.Complete += EndAttack;
        this.spineAnim.state.SetAnimation(0, "slam", false);
        transform.DOMove(targetPos, this.diveDuration)
            .SetId(this.tweenId)
            .SetEase(this.diveEase)
            .SetDelay(this.diveDelay)
            .OnComplete(() => CGSingleton<CameraSequencer>.Instance.CameraShake(this.camShakeDuration, this.camShakeStrength, this.camShakeVibrato));
    }

    public void EndAttack(Spine.TrackEntry trackEntry)
    {
        DOTween.Kill(this.tweenId);
        this.spineAnim.state.Complete -= EndAttack;
        this.damageTouch.gameObject.SetActive(false);
        // With jumpCount 3, EndAttack runs three times: the first two runs call Jump again and the
        // third ends the attack.
        this.jumpCount -= 1;

        if (jumpCount > 0)
        {
            Jump();
        }
        else
        {
            this.boss.Monster.EnableCorgi(this.GetInstanceID());

            if (this.postAttackRoutine != null)
            {
                this.postAttackRoutine();
            }
        }
    }

    public bool IsPlaying()
    {
        return DOTween.IsTweening(this.tweenId);
    }

    /// <summary>
    /// Zeroing jumpCount and clearing the callback make EndAttack finish at once without notifying
    /// the owner.
    /// </summary>
    public void Interrupt()
    {
        this.jumpCount = 0;
        this.postAttackRoutine = null;
        EndAttack(null);
    }
}
