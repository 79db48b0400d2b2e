/*
 * Runs a boss attack in two stages: Setup casts rays left and right, turns the boss toward the
 * nearer wall and starts a run, and Update then moves it each frame until it reaches a point just
 * short of that wall. At that point SummonMist turns the boss back around and raises a row of
 * pooled mists from the wall outward. The last mist hands control back through EndAttack, which
 * restores the Corgi controller and calls postAttackRoutine. The walk flag links the stages, and
 * Start must run before Setup so the component references exist.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

public class SahaginMistWall : MonoBehaviour
{
    public VoidDelegate postAttackRoutine;
    public string animName = "attack_mist";
    [Header("Walk Parameters")]
    public float speed;
    /// <summary>
    /// Scales the run speed only; the run animation's playback speed stays fixed at
    /// WALK_ANIM_TIMESCALE.
    /// </summary>
    public float speedMultiplier = 1;
    public float viewDistance;
    public Vector2 raycastOffset;
    public LayerMask wallLayer;
    public float addWallDistance = 0.3F;
    [Header("Mist Parameters")]
    public EvoObjectPooler mistPooler;
    public int mistCount;

    public float spawnInterval;
    public float mistSpawnXOffset;
    public float mistSpawnYOffset;
    /// <summary>
    /// Spacing between consecutive mists along the row, added once per mist index on top of
    /// mistSpawnXOffset.
    /// </summary>
    public float xDistance;

    protected Character character;
    protected Spine.Unity.SkeletonAnimation spineAnim;
    protected Boss boss;
    protected SahaginBehavior behavior;
    protected BoxCollider2D wallDetector;
        
    protected Vector3 vectorSpeed;
    /// <summary>
    /// World x the boss stops at, set in Setup from its position plus the signed distance to the
    /// chosen wall.
    /// </summary>
    protected float targetWalkPos;
    protected bool walk;
    protected bool climb;
    
    protected const float WALK_ANIM_TIMESCALE = 2.5F;
    
    public virtual void Start()
    {
        wallDetector = GetComponent<BoxCollider2D>();
        boss = GetComponent<Boss>();
        behavior = GetComponent<SahaginBehavior>();
        
        spineAnim = boss.Monster.torso.spineAnim;
        character = boss.Monster.CharacterRef;
    }
    
    public virtual float CalculateWalkDistance(float directionCoef)
    {    
        // Calculate raycast origin.
        Bounds bounds = wallDetector.bounds;
        float extentX = bounds.extents.x;
        // The ray starts on the detector box's edge on the side being checked, so the distance is
        // measured from the boss's side rather than its center.
        Vector2 origin = (Vector2) bounds.center + new Vector2(extentX * directionCoef, 0) + raycastOffset;
        
        // Calculate raycast direction.
        Vector2 direction = Vector2.right * directionCoef;
        
        // Execute raycast.
        RaycastHit2D raycast = MMDebug.RayCast(origin, direction, viewDistance, wallLayer, Color.red, true);
        // Returns how far the boss may walk and still stop short of the wall: a hit 4.0 units away
        // with addWallDistance 0.3 gives 3.7.
        return raycast.distance - addWallDistance;
    }
    
    public virtual void Setup()
    {
        // Play sfx.
        behavior.AddWalkAnimSfx();

        // Disable corgi controller.
        boss.Monster.DisableCorgi(GetInstanceID());
            
        // The boss will move towards the closest wall.
        float rightWallDistance = CalculateWalkDistance(1);
        float leftWallDistance = CalculateWalkDistance(-1);
        // Ties go right, since only a strictly shorter left distance switches direction; for right
        // 5 and left 3 the boss heads left with directionCoef -1.
        float minDistance = rightWallDistance;
        float directionCoef = 1;
            
        // Determine closest wall.
        if (rightWallDistance > leftWallDistance)
        {
            minDistance = leftWallDistance;
            directionCoef = -directionCoef;
        }
           
        // Flip boss if target wall is not matching current facing direction.
        if (directionCoef > 0 && !character.IsFacingRight || 
            directionCoef < 0 && character.IsFacingRight)
        {
            // After this the facing matches the walk direction, which HorizontalWalk relies on to
            // choose its arrival test.
            character.Flip();
        }
            
        // For a boss at x 10 heading left 3 units the target is 7.
        targetWalkPos = transform.position.x + (minDistance * directionCoef);
        vectorSpeed = new Vector3(speed * directionCoef * speedMultiplier, 0, 0);
        
        // Play animation.
        spineAnim.state.SetAnimation(0, "run", true).TimeScale = WALK_ANIM_TIMESCALE;
        walk = true;
    }
    
    public virtual void Update()
    {
        // Frames in a hit pause are skipped entirely, so the boss neither moves nor checks
        // arrival.
        if (!walk || CGSingleton<EvoManager>.Instance.HitPaused)
            return;
        
        HorizontalWalk();
    }
    
    public void HorizontalWalk()
    {
        Vector3 change = vectorSpeed * Time.deltaTime;
        transform.Translate(change, Space.World);
        
        // Stop boss on arrival.
        bool arrived = false;
        
        if (character.IsFacingRight)
        {
            // Facing right means moving toward larger x, so arrival is reaching or passing the
            // target; the boss is not snapped back if a frame's step carries it past.
            arrived = MathUtil.GreaterThanOrEqualTo(transform.position.x, targetWalkPos);
        }
        else
        {
            arrived = MathUtil.LessThanOrEqualTo(transform.position.x, targetWalkPos);
        }
           
        if (arrived)
        {
            // End walk animation sfx.
            behavior.RemoveAnimSfx();
            behavior.PlayWaveSfx();
            
            // Cleared before SummonMist so Update stops moving the boss and IsPlaying reports
            // false from here on.
            walk = false;
            SummonMist();
        }
    }
    
    public void SummonMist()
    {
        // Invert boss back.
        character.Flip();
        
        // Summon the mists.
        float directionCoef = character.IsFacingRight ? 1 : -1;
        
        // The flip above turns the boss away from the wall, so directionCoef points back into the
        // room and the mists line up from the boss outward.
        for (int i = 0; i < mistCount; i++)
        {
            GameObject mistObj = mistPooler.GetPooledGameObject();
            SahaginMist mist = mistObj.GetComponent<SahaginMist>();
            
            // Mist i sits mistSpawnXOffset plus i times xDistance from the boss: with 1 and 2,
            // mist 2 is 5 units out.
            float spawnXOffset = directionCoef * (mistSpawnXOffset + (xDistance * i));
            mist.transform.position = transform.position + new Vector3(spawnXOffset, mistSpawnYOffset, 0);
            
            if (i == (mistCount - 1))
            {
                // Only the last mist ends the attack; the others are cleared so a reused pooled
                // mist does not carry a routine from an earlier cast.
                mist.postRoutine = EndAttack;
            }
            else
            {
                mist.postRoutine = null;
            }
            
            mist.Init(boss.Monster.attack);

            if (i == 0)
            {
                mist.Ascend();
            }
            else
            {
                // Each later mist rises i times spawnInterval after the first; mist is declared
                // inside the loop, so every delegate keeps its own instance.
                CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(delegate 
                {
                    mist.Ascend();
                },
                i * spawnInterval));
            }
        }
        
        // Play mist animation.
        spineAnim.state.SetAnimation(0, animName, false);
    }
    
    public void EndAttack()
    {
        // Also set here because Interrupt can call this while the boss is still walking; the
        // controller is re-enabled under the same instance ID that Setup used to disable it.
        walk = false;

        // Enable corgi controller.
        boss.Monster.EnableCorgi(GetInstanceID());
        
        if (postAttackRoutine != null)
        {
            postAttackRoutine.Invoke();
        }
    }
    
    public bool IsPlaying()
    {
        // True only during the run; once the mists are being summoned this already returns false.
        return walk;
    }

    public void Interrupt()
    {
        // Clearing the routine first means the interrupted attack ends without chaining into
        // whatever postAttackRoutine would start.
        postAttackRoutine = null;
        EndAttack();
    }
}
