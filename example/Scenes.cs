/*
 * Builds every scene's contents in code rather than loading scene files. Register hands each scene
 * name and its builder to FrameLoop, and a builder creates objects and sets their fields. Small
 * helpers such as Add, Child, Point, UI, Platform and Pooled create named objects under a parent
 * and set common fields. Prefab builders make coins, food, part items, weapons and projectiles.
 * BuildStage lays out what every stage needs and returns the UI manager and player for level
 * builders to extend. BuildMonster assembles a monster's components, weapons and body, and
 * BuildPlayer builds on it for the player.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scenes' objects as the scene files would hold them, with the inspector's settings: the builders that the host
/// registers with the frame loop, and the prefabs they use.
/// </summary>
public static partial class Scenes
{
    public const string Title = "TitleScreen";
    public const string Level0 = "Level0";

    /// <summary>
    /// Each scene name is paired with its builder, so FrameLoop can find the builder by that name.
    /// </summary>
    public static void Register()
    {
        FrameLoop.RegisterScene(Title, BuildTitleScreen);
        FrameLoop.RegisterScene(Level0, BuildLevel0);
        FrameLoop.RegisterScene(Level1, BuildLevel1);
        FrameLoop.RegisterScene(DesertRoseArena, BuildDesertRoseArena);
        FrameLoop.RegisterScene(SahaginArena, BuildSahaginArena);
        FrameLoop.RegisterScene(SigrunArena, BuildSigrunArena);
        FrameLoop.RegisterScene(HellboyArena, BuildHellboyArena);
        FrameLoop.RegisterScene(QueenBeeArena, BuildQueenBeeArena);
        FrameLoop.RegisterScene(RatatoskrArena, BuildRatatoskrArena);
        FrameLoop.RegisterScene(RatatoskrPrimeArena, BuildRatatoskrPrimeArena);
    }

    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        // With no parent the object stays at the scene root. SetParent with false keeps its local
        // position, rotation and scale, so it starts at the parent's origin.
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go.AddComponent<T>();
    }

    static GameObject Child(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        // Unlike Add, this calls SetParent even for a null parent, which leaves the object at the
        // scene root.
        go.transform.SetParent(parent, false);
        // A caller can pass false to add components and set their fields before any of them wake,
        // then activate the object, as Zone does.
        go.SetActive(active);
        return go;
    }

    static Transform Point(string name, Transform parent, Vector3 localPosition)
    {
        Transform point = Child(name, parent).transform;
        // The position is local, so a point under the boss moves with it, while a point with no
        // parent is a fixed world position.
        point.localPosition = localPosition;
        return point;
    }

    /// <summary>A UI object: a game object whose transform is a rect transform, with the component T.</summary>
    static T UI<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        // Creating the object with RectTransform replaces its Transform, and a game object holds
        // only one transform. So asking for RectTransform returns the existing one instead of
        // adding another.
        return typeof(T) == typeof(RectTransform) ? go.GetComponent<T>() : go.AddComponent<T>();
    }

    /// <summary>
    /// Ground of the platforms' layer, centred on position.
    /// </summary>
    static BoxCollider2D Platform(string name, Vector3 position, Vector2 size)
    {
        var platform = Add<BoxCollider2D>(name);
        // The layer is set by name; the mist wall's and Sigrun's eggs' masks are built from this
        // same Platforms layer.
        platform.gameObject.layer = LayerMask.NameToLayer("Platforms");
        platform.transform.position = position;
        platform.size = size;
        return platform;
    }

    static void AddStrings()
    {
        var strings = Add<StringsFactory>("StringsFactory");
        // Resources.Load takes paths inside a Resources folder without the file extension, and
        // each language is a separate text asset.
        strings.stringsEn = Resources.Load<TextAsset>("Strings/StringsEn");
        strings.stringsFr = Resources.Load<TextAsset>("Strings/StringsFr");
        strings.stringsDe = Resources.Load<TextAsset>("Strings/StringsDe");
        strings.stringsRu = Resources.Load<TextAsset>("Strings/StringsRu");
        // The EventSystem lets the UI's buttons and toggles receive clicks.
        Add<EventSystem>("EventSystem");
    }

    static void BuildTitleScreen()
    {
        AddStrings();
        // The canvas is a plain game object with no Canvas component added here. The title's
        // buttons are its children and siblings of the TitleScreen object.
        Transform canvas = new GameObject("Canvas").transform;
        var title = Add<TitleScreen>("TitleScreen", canvas);
        title.newGameButton = Add<Button>("NewGame", canvas);
        title.newGameLabel = Add<Text>("Label", title.newGameButton.transform);
        title.continueButton = Add<Button>("Continue", canvas);
        title.continueLabel = Add<Text>("Label", title.continueButton.transform);
        title.languageButton = Add<Button>("Language", canvas);
        title.languageLabel = Add<Text>("Label", title.languageButton.transform);

        var panel = Add<LanguagePanel>("LanguagePanel", canvas);
        panel.titleScreen = title;
        panel.englishButton = Add<Toggle>("English", panel.transform);
        panel.frenchButton = Add<Toggle>("French", panel.transform);
        panel.germanButton = Add<Toggle>("German", panel.transform);
        panel.russianButton = Add<Toggle>("Russian", panel.transform);
        // The language panel starts hidden, and the title screen receives its game object rather
        // than the LanguagePanel component.
        panel.gameObject.SetActive(false);
        title.languagePanel = panel.gameObject;
    }

    public static void BuildLevel0()
    {
        (EvoUIManager ui, Player player) = BuildStage();
        // A coin placed directly in the level, three units right of the player's start, apart from
        // the coins the coin pooler hands out.
        Object.Instantiate(CoinPrefab(), new Vector3(3, 0, 0), Quaternion.identity).name = "Coin";
        BuildCache("cache1", new Vector3(6, 0, 0));
        BuildMechanics(player);
        // Windows come before shops. The shop step reads ui.PauseScreen, which relies on
        // BuildStage having already made its BuildPauseMenu call.
        BuildLevel0Windows(ui);
        BuildLevel0Shops(ui);
    }

    /// <summary>
    /// What every stage holds: the managers and their poolers, the UI, the camera and the player.
    /// </summary>
    static (EvoUIManager, Player) BuildStage()
    {
        AddStrings();
        var evo = Add<EvoManager>("EvoManager");
        evo.coinPooler = Pooler("CoinPooler", CoinPrefab());
        evo.foodPooler = Pooler("FoodPooler", FoodPrefab());
        // The slam effect prefab gets its VFXSlam component before being pooled, while the dust
        // prefab is pooled with nothing added.
        evo.slamVfxPooler = Pooler("SlamVfxPooler", FrameLoop.CreatePrefab("SlamVfx").AddComponent<VFXSlam>().gameObject);
        evo.dustPooler = Pooler("DustPooler", FrameLoop.CreatePrefab("Dust"));
        evo.partItemPooler = Pooler("PartItemPooler", PartItemPrefab());
        evo.deathVfx = Add<DeathVfx>("DeathVfx");
        // The death effect starts inactive; the player's OnDeath below calls evo.PlayDeathVfx.
        evo.deathVfx.gameObject.SetActive(false);
        evo.hitSfx = new AudioClip { name = "Hit", length = 0.3f };
        evo.deathSfx = new AudioClip { name = "Death", length = 1f };
        Add<GameManager>("GameManager");
        Add<SoundManager>("SoundManager");
        Add<InputManager>("InputManager");
        var level = Add<LevelManager>("LevelManager");

        var ui = Add<EvoUIManager>("UI");
        ui.notifWindow = Child("Notification", ui.transform, false);
        ui.notifText = Add<Text>("Text", ui.notifWindow.transform);
        ui.wildEvolvePrompt = Add<WildEvolvePrompt>("WildEvolvePrompt", ui.transform);
        ui.wildEvolvePrompt.evolveCountText = Add<Text>("Count", ui.wildEvolvePrompt.transform);
        ui.wildEvolvePrompt.endMessageWindow = Child("EndMessage", ui.transform, false);
        ui.wildEvolvePrompt.gameObject.SetActive(false);
        BuildPauseMenu(ui);

        var camera = Add<Camera>("Camera");
        camera.gameObject.tag = "MainCamera";
        // The camera sits ten units back on z from the play plane at z 0, and one unit up.
        camera.transform.position = new Vector3(0, 1, -10);
        camera.gameObject.AddComponent<EvoCameraController>().levelMin = new Vector2(-50, -20);
        // CameraLookDown and CameraSequencer are both given the camera they sit on, and the speed
        // lines start inactive under it.
        camera.gameObject.AddComponent<CameraLookDown>().targetCamera = camera;
        var sequencer = camera.gameObject.AddComponent<CameraSequencer>();
        sequencer.targetCamera = camera;
        sequencer.speedLines = Child("SpeedLines", camera.transform, false);

        Player player = BuildPlayer(new Vector3(0, 0, 0));
        // The player's death plays the death effect, which brings the player back.
        player.GetComponent<Health>().OnDeath = evo.PlayDeathVfx;
        level.PlayerCharacter = player.GetComponent<Character>();
        // Entry point 0 is Start, at the world origin where the player is built. Entry point 1 is
        // Checkpoint, which the next line moves to x 20.
        level.PointsOfEntry = new List<Transform> { Child("Start", null).transform, Child("Checkpoint", null).transform };
        level.PointsOfEntry[1].position = new Vector3(20, 0, 0);
        return (ui, player);
    }

    static SimpleObjectPooler Pooler(string name, GameObject pooled)
    {
        // The host object is made from name, and the pooled prefab is passed in separately.
        return Pooled<SimpleObjectPooler>(FrameLoop.CreatePrefab(name), pooled);
    }

    /// <summary>
    /// A pooler of prefab on host.
    /// </summary>
    static T Pooled<T>(GameObject host, GameObject prefab) where T : SimpleObjectPooler
    {
        T pooler = host.AddComponent<T>();
        pooler.GameObjectToPool = prefab;
        // Every pooler made through Pooled keeps five objects; Hatchlings sets a size of 3 on its
        // own pooler.
        pooler.PoolSize = 5;
        return pooler;
    }

    /// <summary>
    /// A trigger of collider C on host that hurts the player.
    /// </summary>
    static MonsterDamageOnTouch HostileHitbox<C>(GameObject host) where C : Collider2D
    {
        host.AddComponent<C>().isTrigger = true;
        var damage = host.AddComponent<MonsterDamageOnTouch>();
        // The mask has only the Player layer's bit set, so the hitbox reacts to the player alone.
        damage.TargetLayerMask = 1 << LayerMask.NameToLayer("Player");
        return damage;
    }

    static GameObject CoinPrefab()
    {
        GameObject coin = FrameLoop.CreatePrefab("EvoCoin");
        coin.AddComponent<CircleCollider2D>().isTrigger = true;
        coin.AddComponent<Rigidbody2D>();
        var evoCoin = coin.AddComponent<EvoCoin>();
        // Each coin is worth one point, with a sideways force range of -2 to 2 and an upward force
        // of 5.
        evoCoin.points = 1;
        evoCoin.minHorzForce = -2;
        evoCoin.maxHorzForce = 2;
        evoCoin.vertForce = 5;
        return coin;
    }

    static GameObject FoodPrefab()
    {
        GameObject food = FrameLoop.CreatePrefab("EvoFood");
        // Food has a maximum of 1 health and sits on the Enemies layer, the layer the player's
        // weapons target.
        food.layer = LayerMask.NameToLayer("Enemies");
        food.AddComponent<BoxCollider2D>().isTrigger = true;
        food.AddComponent<Rigidbody2D>();
        EvoHealth health = food.AddComponent<EvoHealth>();
        health.InitialHealth = health.MaximumHealth = 1;
        var evoFood = food.AddComponent<EvoFood>();
        evoFood.healPoints = 3;
        evoFood.vertForce = 5;
        return food;
    }

    static GameObject PartItemPrefab()
    {
        GameObject item = FrameLoop.CreatePrefab("EvoPartItem");
        item.AddComponent<BoxCollider2D>().isTrigger = true;
        item.AddComponent<Rigidbody2D>();
        var partItem = item.AddComponent<EvoPartItem>();
        partItem.partIcon = Child("Icon", item.transform);
        // Like a one-time zone, the part item can be activated only once.
        partItem.UnlimitedActivations = false;
        partItem.MaxNumberOfActivations = 1;
        return item;
    }

    /// <summary>
    /// A monster: the platformer character with the abilities every monster has, its part weapons hitting targetLayer,
    /// and its body.
    /// </summary>
    public static Monster BuildMonster(string name, string layer, Vector3 position, string targetLayer)
    {
        // The plain version uses CorgiEngine's Health, while hatchlings, food and caches use
        // EvoHealth.
        return BuildMonster<Health>(name, layer, position, targetLayer);
    }

    public static Monster BuildMonster<THealth>(string name, string layer, Vector3 position, string targetLayer) where THealth : Health
    {
        var root = new GameObject(name);
        root.layer = LayerMask.NameToLayer(layer);
        root.transform.position = position;
        root.AddComponent<BoxCollider2D>();
        root.AddComponent<Character>();
        root.AddComponent<CorgiController>();
        root.AddComponent<THealth>();
        root.AddComponent<CharacterHorizontalMovement>();
        root.AddComponent<CharacterPause>();
        root.AddComponent<Stamina>();
        var weapons = root.AddComponent<CharacterHandlePartWeapon>();
        // Bite and strike come from the same melee builder, so they share area and target; spit is
        // the only projectile weapon.
        weapons.biteWeapon = MeleeWeaponPrefab(name + "Bite", targetLayer);
        weapons.strikeWeapon = MeleeWeaponPrefab(name + "Strike", targetLayer);
        weapons.spitWeapon = ProjectileWeaponPrefab(name + "Spit", SpitProjectilePrefab());
        // Monster is added before BuildBody because BuildBody writes the torso, slots, parts and
        // skin settings into it.
        var monster = root.AddComponent<Monster>();
        BuildBody(monster);
        return monster;
    }

    /// <summary>
    /// The player's monster, which also jumps, uses skills and activates zones, with its starting parts and DNA.
    /// </summary>
    public static Player BuildPlayer(Vector3 position)
    {
        // The player is built on the Player layer with weapons aimed at Enemies, the reverse of
        // the hatchlings.
        GameObject root = BuildMonster("Player", "Player", position, "Enemies").gameObject;
        root.tag = "Player";
        root.GetComponent<Character>().CharacterType = Character.CharacterTypes.Player;
        root.AddComponent<CharacterJump>();
        root.AddComponent<CharacterSkill>();
        root.AddComponent<CharacterButtonActivation>();
        var player = root.AddComponent<Player>();
        // Eight part codes, each naming a different part.
        player.partCodes = new List<string> { "arm1", "leg1", "ears1", "mouth1", "head1", "tail1", "horns1", "wing0" };
        player.dnaList = new List<string> { "0-0" };
        // This must follow BuildMonster, whose body step has filled partRefs.
        StartingDna(player);
        return player;
    }

    /// <summary>
    /// The body is the monster's first child: the torso, and a holder for each part slot; arms follow the torso's front
    /// limbs, wings and tail its torso bone.
    /// </summary>
    static void BuildBody(Monster monster)
    {
        Transform body = Child("Body", monster.transform).transform;
        monster.torso = Part<Torso>("Torso", Child("TorsoHolder", body).transform);
        // The torso's skeleton is read first so the holders below can follow its bones.
        SkeletonAnimation torsoSkeleton = monster.torso.GetComponent<SkeletonAnimation>();

        // Slots are visited in the enum's declared order. partSlots and partRefs are appended
        // together, so index i of each refers to the same slot.
        foreach (BodyPartSlot slot in System.Enum.GetValues(typeof(BodyPartSlot)))
        {
            BodyPartType type = BodyPartFactory.GetTypeBySlot(slot);
            Transform holder = Child(slot + "Holder", body).transform;
            // ARM follows the FrontLimbs bone, and WING and TAIL follow the torso bone. Every
            // other type gets no follower and stays where its holder is placed.
            string bone = type == BodyPartType.ARM ? "FrontLimbs" : (type == BodyPartType.WING || type == BodyPartType.TAIL ? "torso" : null);
            if (bone != null)
            {
                var follower = holder.gameObject.AddComponent<BoneFollower>();
                follower.SkeletonRenderer = torsoSkeleton;
                follower.boneName = bone;
            }
            var part = Part<BodyPart>(slot.ToString(), holder);
            part.type = type;
            monster.partSlots.Add(slot);
            monster.partRefs.Add(part);
        }
        // One skin slot prefix with one matching colour, a green.
        monster.slotPrefixes = new List<string> { "skin" };
        monster.skinColors = new List<Color> { new Color(0.4f, 0.8f, 0.3f) };
    }

    static T Part<T>(string name, Transform holder) where T : PartTemplate
    {
        GameObject part = Child(name, holder);
        // SkeletonAnimation is added before T, so T's component goes onto an object that already
        // has its skeleton.
        part.AddComponent<SkeletonAnimation>();
        return part.AddComponent<T>();
    }

    public static MonsterMeleeWeapon MeleeWeaponPrefab(string name, string targetLayer)
    {
        var weapon = FrameLoop.CreatePrefab(name).AddComponent<MonsterMeleeWeapon>();
        weapon.AreaSize = new Vector3(1.5f, 1, 0);
        // The hit area is 1.5 wide and 1 tall, and its centre sits half a unit out from the
        // weapon's origin.
        weapon.AreaOffset = new Vector3(0.5f, 0, 0);
        weapon.TargetLayerMask = 1 << LayerMask.NameToLayer(targetLayer);
        return weapon;
    }

    public static MonsterProjectileWeapon ProjectileWeaponPrefab(string name, GameObject projectile)
    {
        GameObject prefab = FrameLoop.CreatePrefab(name);
        // The projectile pooler lives on the weapon prefab itself, next to the weapon.
        prefab.AddComponent<EvoObjectPooler>().GameObjectToPool = projectile;
        return prefab.AddComponent<MonsterProjectileWeapon>();
    }

    public static GameObject SpitProjectilePrefab()
    {
        GameObject spit = FrameLoop.CreatePrefab("SpitProjectile");
        spit.AddComponent<CircleCollider2D>().isTrigger = true;
        // Spit lasts 2 and is a trigger that damages the Enemies layer.
        spit.AddComponent<MonsterSpitProjectile>().LifeTime = 2;
        spit.AddComponent<MonsterDamageOnTouch>().TargetLayerMask = 1 << LayerMask.NameToLayer("Enemies");
        return spit;
    }

    /// <summary>
    /// An evolve egg of five health: cracks show as it is hit, and the nest stays when it breaks.
    /// </summary>
    public static EvoCache BuildCache(string cacheID, Vector3 position)
    {
        var go = new GameObject("EvoCache");
        go.layer = LayerMask.NameToLayer("Enemies");
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>();
        EvoHealth health = go.AddComponent<EvoHealth>();
        health.InitialHealth = health.MaximumHealth = 5;
        // With DestroyOnDeath off, the cache's object stays after its health reaches zero, keeping
        // the active nest child in place.
        health.DestroyOnDeath = false;
        var cache = go.AddComponent<EvoCache>();
        cache.cacheID = cacheID;
        cache.dropValue = 1;
        cache.shakeDuration = 0.2f;
        cache.shakePower = 0.3f;
        cache.vibratto = 10;
        // The two crack children start inactive and the nest starts active.
        Child("evoegg_crack1", go.transform, false);
        Child("evoegg_crack2", go.transform, false);
        Child("evoegg_nest", go.transform);
        return cache;
    }
}
