/*
 * Places the first level's set pieces around the start and wires the player's extras.
 * BuildMechanics lays out the west side: a launch plant at -10, a pressure plate on a raised
 * platform at -20 with two breakable walls, and a wind vent at -30. On the east side it puts a
 * hopper at 12 and a flyer penned between walls at 30 and 50. It then gives the player an animator
 * state and torso tilt, adds a spore cloud, and places a UI preview under the GUI manager.
 * Skeleton, Pusher, Wall and Gate are the small builders it calls; Pusher needs its object to hold
 * a Collider2D already.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// The first level's enemies and mechanics, west and east of the start: a launch plant, a pressure plate with the walls it
/// breaks, a wind vent, a hopping enemy, and a flying shooter between two walls; the player's animator states and tilt
/// harness, and a UI preview of the player.
/// </summary>
public static partial class Scenes
{
    static void BuildMechanics(Player player)
    {
        var plant = Add<MonsterShooter>("LaunchPlant");
        plant.transform.position = new Vector3(-10, 0, 0);
        plant.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        plant.spineAnim = Skeleton("PlantSkeleton", plant.transform, "plant");
        plant.animName = "shoot";
        // mouth2 is also one of the part codes the flyer's randomizer allows.
        plant.requiredParts = new List<string> { "mouth2" };
        plant.shooter = Add<CorgiControllerPhysicsVolume2D>("Shooter", plant.transform);
        plant.shooter.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        // The collider is added first because Pusher looks up the Collider2D to make it a trigger;
        // this volume pushes straight up with force 25 and starts switched off.
        Pusher(plant.shooter.gameObject, new Vector2(0, 25));
        plant.shooter.gameObject.SetActive(false);

        var platform = new GameObject("Platform");
        // The plate's parent is put on the Platforms layer but gets no collider here.
        platform.layer = LayerMask.NameToLayer("Platforms");
        platform.transform.position = new Vector3(-20, 2, 0);
        var plate = Add<PlatformButton>("PressurePlate", platform.transform);
        plate.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        plate.AutoActivation = true;
        plate.buttonSprite = plate.gameObject.AddComponent<SpriteRenderer>();
        // The chained assignment starts the sprite in its normal colour; the pressed colour is the
        // same hue at half brightness (0.8 to 0.4, 0.7 to 0.35, 0.2 to 0.1).
        plate.normalColor = plate.buttonSprite.color = new Color(0.8f, 0.7f, 0.2f);
        plate.pressedColor = new Color(0.4f, 0.35f, 0.1f);
        // Following Gate, CrackedWall at x -24 goes after one press and StoneGate at x -26 after
        // two.
        plate.targetCounters = new List<ObjectDestroyCounter> { Gate("CrackedWall", -24, 1), Gate("StoneGate", -26, 2) };

        // Pusher returns the ControllerPusher, whose transform moves the vent to x -30; the vent
        // pushes with (10, 5).
        Pusher(Add<BoxCollider2D>("WindVent").gameObject, new Vector2(10, 5)).transform.position = new Vector3(-30, 0, 0);

        Monster hopper = BuildMonster("Hopper", "Enemies", new Vector3(12, 0, 0), "Player");
        hopper.gameObject.AddComponent<Enemy>();
        hopper.gameObject.AddComponent<HopAttack>();
        var hopperAI = hopper.gameObject.AddComponent<EnemyAIFlyShoot>();
        hopperAI.offsetPos1 = new Vector3(-2, 0, 0);
        hopperAI.offsetPos2 = new Vector3(2, 0, 0);

        Wall("WestWall", 30);
        Wall("EastWall", 50);
        Monster flyer = BuildMonster("FlyShooter", "Enemies", new Vector3(40, 0, 0), "Player");
        // Only the flyer has its gravity set to 0; the hopper keeps its controller's gravity.
        flyer.GetComponent<CorgiController>().Gravity = 0;
        var enemy = flyer.gameObject.AddComponent<Enemy>();
        flyer.gameObject.AddComponent<SingleAttack>().initialAttackCount = 2;
        var flyerAI = flyer.gameObject.AddComponent<EnemyAIFlyShoot>();
        flyerAI.flySpineAnimHandler = flyer.gameObject.AddComponent<SpineMonsterAnimHandler>();
        flyerAI.flySpineAnimHandler.monster = flyer;
        // The slot, animation name and speed lists line up entry by entry, two entries each, one
        // per wing.
        flyerAI.flySpineAnimHandler.slots = new List<BodyPartSlot> { BodyPartSlot.FRONT_WING, BodyPartSlot.BACK_WING };
        flyerAI.flySpineAnimHandler.animationNames = new List<string> { "run", "run" };
        flyerAI.flySpineAnimHandler.animationSpeeds = new List<float> { 2, 2 };
        flyerAI.flySpineAnimHandler.defaultAnimName = "idle";
        flyerAI.flySpineAnimHandler.loop = true;
        var randomizer = flyer.gameObject.AddComponent<BodyPartRandomizer>();
        randomizer.targetEnemy = enemy;
        randomizer.allowedPartTypes = new List<BodyPartType> { BodyPartType.MOUTH, BodyPartType.WING };
        randomizer.allowedPartCodes = new List<string> { "mouth2", "wing1" };
        randomizer.bannedTypes = new List<BodyPartType> { BodyPartType.ARM };
        // arm3 is the part the Desert Rose drops; ARM is banned as a type as well as through that
        // code.
        randomizer.bannedPartCodes = new List<string> { "arm3" };
        randomizer.weaponPartType = BodyPartType.MOUTH;
        randomizer.creatureName = "Spore Bat";
        randomizer.health = 6;
        randomizer.attack = 2;
        randomizer.slots = new List<string> { "skin" };
        randomizer.colors = new List<Color> { new Color(0.5f, 0.2f, 0.6f) };
        // Shifting 1 by the Platforms layer index gives a single-bit mask.
        randomizer.wallLayer = 1 << LayerMask.NameToLayer("Platforms");

        var animator = player.gameObject.AddComponent<Animator>();
        animator.AddBehaviour("Attack", new SpineStateMachine
        {
            slots = new List<BodyPartSlot> { BodyPartSlot.FRONT_ARM },
            animationNames = new List<string> { "attack" },
            animationSpeeds = new List<float> { 2 },
            defaultAnimName = "idle",
            loop = true,
        });
        var tilt = player.gameObject.AddComponent<TorsoTilt>();
        Monster body = player.GetComponent<Monster>();
        // partSlots and partRefs must line up by index; if a slot is missing, IndexOf returns -1
        // and the lookup throws.
        tilt.goLeg = body.partRefs[body.partSlots.IndexOf(BodyPartSlot.FRONT_LEG)].gameObject;
        tilt.goArm = body.partRefs[body.partSlots.IndexOf(BodyPartSlot.FRONT_ARM)].gameObject;
        tilt.goArm2 = body.partRefs[body.partSlots.IndexOf(BodyPartSlot.BACK_ARM)].gameObject;
        tilt.goTorso = body.torso.gameObject;

        var sporeCloud = Add<BatchSkeletonAnimation>("SporeCloud");
        sporeCloud.transform.position = new Vector3(-12, 3, 0);
        sporeCloud.anims = new List<SkeletonAnimation> { Skeleton("Spores", sporeCloud.transform, "plant"), Skeleton("Leaves", sporeCloud.transform, "arm_front") };
        sporeCloud.gameObject.AddComponent<Animator>().AddBehaviour("Burst", new SpineStateMachine { defaultAnimName = "shoot", speed = 2, loop = true });

        // Needs an EvoUIManager already in the scene; otherwise FindObjectOfType returns null and
        // reading its transform throws.
        var preview = Add<SpineUIHandler>("PlayerPreview", Object.FindObjectOfType<EvoUIManager>().transform);
        preview.gameObject.AddComponent<UIMover>();
        preview.slots = new List<BodyPartSlot> { BodyPartSlot.FRONT_ARM, BodyPartSlot.HEAD };
        preview.spineAnims = new List<SkeletonGraphic> { Add<SkeletonGraphic>("FrontArm", preview.transform), Add<SkeletonGraphic>("Head", preview.transform) };
        preview.torsoSpineAnim = UI<SkeletonGraphic>("Torso", preview.transform);
        var follower = Add<BoneFollowerGraphic>("HeadFollower", preview.torsoSpineAnim.transform);
        follower.SkeletonRenderer = preview.torsoSpineAnim;
        // The follower tracks the bone named torso on the preview's torso graphic.
        follower.boneName = "torso";
    }

    static SkeletonAnimation Skeleton(string name, Transform parent, string asset)
    {
        var skeleton = Add<SkeletonAnimation>(name, parent);
        // Resources.Load returns null when no asset exists at SkeletonData/ plus the name, which
        // leaves the skeleton without data.
        skeleton.skeletonDataAsset = Resources.Load<SkeletonDataAsset>("SkeletonData/" + asset);
        return skeleton;
    }

    static ControllerPusher Pusher(GameObject volume, Vector2 force)
    {
        // Throws when the object has no Collider2D yet, so callers add one before calling.
        volume.GetComponent<Collider2D>().isTrigger = true;
        var pusher = volume.AddComponent<ControllerPusher>();
        pusher.detect = true;
        pusher.layerMask = 1 << LayerMask.NameToLayer("Player");
        pusher.knockBackForce = force;
        return pusher;
    }

    static GameObject Wall(string name, float x)
    {
        // Every wall is 1 wide and 8 tall at height 3; only its x varies.
        return Platform(name, new Vector3(x, 3, 0), new Vector2(1, 8)).gameObject;
    }

    /// <summary>
    /// A wall that goes when count presses have reached it.
    /// </summary>
    static ObjectDestroyCounter Gate(string name, float x, int count)
    {
        // The counter sits on the wall's own object and holds how many presses it takes.
        var counter = Wall(name, x).AddComponent<ObjectDestroyCounter>();
        counter.count = count;
        return counter;
    }
}
