/*
 * Drops an egg straight down until it touches a platform, snaps it to the platform's top and
 * hatches a monster from the assigned pool there. The hatchling gets the egg's attack and health,
 * is registered for hit pause and activated. postHatchRoutine is then called once so the egg layer
 * can track the monster. Deactivating the egg resets it to falling for reuse from its pool.
 */
using UnityEngine;
using MoreMountains.Tools;

public class SigrunEgg : MonoBehaviour
{
    public float fallSpeed = 20;
    public float moveSpeed = 10;
    
    public LayerMask platformLayer;
    public EvoObjectPooler monsterPooler;
    
    public VoidDelegate postHatchRoutine;
    
    public float landOffsetY = 0.62F;

    [ReadOnly]
    public int attack;
    [ReadOnly]
    public int health;
    
    protected Vector3 moveDirection;
    protected Collider2D platform;
    
    // To be acquired.
    protected Monster monster;
    protected bool fall;
    
    protected void Start()
    {
        Init();
    }
    
    protected void Init()
    {
        moveDirection = Vector3.down;
        fall = true;
    }
    
    protected void Update()
    {
        if (!fall || CGSingleton<EvoManager>.Instance.HitPaused)
            return;
        
        // Moves in local space each frame, and does not move during HitPaused frames.
        transform.Translate(moveDirection * Time.deltaTime * fallSpeed);
    }
    
    protected void OnTriggerEnter2D(Collider2D collider)
    {
        // OR-ing the collider's layer bit into the mask leaves it unchanged only if that bit is
        // already set, so a collider on layer 8 (bit 256) matches only a mask that includes that
        // bit.
        if (platformLayer == (platformLayer | (1 << collider.gameObject.layer)))
        {
            fall = false;
            moveDirection = Vector3.zero;
            platform = collider;
            Land();
        }
    }

    protected void Land()
    {
        // Stick to landed surface.
        Vector3 newPos = transform.position;
        // Puts the egg landOffsetY above the platform's top edge: a top at 2.0 with 0.62 gives
        // 2.62.
        newPos.y = platform.bounds.max.y + landOffsetY;
        transform.position = newPos;
        
        // Play Hatch animation.
        Hatch();
        
    }
    
    protected void Hatch()
    {
        // Show hit VFX.
        GameObject spawnObj = Instantiate(Resources.Load("Prefabs/QuickEvolveVFX"), transform.position, Quaternion.identity) as GameObject;
        Destroy(spawnObj, 0.833F);
        
        // Hatch enemy.
        GameObject obj = monsterPooler.GetPooledGameObject();
        obj.transform.SetParent(null);
        obj.transform.position = transform.position;

        BodyPartRandomizer bodyPartRandomizer = obj.GetComponent<BodyPartRandomizer>();
        bodyPartRandomizer.SetCreatureStat("health", health);
        bodyPartRandomizer.SetCreatureStat("attack", attack);
        // Health and attack are set before the parts are randomized.
        bodyPartRandomizer.RandomizeParts();
        
        monster = bodyPartRandomizer.targetEnemy.Monster;

        monster.healthRef.Revive();
        
        // Add spine pause.
        monster.AddSpineAnimsToPauseList();
        CGSingleton<EvoManager>.Instance.AddMonsterToPauseList(monster);

        // Return this egg to inactive state.
        gameObject.SetActive(false);

        // Finally activate monster which triggers anim.
        obj.SetActive(true);
        
        // Remove this boss tracked object and track the new enemy in the current boss routine.
        if (postHatchRoutine != null)
        {
            // Cleared after the call so a reused egg cannot run a routine from an earlier lay.
            postHatchRoutine.Invoke();
            postHatchRoutine = null;
        }
    }
    
    protected void OnDisable()
    {
        // Resets direction and falling, so a pooled egg falls again the next time it is activated.
        Init();
    }
    
    public Monster Monster
    {
        // Null until the egg hatches.
        get { return monster; }
    }

}
