/*
 * Runs a wall slam attack. The boss walks left to a wall found by a raycast, climbs it while
 * rotating onto the wall and back, and may fade nearly transparent. It then jumps back toward the
 * player and dives while a slam animation plays. Each step starts from the previous step's
 * completion callback, and EndAttack is hooked to the skeleton's animation Complete event. Tweens
 * share a per-instance id so EndAttack can stop them all, and prevColor carries the skin colour
 * from the fade-out in Climb to the fade-in in Jump and the restore in EndAttack.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class RatatoskrWallSlam : MonoBehaviour
{
    /// <summary>
    /// Time from the start of the dive until the slam VFX and impact sound fire, counted apart from
    /// the dive tween.
    /// </summary>
    public float slamVfxDelay = 0.2f;

    [Header("Jump and Dive")]
    public float minJumpDistance;
    public float maxJumpDistance;
    public Vector2 jumpPosOffset;
    /// <summary>
    /// The dive goes landPosOffset.x across and landPosOffset.y down from where the jump ends.
    /// </summary>
    public Vector2 landPosOffset;
    public float jumpPower;
    public float jumpDuration;
    public Ease jumpEase;
    public float jumpDelay = 0;

    public float diveDuration;
    public float diveDelay = 0;
    public Ease diveEase;

    /// <summary>
    /// Hit box switched on only for the dive; Setup copies the monster's attack value into it.
    /// </summary>
    public MonsterDamageOnTouch damageTouch;

    // Walk
    [Header("Walk")]
    public float speed;
    public float speedMultiplier = 1;
    public float viewDistance;
    public Vector2 raycastOffset;
    public LayerMask wallLayer;

    // Wall
    [Header("Wall")]
    public float rotateDuration = 0.2f;
    public Ease rotateEase = Ease.Linear;
    public float targetHeight;
    /// <summary>
    /// Pushes the boss in +x, away from the wall, when the attack ends while it is still climbing.
    /// </summary>
    public float wallFallOffset = 1.5f;

    public Ease climbEase;
    public float climbDuration;

    public ParticleSystem WallVFX;
    [Header("VFX and SFX")]
    public Vector3 VfxScale;
    public AudioClip impactSfx;

    [Header("Camera Shake")]
    public float camShakeDuration = 0.5f;
    public float camShakeStrength = 1;
    public int camShakeVibrato = 10;

    // Through walls
    [Header("Invisibility")]
    public bool invisible;
    public Ease fadeEase;
    public float fadeInDuration = 0.4f;
    public float fadeOutDuration = 0.7f;
    public float fadeAlpha = 0.05f;
    /// <summary>
    /// Skin colour saved when the fade-out starts, restored by the fade-in and by EndAttack.
    /// </summary>
    [ReadOnly] public Color prevColor;

    protected ParticleSystem.EmissionModule em;

    // Post attack
    public VoidDelegate postAttackRoutine;

    // Components
    protected Character character;
    protected Spine.Unity.SkeletonAnimation spineAnim;
    protected Boss boss;
    protected RatatoskrBehavior behavior;
    protected RatatoskrPrimeBehavior primeBehavior;

    protected BoxCollider2D wallDetector;

    protected Vector3 vectorSpeed;
    protected float targetWalkPos;
    protected bool walk;
    protected bool climb;
    protected WalkDustVFX dustVFX;
    protected string tweenId;

    protected const float WALK_ANIM_TIMESCALE = 2.5f;

    // Start is called before the first frame update
    public virtual void Start()
    {
        wallDetector = GetComponent<BoxCollider2D>();

        boss = GetComponent<Boss>();
        behavior = GetComponent<RatatoskrBehavior>();
        primeBehavior = GetComponent<RatatoskrPrimeBehavior>();

        spineAnim = boss.Monster.torso.spineAnim;
        character = boss.Monster.CharacterRef;

        // The instance id makes the tween id unique per boss, so kills in EndAttack only reach
        // this object's tweens.
        tweenId = "WallSlam" + gameObject.GetInstanceID().ToString();
        em = WallVFX.emission;

        // Add tweener id for pause
        CGSingleton<EvoManager>.Instance.AddTween(tweenId);
    }

    public void AddWalkAnimSfx()
    {
        // RatatoskrBehavior takes precedence when both are attached; with neither attached the
        // call does nothing.
        if (behavior != null) { behavior.AddWalkAnimSfx(); return; }
        if (primeBehavior != null) { primeBehavior.AddWalkAnimSfx(); return; }
    }

    public void AddClimbAnimSfx()
    {
        if (behavior != null) { behavior.AddClimbAnimSfx(); return; }
        if (primeBehavior != null) { primeBehavior.AddClimbAnimSfx(); return; }
    }
    public void RemoveAnimSfx()
    {
        if (behavior != null) { behavior.RemoveAnimSfx(); return; }
        if (primeBehavior != null) { primeBehavior.RemoveAnimSfx(); return; }
    }

    public WalkDustVFX DustVFX { get => dustVFX; set => dustVFX = value; }

    #region Walk to wall, climb, and earthquake

    public virtual void CalculateWalkPos()
    {
        Bounds bounds = wallDetector.bounds;
        float halfWidth = bounds.extents.x;                                   // extents is half of the size of the bounds
        // Casts left from the left edge of the wall detector box and sets the x goal at the boss
        // position minus the hit distance: a boss at x 10 with a hit 6 units away gives
        // targetWalkPos 4.
        RaycastHit2D hit = MMDebug.RayCast(bounds.center - new Vector3(halfWidth, 0)
            + (Vector3)raycastOffset, Vector2.left, viewDistance,
            wallLayer, Color.red);
        targetWalkPos = transform.position.x - hit.distance;
    }

    public virtual void Setup()
    {
        AddWalkAnimSfx();
        boss.Monster.DisableCorgi(GetInstanceID());
        // Refreshed on every attack, so the hit box uses the monster's current attack value.
        damageTouch.DamageCaused = boss.Monster.attack;

        // The wall is searched for on the left, so the boss is turned left before walking.
        if (character.IsFacingRight)
        {
            character.Flip();
        }

        CalculateWalkPos();

        vectorSpeed = new Vector3(speed * speedMultiplier, 0, 0);

        spineAnim.state.SetAnimation(0, "run", true).TimeScale = WALK_ANIM_TIMESCALE;
        walk = true;
    }

    public virtual void Update()
    {
        // The walk halts during hit pause and resumes with the next unpaused frame.
        if (!walk || CGSingleton<EvoManager>.Instance.HitPaused) { return; }

        HorizontalWalk();
    }

    public void HorizontalWalk()
    {        
        em.enabled = false;

        Vector3 movement = vectorSpeed * Time.deltaTime;
        transform.Translate(movement, Space.World);

        // The wall lies to the left, so reaching it is tested with <=.
        if (MathUtil.LessThanOrEqualTo(transform.position.x, targetWalkPos))
        {
            RemoveAnimSfx();
            walk = false;
            Climb();
        }
    }

    public void Climb()
    {
        AddClimbAnimSfx();
        // Set SFX and VFX
        climb = true;
        dustVFX.SetEmissionGrounded(false);
        em.enabled = true;

        // Rotate 90 degrees instead of actual target which is 90 degrees + base rotate
        transform.DORotate(new Vector3(0, 0, -90), rotateDuration).SetId(tweenId)
            .SetEase(rotateEase);

        // The second rotation is timed to end with the climb: with climbDuration 1 and
        // rotateDuration 0.2 it levels the boss from 0.8 to 1.0 seconds.
        float delay = climbDuration - rotateDuration;
        transform.DORotate(Vector3.zero, rotateDuration).SetId(tweenId)
            .SetDelay(delay).SetEase(rotateEase);

        // Wait for boss to reach the target position before attacking
        targetWalkPos = transform.position.y + targetHeight;
        // At the top the boss no longer counts as on the wall, turns to face right and jumps.
        transform.DOMoveY(targetWalkPos, climbDuration).SetId(tweenId)
            .SetEase(climbEase).OnComplete(() =>
        {
            RemoveAnimSfx();
            climb = false;
            character.Flip();
            Jump();
        });

        // The fade-out is the last step, so a visible boss skips only it.
        if (!invisible) { return; }
        // Only alpha changes; the tween drives a local copy and writes it to the skeleton on each
        // update.
        prevColor = spineAnim.Skeleton.GetColor();
        Color skinColor = prevColor;
        DOTween.To(() => skinColor, c => skinColor = c, new Color(prevColor.r, 
            prevColor.g, prevColor.b, fadeAlpha), fadeOutDuration).SetId(tweenId)
            .SetEase(fadeEase).OnUpdate(() => { spineAnim.Skeleton.SetColor(skinColor); });
    }


    #endregion

    #region Jump and Land

    public virtual void Jump()
    {
        em.enabled = false;

        Vector3 jumpPos = transform.position;

        // Example: a boss at x 0 with min 3 and max 10 jumps to x 10 for a player at x 20 with
        // offset 0, and to x 3 for a player at x 1.
        jumpPos.x = Mathf.Clamp(boss.targetPlayer.transform.position.x + jumpPosOffset.x, 
            jumpPos.x + minJumpDistance, jumpPos.x + maxJumpDistance);
        jumpPos.y += jumpPosOffset.y;

        spineAnim.state.SetAnimation(0, "jump", false);

        transform.DOJump(jumpPos, jumpPower, 0, jumpDuration)
            .SetId(tweenId).SetEase(jumpEase)
            .SetDelay(jumpDelay)
            .OnComplete(() =>
        {
            Dive();
        });

        if (!invisible) { return; }
        // The fade-in starts from the current skin colour, which may still be partway through the
        // fade-out, and ends at prevColor.
        Color skinColor = spineAnim.Skeleton.GetColor();
        DOTween.To(() => skinColor, c => skinColor = c, prevColor, fadeInDuration)
            .SetId(tweenId)
            .SetEase(fadeEase).OnUpdate(() => { spineAnim.Skeleton.SetColor(skinColor); });
    }

    // On jump complete
    public virtual void Dive()
    {
        // On jump complete, make boss attack by diving down
        Vector3 targetPos = transform.position;
        // landPosOffset.y is subtracted, so a positive value dives downward.
        targetPos += new Vector3(landPosOffset.x, -landPosOffset.y, 0);
        damageTouch.gameObject.SetActive(true);

        // The VFX position is fixed at the planned landing point even if the dive is cut short.
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() =>
        {
            // On dive vfx delay complete
            CGSingleton<EvoManager>.Instance.SpawnSlamVfx(targetPos,
                boss.Monster, VfxScale);
            PersistentSingleton<SoundManager>.Instance.PlaySound(impactSfx, 
                boss.transform, false);
        }, slamVfxDelay));

        // EndAttack runs on the next Complete event of this animation state, expected from the
        // non-looping slam, and removes itself there.
        spineAnim.state.Complete += EndAttack;
        spineAnim.state.SetAnimation(0, "slam", false);

        // If the slam animation completes before diveDelay plus diveDuration, EndAttack kills this
        // tween and the camera shake never plays.
        transform.DOMove(targetPos, diveDuration)
            .SetId(tweenId).SetDelay(diveDelay).SetEase(diveEase)
            // On dive complete
            .OnComplete(() =>
            {
                CGSingleton<CameraSequencer>.Instance.CameraShake(camShakeDuration,
                    camShakeStrength, camShakeVibrato);
            });
    }

    public void EndAttack(Spine.TrackEntry trackEntry)
    {
        walk = false;
        // A fade still running is cut short with the colour saved at the climb put back; then all
        // tweens with this id are killed, including any pending fade.
        if (invisible && DOTween.IsTweening(tweenId)) { spineAnim.Skeleton.SetColor(prevColor); }
        DOTween.Kill(tweenId);
        // Clears the climb rotation if the attack ended partway through the climb.
        transform.localEulerAngles = Vector3.zero;

        // climb is true only from the start of Climb until the climb tween completes, so the push
        // off the wall happens only when the attack ends during the climb.
        if (climb) { transform.position += new Vector3(wallFallOffset, 0, 0); }
        climb = false;

        dustVFX.SetEmissionGrounded(false);
        em.enabled = false;

        // Unsubscribing makes later Complete events harmless; removing a handler that was never
        // added does nothing, as happens on Interrupt.
        spineAnim.state.Complete -= EndAttack;

        boss.Monster.EnableCorgi(GetInstanceID());

        // Disable damage on touch
        damageTouch.gameObject.SetActive(false);

        if (postAttackRoutine != null) { postAttackRoutine.Invoke(); }
    }

    public bool IsPlaying() { return walk || DOTween.IsTweening(tweenId); }

    public void Interrupt()
    {
        postAttackRoutine = null;
        // The track entry argument is not read, so null is passed.
        EndAttack(null);
    }

    #endregion
}
