/*
 * Runs the queen bee's sting dash: Setup locks onto the boss's current target position, turns the
 * boss toward it, starts the non-looping attack animation and launches the dash tween. A damage
 * hitbox is switched on only while the dash moves. The end of the animation, through EndAttack,
 * kills the dash, hides the hitbox and calls the follow-up routine. Interrupt goes through the
 * same EndAttack path but drops the follow-up first.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using Spine.Unity;
using UnityEngine;

public class QueenBeeSting : MonoBehaviour {
    public Ease moveEase;
    public float moveDuration = 1f;
    public float moveDelay = 0.5f;
    public string animName = "fly_attack";
    public MonsterDamageOnTouch damageOnTouch;
    public Vector2 raycastOffset;
    public float viewDistance;
    public LayerMask wallLayer;
    public GameObject attackVfx;
    public AudioClip attackSfx;
    public VoidDelegate postAttackRoutine;

    protected SkeletonAnimation spineAnim;
    protected BoxCollider2D wallDetector;

    protected Boss boss;
    protected QueenBeeBehavior behavior;
    protected Character bossCharacter;
    /// <summary>
    /// Unique per instance and registered with EvoManager, so DOTween.Kill in EndAttack stops only
    /// this boss's dash.
    /// </summary>
    protected string tweenId;

    protected Player targetPlayer;
    protected Vector2 targetPos;

    protected void Start() {
        boss = GetComponent<Boss>();
        behavior = GetComponent<QueenBeeBehavior>();
        bossCharacter = boss.Monster.CharacterRef;
        wallDetector = GetComponent<BoxCollider2D>();
        spineAnim = boss.Monster.torso.spineAnim;
        tweenId = "QueenBeeSting" + gameObject.GetInstanceID();
        EvoManager.Instance.AddTween(tweenId);
    }

    public void Setup() {
        targetPlayer = boss.targetPlayer;
        // Copied once here, so the dash goes to where the player stood at the start of the attack
        // and does not follow later movement.
        targetPos = targetPlayer.transform.position;
        FacePlayer();

        spineAnim.state.ClearTrack(0);
        spineAnim.state.SetAnimation(0, animName, false);
        // Hooked before the dash starts; EndAttack unhooks it, so each Setup adds exactly one
        // handler.
        spineAnim.state.Complete += EndAttack;

        Sting();
    }

    public void Sting() {
        FacePlayer();
        Instantiate(attackVfx, transform.position, Quaternion.identity);
        PersistentSingleton<SoundManager>.Instance.PlaySound(attackSfx, boss.transform);
        
        // Refreshed on every sting, so the hitbox always deals the monster's current attack value.
        damageOnTouch.DamageCaused = boss.Monster.attack;

        // The hitbox is on only between OnStart and OnComplete, so the dash does no harm during
        // the moveDelay wind-up.
        transform.DOMove(targetPos, moveDuration)
            .SetId(tweenId)
            .SetEase(moveEase)
            .SetDelay(moveDelay)
            .OnStart(() => {
                behavior.PlayStingSfx();
                
                damageOnTouch.gameObject.SetActive(true);
            })
            .OnComplete(() => {
                damageOnTouch.gameObject.SetActive(false);
            });
    }

    /// <summary>
    /// Flips only when the boss faces away from the player's x; at an equal x it keeps its current
    /// facing.
    /// </summary>
    public void FacePlayer() {
        if ((bossCharacter.IsFacingRight && transform.position.x > targetPlayer.transform.position.x) ||
            (!bossCharacter.IsFacingRight && transform.position.x < targetPlayer.transform.position.x))
            bossCharacter.Flip();
    }

    /// <summary>
    /// Casts from the collider's leading edge and stops the target short of the wall hit by half
    /// the collider's width. Example: with extents.x 1, facing right and a hit at x 10, targetPos.x
    /// becomes 9, and y stays at the boss's height.
    /// </summary>
    protected void CalculateWallDistance(Vector2 rayDirection) {
        var bounds = wallDetector.bounds;
        var extentsX = bounds.extents.x;
        var rayMaxWallDistance = new Vector2(extentsX * rayDirection.x, 0f);
        
        var hit = MMDebug.RayCast((Vector2)bounds.center + rayMaxWallDistance + raycastOffset, rayDirection, viewDistance, wallLayer, Color.cyan);
        targetPos = hit.point;

        if (bossCharacter.IsFacingRight) {
            targetPos.x -= wallDetector.bounds.extents.x;
        }
        else {
            targetPos.x += wallDetector.bounds.extents.x;
        }

        targetPos.y = transform.position.y;
    }

    public void EndAttack(Spine.TrackEntry trackEntry) {
        spineAnim.state.Complete -= EndAttack;
        // OnComplete does not run on kill, so the damage hitbox of a dash killed early is put away
        // here.
        DOTween.Kill(tweenId);
        damageOnTouch.gameObject.SetActive(false);
        
        if (postAttackRoutine != null) {
            postAttackRoutine();
        }
    }

    /// <summary>
    /// The follow-up is cleared before EndAttack, so an interrupted sting does not chain into the
    /// next action.
    /// </summary>
    public void Interrupt() {
        postAttackRoutine = null;
        EndAttack(null);
    }
}
