/*
 * Summons the queen bee's swarm: it plays the summon effects at a point to one side of the boss,
 * moves the shared swarm mover there and hands pooled bees to it. The mover then parents the bees,
 * releases them and runs the follow-up routine once.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class QueenBeeSwarm : MonoBehaviour {
    public QueenBeeSwarmMover swarmMover;
    public GameObject vfxPrefab;
    public VoidDelegate postAttackRoutine;
    public int beeCount = 3;
    public float spawnOffsetX = 2f;
    public AudioClip spawnSfx;
    public float vfxDelay = .833f;
    
    protected Boss boss;
    protected QueenBeeBehavior behavior;
    protected SimpleObjectPooler beePooler;
    protected bool interrupted;

    protected void Start() {
        beePooler = GetComponent<SimpleObjectPooler>();
        boss = GetComponent<Boss>();
        behavior = GetComponent<QueenBeeBehavior>();
    }

    public void SpawnSwarm() {
        behavior.PlaySummonSfx();
        
        // The offset is added in world x and does not change with the boss's facing.
        var spawnPos = transform.position + new Vector3(spawnOffsetX, 0);
        // The effect object is destroyed after vfxDelay seconds.
        Destroy(Instantiate(vfxPrefab, spawnPos, Quaternion.identity), vfxDelay);
        
        swarmMover.transform.position = spawnPos;
        PersistentSingleton<SoundManager>.Instance.PlaySound(spawnSfx, boss.transform);

        var freeSlot = swarmMover.GetFreeSlot();
        // Caps the new bees at the mover's free slots. Example: maxBeeCount 5 with 4 bees alive
        // and beeCount 3 gives 1 bee; a full swarm gives 0, but Setup still runs.
        var spawnCount = freeSlot > beeCount ? beeCount : freeSlot;
        for (var i = 0; i < spawnCount; i++) {
            var bebe = beePooler.GetPooledGameObject();
            swarmMover.AddBebe(bebe, boss.Monster.attack);
        }
        // Set before Setup, because Setup is where the mover calls this routine and then clears
        // it.
        swarmMover.postRoutine = postAttackRoutine;
        swarmMover.Setup();
    }

    public void Interrupt() {
        swarmMover.Interrupt();
    }
}
