/*
 * Performs a single jump-and-slam attack. Jump turns the boss toward the player and tweens an arc
 * to a wall-clamped target. Dive tweens the boss down with a damage hitbox on and schedules the
 * impact effects, and completion of the slam animation runs EndAttack. EndAttack kills this
 * instance's tweens, restores Corgi control and calls postAttackRoutine; Interrupt clears that
 * callback first, so a cancelled slam reports nothing.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RatatoskrSlam : MonoBehaviour
{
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

    [Header("VFX")]
    public Vector3 VfxScale;
    public AudioClip impactSfx;

    protected Character character;
    protected SkeletonAnimation spineAnim;
    protected Boss boss;
    protected WalkDustVFX dustVFX;
    protected BoxCollider2D wallDetector;
    /// <summary>
    /// One id covers every tween of this instance, so DOTween.Kill and IsTweening act on all of
    /// them together.
    /// </summary>
    protected string tweenId;

    public virtual void Start()
    {
        this.wallDetector = GetComponent<BoxCollider2D>();
        this.boss = GetComponent<Boss>();
        this.spineAnim = this.boss.Monster.torso.spineAnim;
        this.character = this.boss.Monster.CharacterRef;

        this.tweenId = "Slam" + gameObject.GetInstanceID().ToString();
        CGSingleton<EvoManager>.Instance.AddTween(this.tweenId);
    }

    public WalkDustVFX DustVFX
    {
        get => this.dustVFX;
        set => this.dustVFX = value;
    }

    /// <summary>
    /// Returns the current position moved offset.x toward the facing side, clamped to a wall hit by
    /// a ray from the collider's leading edge. Example: facing left at x 10 with offset.x 3 and a
    /// wall hit at distance 1, the target x is 9 instead of 7.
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
        // Corgi movement stays off under this instance id for the whole attack; EndAttack switches
        // it back on with the same id.
        this.boss.Monster.DisableCorgi(this.GetInstanceID());
        this.dustVFX.SetEmissionGrounded(false);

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
        // landPosOffset.y is negated, so a positive value moves the landing point below the
        // current height.
        Vector3 targetPos = CalculateTargetPos(new Vector3(this.landPosOffset.x, -this.landPosOffset.y));

        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => 
        {
            CGSingleton<EvoManager>.Instance.SpawnSlamVfx(targetPos, this.boss.Monster, this.VfxScale);
            PersistentSingleton<SoundManager>.Instance.PlaySound(this.impactSfx, this.boss.transform, false, 1f, true);
        }, this.slamVfxDelay));

        // Damage is taken from the monster's current attack value on every dive.
        this.damageTouch.DamageCaused = this.boss.Monster.attack;
        this.damageTouch.gameObject.SetActive(true);
        // EndAttack is tied to the slam animation's completion, so the attack lasts as long as
        // that animation even if the dive tween finishes first.
        this.spineAnim.state.Complete += EndAttack;
        this.spineAnim.state.SetAnimation(0, "slam", false);
        transform.DOMove(targetPos, this.diveDuration)
            .SetId(this.tweenId)
            .SetEase(this.diveEase)
            .SetDelay(this.diveDelay)
            .OnComplete(() => CGSingleton<CameraSequencer>.Instance.CameraShake(this.camShakeDuration, this.camShakeStrength, this.camShakeVibrato));
    }

    /// <summary>
    /// Interrupt calls this with a null track entry; the entry is never read.
    /// </summary>
    public void EndAttack(Spine.TrackEntry trackEntry)
    {
        DOTween.Kill(this.tweenId);
        this.spineAnim.state.Complete -= EndAttack;
        this.boss.Monster.EnableCorgi(this.GetInstanceID());
        this.damageTouch.gameObject.SetActive(false);

        if (this.postAttackRoutine != null)
        {
            this.postAttackRoutine();
        }
    }

    /// <summary>
    /// True while any tween with this instance's id is active.
    /// </summary>
    public bool IsPlaying()
    {
        return DOTween.IsTweening(this.tweenId);
    }

    public void Interrupt()
    {
        this.postAttackRoutine = null;
        EndAttack(null);
    }
}
