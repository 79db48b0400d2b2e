/*
 * Runs the squirrel boss's acorn toss in stages. Setup turns off the Corgi controller and walks
 * the boss along x back to its starting x. Update moves it each unpaused frame until it arrives,
 * and then it jumps onto its start point. On landing the boss turns left and plays idle, then the
 * toss animation after attackDelay. The animation's "shoot" event throws a pooled acorn, and the
 * acorn's callback ends the attack, which restores control and runs the follow-up routine.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using Spine;
using Spine.Unity;
using UnityEngine;

public class RatatoskrAcornToss : MonoBehaviour {
    [Header("Walk")]
    public float speed;
    /// <summary>
    /// Scales the walk speed only; the sign comes from Setup.
    /// </summary>
    public float speedMultiplier = 1f;

    [Header("Jump")]
    public Ease jumpEase;
    public float jumpDelay;
    public float jumpPower;
    public float jumpDuration;

    [Header("Attack")]
    public float attackDelay = 0.25f;
    
    public VoidDelegate postAttackRoutine;

    protected Character character;
    protected SkeletonAnimation spineAnim;
    protected Boss boss;
    protected RatatoskrBehavior behavior;
    protected Player player;
    /// <summary>
    /// Captured once in Start; it is both the walk's target x and the jump's landing point.
    /// </summary>
    protected Vector3 startingPos;
    protected SimpleObjectPooler acornPooler;
    protected string tweenId;
    protected WalkDustVFX dustVFX;
    /// <summary>
    /// Kept so EndAttack can cancel a toss that has not fired yet.
    /// </summary>
    protected TimedFunction tossFunction;

    protected Vector3 vectorSpeed;
    protected float targetWalkPos;
    /// <summary>
    /// Updated on every walk frame; TossAcorn uses it as the lowest height it aims at.
    /// </summary>
    protected float groundPosY;
    protected bool walk;

    protected const float WALK_ANIM_TIMESCALE = 2.5f;

    protected virtual void Start() {
        acornPooler = GetComponent<SimpleObjectPooler>();
        player = FindObjectOfType<Player>();
        boss = GetComponent<Boss>();
        behavior = GetComponent<RatatoskrBehavior>();
        spineAnim = boss.Monster.torso.spineAnim;
        character = boss.Monster.CharacterRef;
        startingPos = transform.position;
        tweenId = "AcornToss" + gameObject.GetInstanceID();
        EvoManager.Instance.AddTween(tweenId);
    }

    public WalkDustVFX DustVFX {
        get => dustVFX;
        set => dustVFX = value;
    }

    public virtual void Setup() {
        behavior.AddWalkAnimSfx();
        // Keyed by this component's instance id; EndAttack re-enables with the same id.
        boss.Monster.DisableCorgi(GetInstanceID());
        targetWalkPos = startingPos.x;
        // Speed is made positive first, so the direction comes from the position alone and not
        // from a sign left by an earlier run.
        speed = Mathf.Abs(speed);
        if (transform.position.x >= targetWalkPos) {
            speed = -speed;
            if (character.IsFacingRight) {
                character.Flip();
            }
        }
        else if (transform.position.x < targetWalkPos && !character.IsFacingRight) {
            character.Flip();
        }
        // Example: speed 4 and speedMultiplier 1.5 at x 10 with the target at x 2 give a vector of
        // (-6, 0, 0).
        vectorSpeed = new Vector3(speed * speedMultiplier, 0, 0);
        spineAnim.state.SetAnimation(0, "run", true).TimeScale = WALK_ANIM_TIMESCALE;
        walk = true;
    }

    public virtual void Update() {
        // Walking halts during a hit pause and resumes when it ends.
        if (!walk || EvoManager.Instance.HitPaused)
            return;

        HorizontalWalk();
    }

    public void HorizontalWalk() {
        groundPosY = transform.position.y;
        var distance = vectorSpeed * Time.deltaTime;
        transform.Translate(distance, Space.World);

        // Arrival is judged by facing rather than speed sign; Setup turns the boss toward its move,
        // left when it starts exactly at the post, so it arrives there at once.
        if ((character.IsFacingRight && MathUtil.GreaterThanOrEqualTo(transform.position.x, targetWalkPos)) ||
            (!character.IsFacingRight && MathUtil.LessThanOrEqualTo(transform.position.x, targetWalkPos))) {
            behavior.RemoveAnimSfx();
            walk = false;
            Jump();
        }
    }

    public virtual void Jump() {
        var origin = startingPos;
        spineAnim.state.SetAnimation(0, "jump", false);
        transform.DOJump(origin, jumpPower, 0, jumpDuration)
            .SetId(tweenId)
            .SetEase(jumpEase)
            .SetDelay(jumpDelay)
            .OnComplete(() => {
                if (character.IsFacingRight) {
                    // Leaves the boss facing left before every toss.
                    character.Flip();
                }
                PrepareToss();
            });
    }

    public void HandleEvent(TrackEntry entry, Spine.Event e) {
        if (e.Data.Name == "shoot") {
            // Unhooked at once, so a replay of the toss (a hit's resume) throws no second acorn.
            spineAnim.state.Event -= HandleEvent;
            TossAcorn();
        }
    }

    public void PrepareToss() {
        // Hooked before the toss animation starts, so its "shoot" event is caught.
        spineAnim.state.Event += HandleEvent;
        spineAnim.state.SetAnimation(0, "idle", false);
        // Waits attackDelay seconds in idle before playing the toss.
        tossFunction = new TimedFunction(() => {
            spineAnim.state.SetAnimation(0, "toss", false);
        }, attackDelay);
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(tossFunction);
    }

    public void TossAcorn() {
        var acorn = acornPooler.GetPooledGameObject();
        acorn.transform.position = transform.position;
        acorn.GetComponentInChildren<MonsterDamageOnTouch>(true).DamageCaused = boss.Monster.attack;
        var projectile = acorn.GetComponent<AcornBombProjectile>();
        var targetPos = player.transform.position;
        // Clamps the aim to at most the walk's ground height. Example: ground at 1.2 and the
        // player at y 3 give a target y of 1.2.
        targetPos.y = targetPos.y > groundPosY ? groundPosY : targetPos.y;
        // The attack ends when the projectile calls back, not when the animation ends.
        projectile.Shoot(targetPos, boss, () => EndAttack());
    }

    public bool IsPlaying() {
        // True while walking or while the jump tween runs; it is false during the idle wait, the
        // toss and the acorn's flight.
        return walk || DOTween.IsTweening(tweenId);
    }

    public void EndAttack() {
        walk = false;
        // Each step of the teardown is needed for a clean stop at any stage: killing the tween
        // stops a jump in progress, removing the timed function cancels a pending toss, and
        // unhooking the event prevents a throw.
        DOTween.Kill(tweenId);
        CGSingleton<TimedFunctionManager>.Instance.RemoveFunction(tossFunction);
        spineAnim.state.Event -= HandleEvent;
        transform.localEulerAngles = Vector3.zero;
        boss.Monster.EnableCorgi(GetInstanceID());
        if (postAttackRoutine != null) {
            postAttackRoutine();
        }
    }

    public void Interrupt() {
        // Cleared first, so an interrupted toss does not start the next action.
        postAttackRoutine = null;
        EndAttack();
    }
}
