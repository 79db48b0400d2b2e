using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// The arenas of Ratatoskr and Ratatoskr Prime: a ground between two trees that the boss climbs, the boss with its
/// patrol, walk dust, attacks and acorn pooler, the fight's sequence and trigger, the stage block behind the player, and
/// the next-level block and checkpoint beyond the right tree (with Ratatoskr's NPC, once he is beaten).
/// </summary>
public static partial class Scenes
{
    public const string RatatoskrArena = "RatatoskrArena";
    public const string RatatoskrPrimeArena = "RatatoskrPrimeArena";

    public static void BuildRatatoskrArena()
    {
        GameObject npc = Child("RatatoskrNpc", null, false);
        npc.transform.position = new Vector3(28, 0, 0);
        RatatoskrBehavior rat = RatatoskrFight<RatatoskrBehavior, RatatoskrSequence>("Ratatoskr", "rat1", "DLG_RATATOSKR",
            AcornPrefab<AcornBombProjectile>());
        rat.ratatoskrNpc = npc;
        rat.acornTossProbs = new List<float> { 1f, 1f };
        RatatoskrAcornToss toss = rat.gameObject.AddComponent<RatatoskrAcornToss>();
        toss.jumpPower = 2;
        toss.jumpDuration = 0.5f;
        rat.gameObject.SetActive(true);
    }

    public static void BuildRatatoskrPrimeArena()
    {
        GameObject acorn = AcornPrefab<AcornBomb>();
        acorn.GetComponent<AcornBomb>().damageTouch = acorn.GetComponentInChildren<MonsterDamageOnTouch>(true);
        RatatoskrPrimeBehavior rat = RatatoskrFight<RatatoskrPrimeBehavior, RatatoskrPrimeSequence>("RatatoskrPrime", "rat2",
            "DLG_RATATOSKR_PRIME", acorn);
        rat.pogoSlamProbs = new List<float> { 0.5f, 0.4f };
        rat.acornSlamProbs = new List<float> { 1f, 1f };
        Slam(rat.gameObject.AddComponent<RatatoskrPogoSlam>(), "PogoDamage", new Vector2(3, 3), new Vector2(0, 3));
        var rain = rat.gameObject.AddComponent<RatatoskrPrimeAcornSlam>();
        Wall(rain, "RainWallVfx");
        rain.minSpawnXOffset = 2;
        rain.maxSpawnXOffset = 18;
        rat.gameObject.SetActive(true);
    }

    /// <summary>
    /// The arena and the fight of a Ratatoskr: the boss (left inactive for its own attacks to be added) with its patrol,
    /// dust, animator, slam, wall slam, climb out and acorn pooler; its behaviour B set up as the scene holds it; the
    /// fight's sequence S with the intro ("key_1", "key_2" said by "key_NAME") and the ending ("key_END").
    /// </summary>
    static B RatatoskrFight<B, S>(string name, string code, string key, GameObject acorn) where B : MonoBehaviour where S : BossSequence
    {
        (EvoUIManager ui, Player player, DialogueWindow window) = BuildArenaStage();
        Tree("LeftTree", 4);
        Tree("RightTree", 26);
        Platform("Ground", new Vector3(15, -0.5f, 0), new Vector2(24, 1));

        B behavior = BossMonster<B>(name, code, "ratatoskr", new Vector3(20, 0, 0));
        GameObject go = behavior.gameObject;
        Transform root = go.transform;
        go.SetActive(false);
        go.AddComponent<Animator>();
        go.GetComponent<Monster>().speed = 4;
        var patrol = go.GetComponent<BossAIRandomPatrol>();
        patrol.minPos = Point("PatrolMin", null, new Vector3(8, 0, 0));
        patrol.maxPos = Point("PatrolMax", null, new Vector3(22, 0, 0));
        go.AddComponent<WalkDustVFX>().dustParticle = Add<ParticleSystem>("Dust", root);
        Slam(go.AddComponent<RatatoskrSlam>(), "SlamDamage", new Vector2(3, 3), new Vector2(0, 3));
        RatatoskrWallSlam wallSlam = go.AddComponent<RatatoskrWallSlam>();
        // From the top of the tree: 1 up, toward the player but 3 to 12 out, then 5 down onto the ground.
        Slam(wallSlam, "WallSlamDamage", new Vector2(0, 1), new Vector2(0, 5));
        Wall(wallSlam, "WallVfx");
        wallSlam.minJumpDistance = 3;
        wallSlam.maxJumpDistance = 12;
        RatatoskrWallClimb climb = go.AddComponent<RatatoskrWallClimb>();
        Wall(climb, "ClimbVfx");
        climb.targetHeight = 12;
        go.AddComponent<SimpleObjectPooler>().GameObjectToPool = acorn;
        go.GetComponent<Boss>().deathSfx = new AudioClip { name = "RatDeath", length = 1f };

        // Both behaviours hold the same fields under the same names.
        dynamic rat = behavior;
        rat.minWalkTimes = new List<float> { 1.5f, 1f };
        rat.maxWalkTimes = new List<float> { 2f, 1.5f };
        rat.minWaitTimes = new List<float> { 0.5f, 0.3f };
        rat.maxWaitTimes = new List<float> { 1f, 0.5f };
        rat.idleProbs = new List<float> { 0.3f, 0.1f };
        rat.slamProbs = new List<float> { 0.3f, 0.2f };
        rat.wallSlamProbs = new List<float> { 0.7f, 0.6f };
        rat.walkSfx = new AudioClip { name = "RatWalk", length = 0.3f };
        rat.climbSfx = new AudioClip { name = "RatClimb", length = 0.3f };
        rat.endingDialogue = Dialogue(Child("EndingDialogue", root), window, key + "_NAME", key + "_END");
        rat.dropValue = 5;
        rat.drops = Add<Drops>("Drops", root);
        rat.drops.partCodes.Add("tail1");
        rat.minCoinSawnPos = Point("MinCoinPos", root, new Vector3(-2, 1, 0));
        rat.maxCoinSawnPos = Point("MaxCoinPos", root, new Vector3(2, 1, 0));
        rat.coinHorzForceMultiplier = 0.5f;
        rat.coinVertForceMultiplier = 0.2f;
        rat.nextLevelBlock = Child("NextLevelBlock", null);
        rat.nextLevelBlock.transform.position = new Vector3(27, 0, 0);
        rat.nextLevelBlock.AddComponent<BoxCollider2D>();
        rat.checkPoint = Child("BossCheckPoint", null, false);
        rat.checkPoint.transform.position = new Vector3(24, 0, 0);

        S sequence = BossFight<S>(go.GetComponent<Boss>(), window, new Vector3(6, 0, 0), key + "_NAME", key + "_1", key + "_2");
        dynamic fight = sequence;
        fight.stageBlock = StageBlock(new Vector3(3, 0, 0));
        DialogueSequence intro = sequence.GetComponent<DialogueSequence>();
        intro.fixedCamPos = new Vector2(15, 3);
        return behavior;
    }

    /// <summary>
    /// A tree of the wall layer, a unit wide and twelve high, standing on the ground at x.
    /// </summary>
    static void Tree(string name, float x)
    {
        Platform(name, new Vector3(x, 6, 0), new Vector2(1, 12));
    }

    /// <summary>
    /// An acorn prefab of kind T whose damage child hurts the player.
    /// </summary>
    static GameObject AcornPrefab<T>() where T : AcornBombProjectile
    {
        GameObject acorn = FrameLoop.CreatePrefab(typeof(T).Name);
        acorn.AddComponent<T>();
        DamageChild("Damage", acorn.transform).gameObject.SetActive(true);
        return acorn;
    }

    /// <summary>
    /// A switched-off trigger under parent that hurts the player on touch.
    /// </summary>
    static MonsterDamageOnTouch DamageChild(string name, Transform parent)
    {
        return HostileHitbox<CircleCollider2D>(Child(name, parent, false));
    }

    /// <summary>
    /// The jump (by jump; a slam stops short at a tree) and the dive (land down) of a slam, hurting through the boss's
    /// child damageName.
    /// </summary>
    static void Slam(dynamic slam, string damageName, Vector2 jump, Vector2 land)
    {
        slam.damageTouch = DamageChild(damageName, ((MonoBehaviour)slam).transform);
        slam.jumpPosOffset = jump;
        slam.landPosOffset = land;
        slam.jumpPower = 1;
        slam.jumpDuration = 0.5f;
        slam.diveDuration = 0.2f;
        slam.impactSfx = new AudioClip { name = "Impact", length = 0.5f };
        Wall(slam, null);
    }

    /// <summary>
    /// What finds the trees: a ray from the middle of the boss's side along the wall layer; and for a climb (with its
    /// particles vfxName), 4 up in a second.
    /// </summary>
    static void Wall(dynamic attack, string vfxName)
    {
        attack.viewDistance = 30f;
        attack.raycastOffset = new Vector2(0, 0.5f);
        attack.wallLayer = (LayerMask)(1 << LayerMask.NameToLayer("Platforms"));
        if (vfxName != null)
        {
            attack.WallVFX = Add<ParticleSystem>(vfxName, ((MonoBehaviour)attack).transform);
            attack.targetHeight = 4f;
            attack.climbDuration = 1f;
        }
    }
}
