/*
 * Walks the boss right to a wall found by a raycast, tweens it up that wall, and then calls the
 * routine passed to Setup. Setup turns the boss right and computes the x goal. Update steps the
 * walk each frame until HorizontalWalk sees the goal reached, and then Climb rotates and lifts the
 * boss. Walk and climb sound cues go to whichever of the two Ratatoskr behaviour components is
 * attached.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class RatatoskrWallClimb : MonoBehaviour
{
    [Header("Walk")]
    // Walk
    public float speed;
    public float speedMultiplier = 1;
    public float viewDistance;
    public Vector2 raycastOffset;
    public LayerMask wallLayer;

    [Header("Wall")]
    // Wall
    public float rotateDuration = 0.2f;
    public Ease rotateEase = Ease.Linear;
    public float targetHeight;
    public float walkOffset = 2;

    public Ease climbEase;
    public float climbDuration;

    // VFX
    public ParticleSystem WallVFX;
    [Header("VFX")]
    public Vector3 VfxScale;

    protected ParticleSystem.EmissionModule em;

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
    protected VoidDelegate postRoutine;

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

        em = WallVFX.emission;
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
        // Casts right from the right edge of the wall detector box and sets the goal walkOffset
        // past the hit: a boss at x 0, a wall hit 10 units away and walkOffset 2 give
        // targetWalkPos 12.
        RaycastHit2D hit = MMDebug.RayCast(bounds.center + new Vector3(halfWidth, 0) +
            (Vector3)raycastOffset, Vector2.right, viewDistance,
            wallLayer, Color.red);
        targetWalkPos = transform.position.x + hit.distance + walkOffset;
    }

    public virtual void Setup(VoidDelegate postRoutine)
    {
        // The walk sound added here is removed in HorizontalWalk once the goal is reached, before
        // Climb adds the climb sound.
        AddWalkAnimSfx();
        // The routine may be null; Climb invokes it with ?. only after the lift finishes.
        this.postRoutine = postRoutine;

        boss.Monster.DisableCorgi(GetInstanceID());

        // The wall is searched for on the right, so the boss is turned right if needed.
        if (!character.IsFacingRight)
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

        // The walk ends once x reaches or passes the goal, and the walk sound is dropped before
        // the climb starts.
        if (MathUtil.GreaterThanOrEqualTo(transform.position.x, targetWalkPos))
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
        dustVFX.SetEmissionGrounded(false);
        em.enabled = true;

        // Rotate 90 degrees instead of actual target which is 90 degrees + base rotate
        transform.DORotate(new Vector3(0, 0, 90), rotateDuration).SetEase(rotateEase);

        // These tweens carry no id and are not registered with EvoManager, so id-based kills and
        // pauses do not reach them; targetWalkPos is reused as a y goal targetHeight above the
        // current height.
        targetWalkPos = transform.position.y + targetHeight;
        transform.DOMoveY(targetWalkPos, climbDuration).SetEase(climbEase)
            .OnComplete(() =>
            {
                // The climb sound is removed only when the lift completes, just before the routine
                // runs.
                RemoveAnimSfx();
                postRoutine?.Invoke();
            });
    }

    #endregion

}
