/*
 * Builds the Sahagin arena in code. It sets up the stage, two walls and the boss's starting
 * platform, then gives the boss its timings, drops and sounds. Patrol, tongue lash, mist wall and
 * cave attack components are added to the same root object. The mist wall and the cave attack each
 * get their own pooler, and the prefab each pooler holds is built here. The platform, patrol
 * bounds and cave points are handed over as references. The fight sequence is created last, once
 * the boss's Boss component is fully set up, and it gets a stage block.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Sahagin's arena: a basin between two walls with three caves above it, the platform the boss starts on, the boss with
/// its patrol, tongue lash, mist wall and cave attack, their mist and projectile poolers, and the fight's sequence.
/// </summary>
public static partial class Scenes
{
    public const string SahaginArena = "SahaginArena";

    public static void BuildSahaginArena()
    {
        (EvoUIManager ui, Player player, DialogueWindow window) = BuildArenaStage();
        Wall("WestWall", -6);
        Wall("EastWall", 14);
        BoxCollider2D platform = Platform("StartingPlatform", new Vector3(8, -1, 0), new Vector2(4, 1));

        SahaginBehavior sahagin = BossMonster<SahaginBehavior>("Sahagin", "SAHAGIN", "sahagin", new Vector3(8, 0, 0));
        Transform root = sahagin.transform;
        // Each timing list has two entries, and at each index the minimum stays at or below the
        // maximum. Walking runs 2 to 3 at index 0 and 1.5 to 2 at index 1, and waiting runs 1 to
        // 1.5 and 0.5 to 1.
        sahagin.minWalkTimes = new List<float> { 2f, 1.5f };
        sahagin.maxWalkTimes = new List<float> { 3f, 2f };
        sahagin.minWaitTimes = new List<float> { 1f, 0.5f };
        sahagin.maxWaitTimes = new List<float> { 1.5f, 1f };
        // At every index the four probability lists rise in the order idle, lash, mist, cave, and
        // the cave list is 1 at both indices; index 0 reads 0.3, 0.4, 0.7, 1.
        sahagin.idleProbs = new List<float> { 0.3f, 0.2f };
        sahagin.lashProbs = new List<float> { 0.4f, 0.3f };
        sahagin.mistProbs = new List<float> { 0.7f, 0.6f };
        sahagin.caveProbs = new List<float> { 1f, 1f };
        sahagin.startingPlatform = platform;
        sahagin.endingDialogue = Dialogue(Child("EndingDialogue", root), window, "DLG_SAHAGIN_NAME", "DLG_SAHAGIN_END");
        sahagin.deathVfx = Child("DeathVfx", root, false);
        sahagin.dropValue = 4;
        sahagin.drops = Add<Drops>("Drops", root);
        sahagin.drops.partCodes.Add("arm2");
        // The coin spawn corners are children of the boss's root, so they move with it: 2 units to
        // either side and 1 unit up.
        sahagin.minCoinSawnPos = Point("MinCoinPos", root, new Vector3(-2, 1, 0));
        sahagin.maxCoinSawnPos = Point("MaxCoinPos", root, new Vector3(2, 1, 0));
        sahagin.waveSfx = new AudioClip { name = "Wave", length = 1f };
        sahagin.lashSfx = new AudioClip { name = "TongueLash", length = 0.5f };
        sahagin.spitSfx = new AudioClip { name = "MistSpit", length = 0.5f };
        sahagin.walkSfx = new AudioClip { name = "SahaginStep", length = 0.3f };
        sahagin.GetComponent<Boss>().deathSfx = new AudioClip { name = "SahaginDeath", length = 1f };
        sahagin.GetComponent<Monster>().speed = 3;
        root.gameObject.AddComponent<Animator>();

        var patrol = root.gameObject.AddComponent<BossAIRandomPatrol>();
        // The patrol bounds have no parent, so they stay fixed in the world at x -2 and x 11 while
        // the boss moves.
        patrol.minPos = Point("PatrolMin", null, new Vector3(-2, 0, 0));
        patrol.maxPos = Point("PatrolMax", null, new Vector3(11, 0, 0));

        // The tongue's hit zone is a 3 by 1 child of the boss and is left inactive by HitZone.
        root.gameObject.AddComponent<SahaginTongueLash>().damageOnTouch = HitZone("Tongue", root, new Vector2(3, 1));

        var mistWall = root.gameObject.AddComponent<SahaginMistWall>();
        mistWall.speedMultiplier = 1.5f;
        mistWall.viewDistance = 30;
        // A mask with only the Platforms layer's bit set.
        mistWall.wallLayer = 1 << LayerMask.NameToLayer("Platforms");
        mistWall.mistPooler = Add<EvoObjectPooler>("MistPooler");
        mistWall.mistPooler.GameObjectToPool = MistPrefab();
        mistWall.mistCount = 3;
        mistWall.spawnInterval = 0.3f;
        mistWall.mistSpawnXOffset = 1;
        mistWall.xDistance = 2;

        var caveAttack = root.gameObject.AddComponent<SahaginCaveAttack>();
        caveAttack.jumpDuration = 0.8f;
        caveAttack.jumpPower = 2;
        caveAttack.caves = new List<Transform>();
        // Three cave points with no parent, placed in world space above the basin at heights 5 or
        // 6.
        foreach (Vector3 cave in new[] { new Vector3(-3, 5, 0), new Vector3(4, 6, 0), new Vector3(11, 5, 0) })
        {
            caveAttack.caves.Add(Point("Cave", null, cave));
        }
        caveAttack.groupNums = new List<int> { 2, 3 };
        caveAttack.projectilePooler = Add<EvoObjectPooler>("ProjectilePooler");
        GameObject projectile = FrameLoop.CreatePrefab("SahaginProjectile");
        projectile.AddComponent<CircleCollider2D>().isTrigger = true;
        // One MonsterDamageOnTouch is both added to the projectile and stored on its
        // SahaginProjectile; the next line reaches that same component again to aim it at the
        // Player layer.
        projectile.AddComponent<SahaginProjectile>().damageOnTouch = projectile.AddComponent<MonsterDamageOnTouch>();
        projectile.GetComponent<MonsterDamageOnTouch>().TargetLayerMask = 1 << LayerMask.NameToLayer("Player");
        caveAttack.projectilePooler.GameObjectToPool = projectile;
        // The spawn point is a child of the boss, one unit above its root.
        caveAttack.spawnPoint = Point("SpawnPoint", root, new Vector3(0, 1, 0));

        SahaginSequence sequence = BossFight<SahaginSequence>(sahagin.GetComponent<Boss>(), window, new Vector3(3, 0, 0),
            "DLG_SAHAGIN_NAME", "DLG_SAHAGIN_1");
        sequence.stageBlock = StageBlock(new Vector3(-5, 0, 0));
    }

    /// <summary>
    /// A zone on host that hurts the player on contact, off until its attack turns it on.
    /// </summary>
    static MonsterDamageOnTouch HitZone(string name, Transform host, Vector2 size)
    {
        GameObject zone = Child(name, host, false);
        MonsterDamageOnTouch damage = HostileHitbox<BoxCollider2D>(zone);
        // The size is set after HostileHitbox has added the box collider, so the zone takes this
        // size instead of the collider's default.
        zone.GetComponent<BoxCollider2D>().size = size;
        return damage;
    }

    /// <summary>
    /// A mist column: its particles, and a hurting collider that rises out of the ground and sinks back.
    /// </summary>
    static GameObject MistPrefab()
    {
        GameObject prefab = FrameLoop.CreatePrefab("SahaginMist");
        var mist = prefab.AddComponent<SahaginMist>();
        mist.particle = prefab.AddComponent<ParticleSystem>();
        mist.damageOnTouch = HitZone("Collider", prefab.transform, new Vector2(1, 1));
        // Unlike the tongue, the mist's hit zone starts active, and the mist's other fields move
        // this same transform.
        mist.damageOnTouch.gameObject.SetActive(true);
        mist.colliderTransform = mist.damageOnTouch.transform;
        // The collider starts one unit below the prefab's origin, the same (0, -1) as
        // descendLocalPos. The ascend position is 1.5 above the origin, with a local scale of 3 in
        // height.
        mist.colliderTransform.localPosition = new Vector3(0, -1, 0);
        mist.ascendLocalPos = new Vector2(0, 1.5f);
        mist.ascendLocalScale = new Vector2(1, 3);
        mist.descendLocalPos = new Vector2(0, -1);
        return prefab;
    }
}
