/*
 * Builds the Queen Bee's arena. The queen starts below the floor with gravity off, and a patrol
 * component gives her a launch point and a box to fly in. Her sting attack has its own hitbox and
 * effect. Her swarm attack takes its bees from a pooler on her own object, and its mover keeps
 * them inside a second box. Points built with a null parent are placed in the world, not on the
 * queen. A fight sequence and a stage block finish the arena.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// The Queen Bee's arena: the queen waits below the arena, launches into it and flies about its box, stings where the
/// player stood and summons bees from her pool, which her swarm mover holds.
/// </summary>
public static partial class Scenes
{
    public const string QueenBeeArena = "QueenBeeArena";

    public static void BuildQueenBeeArena()
    {
        (EvoUIManager ui, Player player, DialogueWindow window) = BuildArenaStage();
        // At y -4 she sits 8 units straight below the launch point at (14, 4).
        QueenBeeBehavior queen = BossMonster<QueenBeeBehavior>("QueenBee", "QB", "queenbee", new Vector3(14, -4, 0));
        GameObject root = queen.gameObject;
        // With gravity at 0 she does not fall from her start below the arena or while flying.
        root.GetComponent<CorgiController>().Gravity = 0;
        queen.minFlyTimes = new List<float> { 1f, 0.8f };
        queen.maxFlyTimes = new List<float> { 2f, 1.5f };
        queen.minWaitTimes = new List<float> { 1f, 0.5f };
        queen.maxWaitTimes = new List<float> { 1.5f, 1f };
        queen.idleProbs = new List<float> { 0.3f, 0.2f };
        queen.stingProbs = new List<float> { 0.6f, 0.5f };
        queen.swarmProbs = new List<float> { 1f, 1f };
        queen.endingDialogue = Dialogue(Child("EndingDialogue", root.transform), window, "DLG_QUEENBEE_NAME", "DLG_QUEENBEE_END");
        queen.deathVfx = Child("DeathVfx", root.transform, false);
        queen.dropValue = 3;
        queen.drops = Add<Drops>("Drops", root.transform);
        // Her drops get a food count of 2, and no part code is added here.
        queen.drops.foodCount = 2;
        queen.minCoinSawnPos = Point("MinCoin", null, new Vector3(10, 1, 0));
        queen.maxCoinSawnPos = Point("MaxCoin", null, new Vector3(14, 1, 0));
        queen.coinHorzForceMultiplier = queen.coinVertForceMultiplier = 1;
        queen.buzzSfx = new AudioClip { name = "QueenBeeBuzz", length = 1f };
        queen.stingSfx = new AudioClip { name = "QueenBeeSting", length = 0.5f };
        queen.summonSfx = new AudioClip { name = "QueenBeeSummon", length = 0.5f };

        var patrol = root.AddComponent<BossAIRandomFlyPatrol>();
        patrol.launchPos = Point("LaunchPos", null, new Vector3(14, 4, 0));
        patrol.minPos = Point("FlyMin", null, new Vector3(8, 2, 0));
        // The flying box spans x 8 to 18 and y 2 to 6, and the launch point at (14, 4) lies inside
        // it.
        patrol.maxPos = Point("FlyMax", null, new Vector3(18, 6, 0));
        root.AddComponent<WalkDustVFX>().dustParticle = Add<ParticleSystem>("Dust", root.transform);

        var sting = root.AddComponent<QueenBeeSting>();
        sting.damageOnTouch = HostileHitbox<BoxCollider2D>(Child("StingHitbox", root.transform));
        // The sting hitbox starts switched off.
        sting.damageOnTouch.gameObject.SetActive(false);
        sting.attackVfx = FrameLoop.CreatePrefab("StingVfx");
        sting.attackSfx = new AudioClip { name = "StingAttack", length = 0.5f };
        sting.viewDistance = 20;
        sting.wallLayer = 1 << LayerMask.NameToLayer("Platforms");

        GameObject bee = FrameLoop.CreatePrefab("Bebe");
        bee.layer = LayerMask.NameToLayer("Enemies");
        bee.AddComponent<BoxCollider2D>();
        Health beeHealth = bee.AddComponent<Health>();
        // Each bee starts at 3 health, which is also its maximum.
        beeHealth.InitialHealth = beeHealth.MaximumHealth = 3;
        bee.AddComponent<QueenBeeBebe>().disableVfx = FrameLoop.CreatePrefab("BebeVfx");
        HostileHitbox<BoxCollider2D>(Child("Hitbox", bee.transform));
        // The bee pooler goes on the queen's own object, and its return value is not kept.
        Pooled<SimpleObjectPooler>(root, bee);
        var swarm = root.AddComponent<QueenBeeSwarm>();
        swarm.vfxPrefab = FrameLoop.CreatePrefab("SummonVfx");
        swarm.spawnSfx = new AudioClip { name = "SwarmSpawn", length = 0.5f };
        swarm.swarmMover = Add<QueenBeeSwarmMover>("SwarmMover", root.transform);
        swarm.swarmMover.bebes = new List<GameObject>();
        swarm.swarmMover.bebeLocalPositions = new List<Vector3>();
        swarm.swarmMover.swarmMinPoint = Point("SwarmMin", null, new Vector3(6, 1, 0));
        // The swarm box spans x 6 to 20 and y 1 to 5, wider than the queen's flying box.
        swarm.swarmMover.swarmMaxPoint = Point("SwarmMax", null, new Vector3(20, 5, 0));

        var sequence = BossFight<QueenBeeSequence>(root.GetComponent<Boss>(), window, new Vector3(6, 0, 0), "DLG_QUEENBEE_NAME", "DLG_QUEENBEE_INTRO");
        // The stage block stands at x 2, left of the fight trigger at x 6.
        sequence.stageBlock = StageBlock(new Vector3(2, 0, 0));
    }
}
