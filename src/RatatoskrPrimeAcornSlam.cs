/*
 * Drives one boss attack as a chain. Setup faces the boss left and starts a walk toward a wall
 * found by a raycast, and Update steps the walk each frame. Climb tweens the boss up the wall, and
 * ShootAcorn drops a random batch of pooled acorn bombs. The last bomb's callback starts Descend,
 * whose end starts a short walk back that finishes in EndAttack. The flags walk, climb and
 * attackDone pick which step runs next, and targetWalkPos holds an x goal, then a y goal, then an
 * x goal again. All tweens share one per-instance id, so EndAttack and Interrupt can stop them
 * together.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class RatatoskrPrimeAcornSlam : MonoBehaviour
{
    [Header("Attack")]
    public int minAcornCount = 6;
    public int maxAcornCount = 8;
    /// <summary>
    /// Gap drawn between consecutive acorns; the first acorn falls with no added delay.
    /// </summary>
    public float minAcornSpawnDelay = 0.6f;
    public float maxAcornSpawnDelay = 1;

    /// <summary>
    /// Range of x distances added to the boss position for each acorn, drawn per acorn; positive
    /// values place acorns to the right of the boss, away from the wall the raycast finds on the
    /// left.
    /// </summary>
    public float minSpawnXOffset = 4;
    public float maxSpawnXOffset = 25;

    /// <summary>
    /// Invoked at the end of EndAttack; Interrupt clears it, so an interrupted attack does not run
    /// it.
    /// </summary>
    public VoidDelegate postAttackRoutine;

    // Walk
    [Header("Walk")]
    public float speed;
    public float speedMultiplier = 1;
    public float viewDistance;
    public Vector2 raycastOffset;
    public LayerMask wallLayer;

    /// <summary>
    /// Length of the walk back after climbing down, measured from where the descent lands.
    /// </summary>
    public float postAttackWalkOffset = 1.5f;

    // Wall
    [Header("Wall")]
    public float rotateDuration = 0.2f;
    public Ease rotateEase = Ease.Linear;
    public float targetHeight;
    /// <summary>
    /// The descent tween stops this far above the starting floor height, and the rotation callback
    /// then snaps the boss down onto the floor.
    /// </summary>
    public float descendLandOffset = 1;

    public Ease climbEase;
    public float climbDuration;

    /// <summary>
    /// Pushes the boss in +x, away from the wall, when the attack ends while it is still on the
    /// wall.
    /// </summary>
    public float wallFallOffset = 1.5f;

    public ParticleSystem WallVFX;

    protected ParticleSystem.EmissionModule em;

    // Components
    protected Character character;
    protected Spine.Unity.SkeletonAnimation spineAnim;
    protected Boss boss;

    protected BoxCollider2D wallDetector;

    protected Vector3 vectorSpeed;
    protected float targetWalkPos;
    protected bool walk;
    protected bool climb;
    protected bool attackDone;
    protected WalkDustVFX dustVFX;
    protected string tweenId;
    protected SimpleObjectPooler acornPooler;

    protected const float WALK_ANIM_TIMESCALE = 2.5f;

    // Start is called before the first frame update
    public virtual void Start()
    {
        wallDetector = GetComponent<BoxCollider2D>();

        acornPooler = GetComponent<SimpleObjectPooler>();
        boss = GetComponent<Boss>();
        spineAnim = boss.Monster.torso.spineAnim;
        character = boss.Monster.CharacterRef;

        // The instance id makes the tween id unique per boss, so DOTween.Kill in EndAttack only
        // stops this object's tweens.
        tweenId = "AcornRain" + gameObject.GetInstanceID().ToString();
        em = WallVFX.emission;

        // Add tweener id for pause
        CGSingleton<EvoManager>.Instance.AddTween(tweenId);
    }

    public WalkDustVFX DustVFX { get => dustVFX; set => dustVFX = value; }
    #region Walk to wall, climb, and earthquake

    public virtual void CalculateWalkPos()
    {
        // Casts left from the left edge of the wall detector box, shifted by raycastOffset, and
        // sets the x goal at the boss position minus the hit distance: a boss at x 10 with a hit 6
        // units away gives targetWalkPos 4.
        Bounds bounds = wallDetector.bounds;
        float halfWidth = bounds.extents.x;                                   // extents is half of the size of the bounds
        RaycastHit2D hit = MMDebug.RayCast(bounds.center - new Vector3(halfWidth, 0)
            + (Vector3)raycastOffset, Vector2.left, viewDistance,
            wallLayer, Color.red);
        targetWalkPos = transform.position.x - hit.distance;
    }

    public virtual void Setup()
    {
        attackDone = false;

        // Takes movement away from the Corgi character until EndAttack re-enables it with the same
        // instance id.
        boss.Monster.DisableCorgi(GetInstanceID());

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
        // Wall particles stay off while walking; Climb and Descend turn them on.
        em.enabled = false;

        Vector3 movement = vectorSpeed * Time.deltaTime;
        transform.Translate(movement, Space.World);

        // Direction of movement reaches target wall
        // Direction post attack movement reaches target position on the field
        if (attackDone)
        {
            // After the descent the walk runs the other way, so its end is tested with >=; before
            // the climb the walk ends at the wall with <=.
            if (MathUtil.GreaterThanOrEqualTo(transform.position.x, targetWalkPos))
            {
                walk = false;
                EndAttack();
            }
        } else
        {
            if (MathUtil.LessThanOrEqualTo(transform.position.x, targetWalkPos))
            {
                walk = false;
                Climb();
            }
        }
    }

    #endregion

    // Throw bomb acorns and boss jumps down
    public void Climb()
    {
        climb = true;
        // Set SFX and VFX
        dustVFX.SetEmissionGrounded(false);
        em.enabled = true;

        // Rotate 90 degrees instead of actual target which is 90 degrees + base rotate
        transform.DORotate(new Vector3(0, 0, -90), rotateDuration).SetId(tweenId)
            .SetEase(rotateEase);

        // Wait for boss to reach the target position before attacking
        targetWalkPos = transform.position.y + targetHeight;
        // targetWalkPos now holds a y goal targetHeight above the floor, and acorns are fired only
        // when this lift completes.
        transform.DOMoveY(targetWalkPos, climbDuration).SetId(tweenId)
            .SetEase(climbEase).OnComplete(() => 
        { 
            ShootAcorn();
        });
    }

    public void ShootAcorn()
    {
        // Integer Random.Range excludes its upper bound, hence the +1: with 6 and 8 the count is
        // 6, 7 or 8.
        int count = Random.Range(minAcornCount, maxAcornCount + 1);
        float spawnDelayAcc = 0;

        for (int i = 0; i < count; i++)
        {
            Vector3 acornPos = transform.position + new Vector3(Random.Range(minSpawnXOffset, maxSpawnXOffset), 0, 0);
            // Each acorn comes from the pooler on this object and is placed and activated before
            // its fall is set up.
            GameObject acornBomb = acornPooler.GetPooledGameObject();
            acornBomb.transform.position = acornPos;
            acornBomb.SetActive(true);

            // Delays add up, so each acorn falls later than the one before: six acorns with gaps
            // of 0.6 to 1 wait 0 for the first and between 3 and 5 seconds for the last.
            AcornBomb acornBombComp = acornBomb.GetComponent<AcornBomb>();

            // Accumulate spawn delay
            if (i > 0){ spawnDelayAcc += Random.Range(minAcornSpawnDelay, maxAcornSpawnDelay); }

            VoidDelegate postComplete = null;

            // Add post attack routine if last acorn to spawn
            if (i == count - 1) 
            { 
                // Only the last acorn's Fall gets a callback, and that acorn carries the largest
                // accumulated delay; the callback starts the descent.
                postComplete = () => 
                { 
                    // A boss that an interrupt has taken off the wall stays down.
                    if (!climb) { return; }
                    attackDone = true;
                    Descend();
                }; 
            }

            // The boss has climbed targetHeight, so subtracting it gives the floor height it
            // started from; each acorn lands there under its own spawn x.
            float groundPosY = transform.position.y - targetHeight;
            Vector3 groundPos = new Vector3(acornPos.x, groundPosY, acornPos.z);

            acornBombComp.Fall(groundPos, boss, spawnDelayAcc, postComplete);
        }
    }

    // Descend by climbing down
    public void Descend()
    {
        dustVFX.SetEmissionGrounded(false);
        em.enabled = true;

        // Turns the boss around for the way down and the walk back.
        character.Flip();

        // Floor height the climb started from; the move tween stops descendLandOffset above it.
        float finalPosY = transform.position.y - targetHeight;
        targetWalkPos = finalPosY + descendLandOffset;
        transform.DOMoveY(targetWalkPos, climbDuration).SetId(tweenId)
            .SetEase(climbEase);

        float delay = climbDuration;
        // The rotation back upright starts only after the move down has taken climbDuration.
        transform.DORotate(Vector3.zero, rotateDuration).SetId(tweenId)
            .SetDelay(delay).SetEase(rotateEase).OnComplete(() => 
            {
                climb = false;
                // Snaps the boss onto the floor, then reuses targetWalkPos as the x goal of the
                // walk back; negating vectorSpeed reverses the walk, and with attackDone set
                // HorizontalWalk ends it in EndAttack.
                Vector3 newPos = transform.position;
                newPos.y = finalPosY;
                transform.position = newPos;

                targetWalkPos = transform.position.x + postAttackWalkOffset;
                vectorSpeed *= -1;
                walk = true;
            });
    }

    public void EndAttack()
    {
        walk = false;
        // Stops every tween with this id, so a climb, descent or rotation halts where it is before
        // the pose is reset.
        DOTween.Kill(tweenId);
        transform.localEulerAngles = Vector3.zero;

        // climb is still true here only if the attack ended while the boss was on the wall.
        if (climb) { transform.position += new Vector3(wallFallOffset, 0, 0); }
        climb = false;

        dustVFX.SetEmissionGrounded(false);
        em.enabled = false;

        boss.Monster.EnableCorgi(GetInstanceID());

        if (postAttackRoutine != null) { postAttackRoutine.Invoke(); }
    }

    public bool IsPlaying() { return walk || DOTween.IsTweening(tweenId); }

    public void Interrupt()
    {
        // Clearing the routine first lets EndAttack do its cleanup without starting what follows a
        // finished attack.
        postAttackRoutine = null;
        EndAttack();
    }
}
