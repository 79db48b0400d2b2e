/*
 * Builds the Desert Rose's boss arena in code. It starts from the shared arena stage and a long
 * platform, then sets up the rose with its tuning lists, drops and sounds. One spike pool is
 * shared by the needle shower and all four burrs, and the intro fight sequence comes with its
 * stage block. Two pedestals are keyed to the boss code. Burr makes each burr as a child of the
 * rose that follows one bone of the rose's torso skeleton and passes its damage to the rose's
 * Health. Objects that must be fully set up before they wake are made inactive and switched on
 * last.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// The Desert Rose's arena: the boss with its four burrs and floras, its spike pooler, the fight's sequence and trigger,
/// the stage block, the platform the burrs land on, and the pedestals that open once it is dead.
/// </summary>
public static partial class Scenes
{
    public const string DesertRoseArena = "DesertRoseArena";

    public static void BuildDesertRoseArena()
    {
        (EvoUIManager ui, Player player, DialogueWindow window) = BuildArenaStage();
        Platform("Platform", new Vector3(10, -0.5f, 0), new Vector2(20, 1));

        DesertRoseBehavior rose = BossMonster<DesertRoseBehavior>("DesertRose", "DR", "desert_rose", new Vector3(10, 0, 0));
        Transform root = rose.transform;
        // Every entry of minWaitTimes stays at or below the same entry of maxWaitTimes: 2 ≤ 3 and
        // 1.5 ≤ 2.
        rose.minWaitTimes = new List<float> { 2f, 1.5f };
        rose.maxWaitTimes = new List<float> { 3f, 2f };
        rose.lashProbs = new List<float> { 0.3f, 0.3f };
        rose.needleShowerProbs = new List<float> { 1f, 1f };
        rose.endingDialogue = Dialogue(Child("EndingDialogue", root), window, "DLG_DESERT_ROSE_NAME", "DLG_DESERT_ROSE_END");
        rose.deathVfx = Child("DeathVfx", root, false);
        rose.dropValue = 5;
        rose.drops = Add<Drops>("Drops", root);
        rose.drops.partCodes.Add("arm3");
        rose.minCoinSawnPos = Point("MinCoinPos", root, new Vector3(-2, 1, 0));
        rose.maxCoinSawnPos = Point("MaxCoinPos", root, new Vector3(2, 1, 0));
        rose.coinHorzForceMultiplier = 0.5f;
        rose.coinVertForceMultiplier = 0.2f;
        rose.lashSfx = new AudioClip { name = "Lash", length = 0.5f };
        rose.spitSfx = new AudioClip { name = "Spit", length = 0.5f };
        rose.GetComponent<Boss>().deathSfx = new AudioClip { name = "RoseDeath", length = 1f };

        GameObject spike = FrameLoop.CreatePrefab("Spike");
        spike.AddComponent<CircleCollider2D>().isTrigger = true;
        var spikeDamage = spike.AddComponent<MonsterDamageOnTouch>();
        // Shifting 1 by the layer index makes a one-bit mask; were Player layer 8, the mask would
        // be 256, and spikes react only to that layer.
        spikeDamage.TargetLayerMask = 1 << LayerMask.NameToLayer("Player");
        spike.AddComponent<HomingProjectile>().damageCollider = spikeDamage;
        // The pooler's object is switched on only after GameObjectToPool is set, so whatever the
        // pooler does on waking already has the spike prefab.
        GameObject poolerObject = Child("SpikePooler", null, false);
        var spikePooler = poolerObject.AddComponent<EvoObjectPooler>();
        spikePooler.GameObjectToPool = spike;
        poolerObject.SetActive(true);

        root.gameObject.AddComponent<DesertRoseLash>();
        // The needle shower and every burr are handed this one pooler, so they all draw from the
        // same spikes.
        root.gameObject.AddComponent<DesertRoseNeedleShower>().spikePooler = spikePooler;
        SkeletonAnimation roseSkeleton = rose.GetComponent<Monster>().torso.GetComponent<SkeletonAnimation>();
        rose.burrs = new List<DesertRoseBurr>();
        rose.floras = new List<GameObject>();
        // Four burrs go on bones burr0 to burr3. Flora i sits at local x -1.5 + i, giving -1.5,
        // -0.5, 0.5 and 1.5: one unit apart and centred on the rose.
        for (int i = 0; i < 4; i++)
        {
            rose.burrs.Add(Burr(i, rose, roseSkeleton, spikePooler));
            GameObject flora = Child("Flora" + i, root, false);
            flora.transform.localPosition = new Vector3(-1.5f + i, 1, 0);
            rose.floras.Add(flora);
        }

        DesertRoseSequence sequence = BossFight<DesertRoseSequence>(rose.GetComponent<Boss>(), window, new Vector3(4, 0, 0),
            "DLG_DESERT_ROSE_NAME", "DLG_DESERT_ROSE_1", "DLG_DESERT_ROSE_2");
        sequence.stageBlock = StageBlock(new Vector3(-2, 0, 0));
        DialogueSequence intro = sequence.GetComponent<DialogueSequence>();
        intro.freezeCamOnRevert = true;
        intro.fixedCamPos = new Vector2(8, 2);
        intro.animationDelay = 0.5f;

        // Both pedestals carry the boss code DR, the code the rose was built with; their pedestal
        // codes differ, so each is tracked on its own.
        BossPedestal pedestal = Zone<BossPedestal>("BossPedestal", new Vector3(14, 0, 0));
        pedestal.AutoActivation = true;
        pedestal.defaultPos = new Vector3(14, 0, 0);
        pedestal.activatedPos = new Vector3(14, 3, 0);
        pedestal.bossCode = "DR";
        pedestal.pedestalCode = "DR_pedestal";

        BossBlockingPedestal gate = Zone<BossBlockingPedestal>("BossBlockingPedestal", new Vector3(17, 0, 0));
        gate.AutoActivation = true;
        gate.pedestalSprite = Child("Sprite", gate.transform);
        gate.puff = Child("Puff", gate.transform, false);
        // The teleporter is built as its own zone and switched off; the gate holds the reference
        // to it.
        gate.teleporter = Zone<Teleporter>("Teleporter", new Vector3(17, 0, 0));
        gate.teleporter.gameObject.SetActive(false);
        gate.shakeStrength = new Vector3(0.3f, 0, 0);
        gate.shakeVibrato = 10;
        gate.bossCode = "DR";
        gate.pedestalCode = "DR_gate";
    }

    /// <summary>
    /// A burr on the rose's bone burr&lt;i&gt;: it passes hits on to the rose, and once fallen lands on the platforms and
    /// shoots spikes at the player.
    /// </summary>
    static DesertRoseBurr Burr(int i, DesertRoseBehavior rose, SkeletonAnimation roseSkeleton, EvoObjectPooler spikePooler)
    {
        // Built inactive and switched on only at the end, once every component below is
        // configured.
        GameObject go = Child("Burr" + i, rose.transform, false);
        go.layer = LayerMask.NameToLayer("Enemies");
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        // A kinematic body: the burr moves itself, following its bone and falling at its own speed.
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.AddComponent<SkeletonAnimation>().skeletonDataAsset = Resources.Load<SkeletonDataAsset>("SkeletonData/burr");
        var follower = go.AddComponent<BoneFollower>();
        follower.SkeletonRenderer = roseSkeleton;
        // The bone name must exist in the rose's torso skeleton; with i from 0 to 3 these are
        // burr0 to burr3.
        follower.boneName = "burr" + i;
        var syncher = go.AddComponent<HealthSyncher>();
        syncher.evoHealth = go.AddComponent<EvoHealth>();
        // The syncher links the burr's own EvoHealth to the Health on the rose's root object, the
        // link the doc comment above relies on for passing hits to the rose.
        syncher.synchedHealth = rose.GetComponent<Health>();
        var burr = go.AddComponent<DesertRoseBurr>();
        burr.healthSyncher = syncher;
        burr.damageOnTouch = go.AddComponent<MonsterDamageOnTouch>();
        burr.damageOnTouch.TargetLayerMask = 1 << LayerMask.NameToLayer("Player");
        burr.platformLayer = 1 << LayerMask.NameToLayer("Platforms");
        burr.spikePooler = spikePooler;
        // Spikes leave from the burr's own position, since projectilePoint is its transform.
        burr.projectilePoint = go.transform;
        burr.walkSfx = new AudioClip { name = "BurrWalk", length = 1f };
        go.SetActive(true);
        return burr;
    }
}
