/*
 * Builds the Sigrun arena in code: a wide platform and the boss, with gravity turned off, flight
 * and wait timings, a body that hurts on contact, and sounds. A fly patrol and an egg-laying
 * component are added, with an egg pooler and two hatchling poolers. Each hatchling pooler copies
 * a monster that Hatchlings builds under a shared inactive holder. The fight sequence comes last,
 * with a stage block and an inactive ending object. It also gets the ending's player and camera
 * points and a scene loader pointed at the title screen.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Sigrun's arena: the platform her eggs land on, the boss asleep on it with her flight box, egg pooler and the two
/// poolers of randomly built hatchlings, the fight's sequence, and the ending: the spot the player walks to, the camera's
/// spot and the loader of the title screen.
/// </summary>
public static partial class Scenes
{
    public const string SigrunArena = "SigrunArena";

    public static void BuildSigrunArena()
    {
        (EvoUIManager ui, Player player, DialogueWindow window) = BuildArenaStage();
        player.gameObject.AddComponent<MonsterWalker>();
        Platform("Platform", new Vector3(10, -0.5f, 0), new Vector2(30, 1));

        SigrunBehavior sigrun = BossMonster<SigrunBehavior>("Sigrun", "SIGRUN", "sigrun", new Vector3(10, 0, 0));
        Transform root = sigrun.transform;
        // With the controller's gravity at zero, nothing pulls the boss down from her fly patrol
        // points, which sit 4 to 7 units up.
        root.GetComponent<CorgiController>().Gravity = 0;
        sigrun.minFlyTimes = new List<float> { 2f, 1.5f };
        sigrun.maxFlyTimes = new List<float> { 3f, 2f };
        sigrun.minWaitTimes = new List<float> { 1f, 0.5f };
        sigrun.maxWaitTimes = new List<float> { 2f, 1f };
        sigrun.idleProbs = new List<float> { 0.3f, 0.2f };
        sigrun.monsterNumPerWave = 3;
        // The total is twice the per-wave count, and the two hatchling poolers below hold 3 each,
        // 6 in all.
        sigrun.totalMonsterNum = 6;
        sigrun.lightRays = Child("LightRays", root, false);
        sigrun.feather = Child("Feather", root, false);
        sigrun.deathVfx = Child("DeathVfx", root, false);
        sigrun.boxCollider2D = root.GetComponent<BoxCollider2D>();
        sigrun.boxCollider2D.size = new Vector2(3, 2);
        // The body hit zone matches the 3 by 2 box above and is switched on at once, since HitZone
        // leaves it inactive.
        sigrun.damageOnTouch = HitZone("Body", root, new Vector2(3, 2));
        sigrun.damageOnTouch.gameObject.SetActive(true);
        sigrun.endingDialogue = Dialogue(Child("EndingDialogue", root), window, "DLG_SIGRUN_NAME", "DLG_SIGRUN_END");
        sigrun.wingSpreadClip = new AudioClip { name = "WingSpread", length = 1f };
        sigrun.wingFlapClip = new AudioClip { name = "WingFlap", length = 0.5f };
        sigrun.layClip = new AudioClip { name = "LayEgg", length = 0.5f };
        sigrun.GetComponent<Boss>().deathSfx = new AudioClip { name = "SigrunDeath", length = 2f };

        var patrol = root.gameObject.AddComponent<BossAIRandomFlyPatrol>();
        patrol.minPos = Point("FlyMin", null, new Vector3(2, 4, 0));
        patrol.maxPos = Point("FlyMax", null, new Vector3(18, 7, 0));

        var layEgg = root.gameObject.AddComponent<SigrunLayEgg>();
        layEgg.eggPooler = Add<EvoObjectPooler>("EggPooler");
        layEgg.eggPooler.GameObjectToPool = FrameLoop.CreatePrefab("SigrunEgg");
        // Components are added to the egg prefab through the pooler's own reference, so the pooled
        // object is the one configured here.
        layEgg.eggPooler.GameObjectToPool.AddComponent<BoxCollider2D>().isTrigger = true;
        layEgg.eggPooler.GameObjectToPool.AddComponent<SigrunEgg>().platformLayer = 1 << LayerMask.NameToLayer("Platforms");
        // Hatchling templates parented here are inactive in the hierarchy, so they never act in
        // the scene themselves.
        Transform prefabs = Child("HatchlingPrefabs", null, false).transform;
        layEgg.monsterPoolers = new List<EvoObjectPooler>
        {
            Hatchlings("Clawling", BodyPartType.ARM, "arm2", prefabs),
            Hatchlings("Fledgling", BodyPartType.WING, "wing1", prefabs),
        };

        SigrunSequence sequence = BossFight<SigrunSequence>(sigrun.GetComponent<Boss>(), window, new Vector3(4, 0, 0),
            "DLG_SIGRUN_NAME", "DLG_SIGRUN_1");
        sequence.stageBlock = StageBlock(new Vector3(-2, 0, 0));
        sequence.ending = Child("Ending", null, false);
        sequence.endingPlayerPos = Point("EndingPlayerPos", null, new Vector3(16, 0, 0));
        sequence.endingCamPos = Point("EndingCamPos", null, new Vector3(16, 3, 0));
        sequence.camTweenDuration = 2;
        // The loader's scene name is the Title constant, the name that Register pairs with
        // BuildTitleScreen.
        sequence.gameObject.AddComponent<CustomSceneLoader>().sceneName = Title;
    }

    /// <summary>
    /// A pooler of hatchlings built at random when they hatch, each with a part of allowedType as allowedCode and the
    /// skill it gives; the hatchling it copies waits in the inactive holder.
    /// </summary>
    static EvoObjectPooler Hatchlings(string name, BodyPartType allowedType, string allowedCode, Transform holder)
    {
        // Hatchlings sit on the Enemies layer, take EvoHealth, and their part weapons hit the
        // Player layer.
        Monster hatchling = BuildMonster<EvoHealth>(name, "Enemies", Vector3.zero, "Player");
        hatchling.transform.SetParent(holder);
        var randomizer = hatchling.gameObject.AddComponent<BodyPartRandomizer>();
        randomizer.targetEnemy = hatchling.gameObject.AddComponent<Enemy>();
        randomizer.allowedPartTypes = new List<BodyPartType> { allowedType };
        randomizer.allowedPartCodes = new List<string> { allowedCode };
        randomizer.weaponPartType = allowedType;
        // The single allowed type also becomes the weapon part type. A Clawling gets arm2 as an
        // ARM, and a Fledgling gets wing1 as a WING.
        randomizer.creatureName = name;
        randomizer.slots = new List<string> { "skin" };
        randomizer.colors = new List<Color> { new Color(0.9f, 0.8f, 0.4f) };
        var pooler = Add<EvoObjectPooler>(name + "Pooler");
        pooler.GameObjectToPool = hatchling.gameObject;
        // Three copies per pooler.
        pooler.PoolSize = 3;
        return pooler;
    }
}
