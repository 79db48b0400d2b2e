/*
 * Scene-wide singleton that reads save data and initializes the factory singletons on Awake. After
 * each scene load it rebuilds the object poolers that the Spawn methods draw coins, food, dust,
 * part items and slam effects from. On LevelStart it gathers monsters, Spine animations, the
 * camera controller and the player into pause lists. HitPause then uses TimedFunctions to freeze
 * those lists, optionally after a delay, and restores them once duration plus delay has passed.
 * Tweens, particles and projectiles join the lists through the Add methods, and the class also
 * switches the active object zone and wires the death effect's spawn callback.
 */
using DG.Tweening;
using DG.Tweening.Core;
using MoreMountains.CorgiEngine;
using MoreMountains.MMInterface;
using MoreMountains.Tools;
using Spine.Unity;
using Steamworks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EvoManager : CGSingleton<EvoManager>, MMEventListener<CorgiEngineEvent>
{
    public bool enableSave = true;

    /// <summary>
    /// Pooler prefabs. InstantiatePoolers clones them into the matching Instance fields, and the
    /// Spawn methods draw only from those clones.
    /// </summary>
    public SimpleObjectPooler coinPooler;
    public SimpleObjectPooler foodPooler;
    public SimpleObjectPooler slamVfxPooler;
    public SimpleObjectPooler dustPooler;
    public SimpleObjectPooler partItemPooler;
    public DeathVfx deathVfx;

    /// <summary>
    /// These clones are destroyed and replaced on every scene load, so references to them do not
    /// outlive a scene.
    /// </summary>
    [ReadOnly]
    public SimpleObjectPooler coinPoolerInstance;
    [ReadOnly]
    public SimpleObjectPooler foodPoolerInstance;
    [ReadOnly]
    public SimpleObjectPooler slamVfxPoolerInstance;
    [ReadOnly]
    public SimpleObjectPooler dustPoolerInstance;
    [ReadOnly]
    public SimpleObjectPooler partItemPoolerInstance;

    /// <summary>
    /// Must be assigned before LevelStart, because the pause list setup and both pause routines
    /// dereference it.
    /// </summary>
    [ReadOnly]
    public Player player;

    /// <summary>
    /// Optional. When set, Start makes it the current zone.
    /// </summary>
    [ReadOnly]
    public ObjectEnableZone initialEnableZone;

    // hit pause
    [Header("Hit Pause")]
    public float enemyHitPauseDuration = 0.5f;
    /// <summary>
    /// Time before the freeze begins. Resume is scheduled at duration plus delay, so the freeze
    /// itself lasts duration: with the enemy defaults, the pause starts at 0.1s and ends at 0.6s.
    /// </summary>
    public float enemyHitPauseDelay = 0.1f;
    public float playerHitPauseDuration = 0.5f;
    public float playerHitPauseDelay;

    // sfx
    public AudioClip hitSfx;
    public AudioClip deathSfx;

    /// <summary>
    /// Zone whose objects are currently enabled. SetCurrentZone keeps its own GameObject inactive
    /// while it is current.
    /// </summary>
    protected ObjectEnableZone currentZone;
    protected List<SkeletonAnimation> spineAnims;
    protected CameraController cameraController;
    protected List<Monster> monsters;
    protected List<GameObject> objectStash;
    protected List<Rigidbody2D> projectiles;
    /// <summary>
    /// Both velocity maps are keyed by Rigidbody2D instance ID, written at pause and read at
    /// resume. Entries are overwritten on later pauses and never removed.
    /// </summary>
    protected Dictionary<int, Vector2> prevProjectileVelocities;
    protected Dictionary<int, float> prevProjectileAngularVelocities;
    protected List<string> tweenIds = new List<string>();
    protected List<ParticleSystem> particles;
    /// <summary>
    /// Camera controller enabled state captured just before a pause, so resume restores it instead
    /// of forcing it on.
    /// </summary>
    protected bool prevCamControllerEnabled;

    /// <summary>
    /// Pending timed callbacks for the current hit pause. Each callback nulls its own field when it
    /// runs, so null means nothing is pending.
    /// </summary>
    protected TimedFunction resumeFunction;
    protected TimedFunction pauseDelayFunction;
    protected float hitPauseDuration;
    protected float hitPauseDelay;
    /// <summary>
    /// True from an accepted HitPause call until its resume callback runs. Further HitPause calls
    /// are ignored during that window.
    /// </summary>
    protected bool hitPaused;

    protected Steamworks.Callback<GameOverlayActivated_t> steamOverlayActivated;

    protected void Awake()
    {
        DOTween.Init();

        // init singletons
        CGSingleton<SaveManager>.Instance.ReadData();
        CGSingleton<TimedFunctionManager>.Instance.Init();
        CGSingleton<DNAFactory>.Instance.Init();
        CGSingleton<SkillFactory>.Instance.Init();
        CGSingleton<TorsoFactory>.Instance.Init();
        CGSingleton<BodyPartFactory>.Instance.Init();
        CGSingleton<CreatureFactory>.Instance.Init();
        CGSingleton<BossFactory>.Instance.Init();
    }

    protected void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        // A nonzero m_bActive means the overlay opened. A Pause event is sent only when the game
        // is not already paused.
        if (pCallback.m_bActive != 0)
        {
            if (!GameManager.Instance.Paused)
            {
                MMEventManager.TriggerEvent(new CorgiEngineEvent(CorgiEngineEventTypes.Pause));
            }
            Debug.Log("Steam Overlay has been activated");
        }
        else
        {
            Debug.Log("Steam Overlay has been closed");
        }
    }

    protected void Start()
    {
        if (initialEnableZone != null)
        {
            SetCurrentZone(initialEnableZone);
        }
    }

    // Event
    public virtual void OnMMEvent(CorgiEngineEvent corgiEvent)
    {
        if (corgiEvent.EventType == CorgiEngineEventTypes.LevelStart)
        {
            if (CGSingleton<SaveManager>.Instance.HasPlayer)
            {
                MMEventManager.TriggerEvent(new MMFadeOutEvent(LevelManager.Instance.IntroFadeDuration));
            }

            // Rebuilt on every level start. The monster, projectile, particle and Spine lists are
            // created there, so their Add methods rely on this having run.
            InitPauseListSceneInterface();

            // automatically add and resume all looping sounds in the scene
            AudioSource[] sounds = FindObjectsOfType<AudioSource>();
            SoundManager.Instance.RegisterLoopingSounds(sounds);

            // reset variables
            CGSingleton<SaveManager>.Instance.startOnCheckpoint = false;
        }
        else if (corgiEvent.EventType == CorgiEngineEventTypes.LevelEnd)
        {
            // Every running DOTween tween is killed when the level ends, not only the registered
            // pause tweens.
            DOTween.KillAll();

            // hide prompt
            EvoUIManager uiManager = (EvoUIManager)GUIManager.Instance;
            uiManager.wildEvolvePrompt.HideEndMessage();
        }
    }

    /// <summary>
    /// Subscribed to sceneLoaded in OnEnable. It also destroys the slam pooler and leaves it null,
    /// so SpawnSlamVfx needs InstantiateSlamVfx to be called again after each scene load.
    /// </summary>
    protected void InstantiatePoolers(Scene scene, LoadSceneMode mode)
    {
        // destroy previous poolers
        if (coinPoolerInstance != null)
        {
            Destroy(coinPoolerInstance.gameObject);
        }
        if (foodPoolerInstance != null)
        {
            Destroy(foodPoolerInstance.gameObject);
        }
        if (slamVfxPoolerInstance != null)
        {
            Destroy(slamVfxPoolerInstance.gameObject);
        }
        if (dustPoolerInstance != null)
        {
            Destroy(dustPoolerInstance.gameObject);
        }
        if (partItemPoolerInstance != null)
        {
            Destroy(partItemPoolerInstance.gameObject);
        }

        // instantiate new poolers
        coinPoolerInstance = Instantiate(coinPooler);
        // The slam pooler is only created on demand through InstantiateSlamVfx.
        foodPoolerInstance = Instantiate(foodPooler);
        dustPoolerInstance = Instantiate(dustPooler);
        partItemPoolerInstance = Instantiate(partItemPooler);
    }

    protected void InitPauseListSceneInterface()
    {
        monsters = new List<Monster>();
        foreach (Monster monster in FindObjectsOfType<Monster>())
        {
            AddMonsterToPauseList(monster);
        }

        // Needs a CameraController in the scene; both pause routines toggle it.
        cameraController = FindObjectOfType<CameraController>();
        prevCamControllerEnabled = cameraController.enabled;

        objectStash = new List<GameObject>();
        projectiles = new List<Rigidbody2D>();
        prevProjectileVelocities = new Dictionary<int, Vector2>();
        prevProjectileAngularVelocities = new Dictionary<int, float>();
        tweenIds = new List<string>();
        particles = new List<ParticleSystem>();
        spineAnims = new List<SkeletonAnimation>();

        // Stashing the player makes the pause loops skip any Spine animation or monster whose own
        // GameObject is the player's. The routines then pause and resume the player explicitly at
        // the end.
        AddObjectToStash(player.gameObject);

        foreach (SkeletonAnimation spineAnim in FindObjectsOfType<SkeletonAnimation>())
        {
            AddSpineAnimToPauseList(spineAnim);
        }
    }

    public void AddMonsterToPauseList(Monster monster)
    {
        // Duplicates are ignored, so each monster is disabled and enabled once per pause.
        if (monsters.Contains(monster))
        {
            return;
        }
        monsters.Add(monster);
    }

    public void AddSpineAnimToPauseList(SkeletonAnimation spineAnim)
    {
        if (spineAnims.Contains(spineAnim))
        {
            return;
        }

        // An animation without a PartTemplate is always paused. One on a part is paused only when
        // that part's monster is an enemy, so the animations of the player's parts keep running.
        PartTemplate part = spineAnim.GetComponent<PartTemplate>();
        if (part == null || part.monster.IsEnemy)
        {
            spineAnims.Add(spineAnim);
        }
    }

    /// <summary>
    /// Idempotent: a second call keeps the existing slam pooler.
    /// </summary>
    public void InstantiateSlamVfx()
    {
        if (slamVfxPoolerInstance != null)
        {
            return;
        }
        slamVfxPoolerInstance = Instantiate(slamVfxPooler);
    }

    protected void OnEnable()
    {
        SceneManager.sceneLoaded += InstantiatePoolers;

        this.MMEventStartListening<CorgiEngineEvent>();

        // The overlay callback is registered only when Steam has initialized.
        if (SteamManager.Initialized)
        {
            steamOverlayActivated = Steamworks.Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        }
    }

    protected void OnDisable()
    {
        SceneManager.sceneLoaded -= InstantiatePoolers;

        this.MMEventStopListening<CorgiEngineEvent>();
    }

    /// <summary>
    /// The pooled coin is positioned before it is activated, and the percentage and gap arguments
    /// are handed unchanged to Pop.
    /// </summary>
    public EvoCoin SpawnCoin(Vector3 pos, float leftPercentage = 1, float rightPercentage = 1, float horzGap = 0, float vertGap = 0)
    {
        GameObject pooledCoin = coinPoolerInstance.GetPooledGameObject();
        pooledCoin.transform.position = pos;
        EvoCoin coin = pooledCoin.GetComponent<EvoCoin>();

        pooledCoin.SetActive(true);
        coin.Pop(leftPercentage, rightPercentage, horzGap, vertGap);

        return coin;
    }

    public EvoFood SpawnFood(Vector3 pos)
    {
        GameObject pooledFood = foodPoolerInstance.GetPooledGameObject();
        pooledFood.transform.position = pos;
        EvoFood food = pooledFood.GetComponent<EvoFood>();

        pooledFood.SetActive(true);
        food.Pop();

        return food;
    }

    /// <summary>
    /// Requires InstantiateSlamVfx since the last scene load. Every damage collider on the effect
    /// is set to the monster's attack value.
    /// </summary>
    public VFXSlam SpawnSlamVfx(Vector3 pos, Monster monster, Vector3 scale)
    {
        GameObject pooledVfx = slamVfxPoolerInstance.GetPooledGameObject();
        pooledVfx.transform.position = pos;
        pooledVfx.transform.localScale = scale;

        pooledVfx.SetActive(true);
        VFXSlam vfx = pooledVfx.GetComponent<VFXSlam>();
        foreach (MonsterDamageOnTouch damageCollider in vfx.damageColliders)
        {
            damageCollider.DamageCaused = monster.attack;
        }

        return vfx;
    }

    public void SpawnDustVfx(Vector3 pos)
    {
        GameObject pooledVfx = dustPoolerInstance.GetPooledGameObject();
        pooledVfx.transform.position = pos;
        pooledVfx.SetActive(true);
    }

    public EvoPartItem SpawnPartItem(Vector3 pos)
    {
        GameObject pooledItem = partItemPoolerInstance.GetPooledGameObject();
        pooledItem.transform.position = pos;
        EvoPartItem item = pooledItem.GetComponent<EvoPartItem>();

        pooledItem.SetActive(true);
        item.Pop();

        return item;
    }

    public void PlayHitSfx(Transform monsterTransform)
    {
        SoundManager.Instance.PlaySound(hitSfx, monsterTransform);
    }

    public void PlayDeathSfx(Transform monsterTransform)
    {
        // The clip plays on a new standalone object fixed at the monster's current position. That
        // object is destroyed after the clip's length, so it does not follow the monster.
        GameObject sfxObject = new GameObject();
        sfxObject.transform.position = monsterTransform.position;
        SoundManager.Instance.PlaySound(deathSfx, sfxObject.transform);
        Destroy(sfxObject, deathSfx.length);
    }

    public void EnemyHitPause()
    {
        HitPause(enemyHitPauseDuration, enemyHitPauseDelay);
    }

    public void PlayerHitPause()
    {
        HitPause(playerHitPauseDuration, playerHitPauseDelay);
    }

    /// <summary>
    /// Records the duration and delay, which HitPauseDuration and HitPauseDelay then expose. It
    /// schedules resume at duration plus delay and either pauses right away or schedules the pause
    /// after the delay.
    /// </summary>
    public void HitPause(float duration, float delay)
    {
        if (hitPaused)
        {
            return;
        }
        hitPaused = true;
        hitPauseDuration = duration;
        hitPauseDelay = delay;

        // in case a previous hitPause is running, remove its functions
        if (pauseDelayFunction != null)
        {
            TimedFunctionManager.Instance.RemoveFunction(pauseDelayFunction);
        }
        if (resumeFunction != null)
        {
            TimedFunctionManager.Instance.RemoveFunction(resumeFunction);
            resumeFunction.PostRoutine();
        }
        // With duration 0.5 and delay 0.1, resume runs at 0.6s: it restores the lists, then clears
        // hitPaused so a new hit pause can start.
        resumeFunction = new TimedFunction(delegate
        {
            resumeFunction = null;
            SelectiveResumeRoutine();
            hitPaused = false;
        }, duration + delay);

        // add pause after delay
        if (delay > 0)
        {
            pauseDelayFunction = new TimedFunction(delegate
            {
                pauseDelayFunction = null;
                SelectivePauseRoutine();
            }, delay);
            TimedFunctionManager.Instance.AddFunction(pauseDelayFunction);
            TimedFunctionManager.Instance.AddFunction(resumeFunction);
        }
        else
        {
            // With no delay, the freeze starts synchronously inside this call.
            SelectivePauseRoutine();
            TimedFunctionManager.Instance.AddFunction(resumeFunction);
        }
    }

    /// <summary>
    /// Freezes the registered state; SelectiveResumeRoutine undoes each step.
    /// </summary>
    public void SelectivePauseRoutine()
    {
        CameraSequencer.Instance.SetSpeedLinesVisible(true);

        // The controller's state is captured at the moment of the pause, overwriting the value
        // taken at level start.
        prevCamControllerEnabled = cameraController.enabled;
        cameraController.enabled = false;

        // Tween
        foreach (string tweenId in tweenIds)
        {
            DOTween.Pause(tweenId);
        }

        // Particle
        foreach (ParticleSystem particle in particles)
        {
            particle.Pause();
        }

        // Projectiles
        foreach (Rigidbody2D rigidBody in projectiles)
        {
            PauseProjectile(rigidBody);
        }

        // Anim
        foreach (SkeletonAnimation spineAnim in spineAnims)
        {
            if (objectStash.Contains(spineAnim.gameObject))
            {
                continue;
            }
            spineAnim.timeScale = 0;
        }

        // Monster
        foreach (Monster monster in monsters)
        {
            if (objectStash.Contains(monster.gameObject))
            {
                continue;
            }
            // Both routines pass this manager's instance ID, so monster.EnableCorgi in
            // SelectiveResumeRoutine gets the same ID as the matching disable.
            monster.DisableCorgi(GetInstanceID());
        }
        
        // The player is disabled even though it is stashed, and its animation is paused separately
        // because its Spine animations are skipped above.
        player.Monster.DisableCorgi(GetInstanceID());
        player.Monster.PauseAnim();
    }

    /// <summary>
    /// Reverses SelectivePauseRoutine, then re-enables player input and unlocks the mouth part's
    /// animation.
    /// </summary>
    public void SelectiveResumeRoutine()
    {
        cameraController.enabled = prevCamControllerEnabled;

        // Tween
        foreach (string tweenId in tweenIds)
        {
            DOTween.Play(tweenId);
        }

        // Particle
        foreach (ParticleSystem particle in particles)
        {
            particle.Play();
        }

        // Projectiles
        foreach (Rigidbody2D rigidBody in projectiles)
        {
            ResumeProjectile(rigidBody);
        }

        // Anim
        foreach (SkeletonAnimation spineAnim in spineAnims)
        {
            if (objectStash.Contains(spineAnim.gameObject))
            {
                continue;
            }
            spineAnim.timeScale = 1;
        }

        // Monster
        foreach (Monster monster in monsters)
        {
            if (objectStash.Contains(monster.gameObject))
            {
                continue;
            }
            monster.EnableCorgi(GetInstanceID());
        }

        player.Monster.EnableCorgi(GetInstanceID());
        player.Monster.CharacterRef.LinkedInputManager.InputDetectionActive = true;
        player.Monster.ResumeAnim();
        player.Monster.parts[BodyPartSlot.MOUTH].UnlockAnimation();

        // Clearing the list means a projectile stays registered for one pause only. Its saved
        // velocities remain in the maps.
        projectiles.Clear();
        CameraSequencer.Instance.SetSpeedLinesVisible(false);
    }

    public void AddObjectToStash(GameObject obj)
    {
        objectStash.Add(obj);
    }

    /// <summary>
    /// Unity's null check also skips destroyed bodies. The current linear and angular velocity are
    /// saved under the body's instance ID, then the body is zeroed and made kinematic so physics
    /// leaves it in place.
    /// </summary>
    public void PauseProjectile(Rigidbody2D rigidBody)
    {
        if (rigidBody == null)
        {
            return;
        }
        if (prevProjectileVelocities.ContainsKey(rigidBody.GetInstanceID()))
        {
            prevProjectileVelocities[rigidBody.GetInstanceID()] = rigidBody.velocity;
        } 
        else
        {
            prevProjectileVelocities.Add(rigidBody.GetInstanceID(), rigidBody.velocity);
        }

        if (prevProjectileAngularVelocities.ContainsKey(rigidBody.GetInstanceID()))
        {
            prevProjectileAngularVelocities[rigidBody.GetInstanceID()] = rigidBody.angularVelocity;
        }
        else
        {
            prevProjectileAngularVelocities.Add(rigidBody.GetInstanceID(), rigidBody.angularVelocity);
        }

        rigidBody.velocity = Vector2.zero;
        rigidBody.angularVelocity = 0;
        rigidBody.isKinematic = true;
    }

    /// <summary>
    /// Kinematic is switched off before the saved velocities are applied. A body with no saved
    /// entry stays at zero velocity.
    /// </summary>
    public void ResumeProjectile(Rigidbody2D rigidBody)
    {
        if (rigidBody == null)
        {
            return;
        }

        int id = rigidBody.GetInstanceID();

        rigidBody.isKinematic = false;
        if (prevProjectileVelocities.ContainsKey(id))
        {
            rigidBody.velocity = prevProjectileVelocities[id];
        }
        if (prevProjectileAngularVelocities.ContainsKey(id))
        {
            rigidBody.angularVelocity = prevProjectileAngularVelocities[id];
        }
    }

    public float HitPauseDuration
    {
        get { return hitPauseDuration; }
    }

    public float HitPauseDelay
    {
        get { return hitPauseDelay; }
    }

    public bool HitPaused
    {
        get { return hitPaused; }
    }

    public void AddProjectile(Rigidbody2D rigidBody)
    {
        projectiles.Add(rigidBody);
        // A projectile added in the middle of a pause is frozen at once, matching the others; one
        // added during the pause's delay is frozen with them when the delayed pause runs.
        if (hitPaused && pauseDelayFunction == null)
        {
            PauseProjectile(rigidBody);
        }
    }

    public void RemoveProjectile(Rigidbody2D rigidBody)
    {
        projectiles.Remove(rigidBody);
    }

    public void AddTween(string tweenId)
    {
        if (!tweenIds.Contains(tweenId))
        {
            tweenIds.Add(tweenId);
        }
    }

    public void AddParticle(ParticleSystem particle)
    {
        if (!particles.Contains(particle))
        {
            particles.Add(particle);
        }
    }

    /// <summary>
    /// The new zone must not be null. The previous zone receives the new one when disabling its
    /// objects, then its GameObject is reactivated; the new zone's GameObject is deactivated after
    /// its objects are enabled.
    /// </summary>
    public void SetCurrentZone(ObjectEnableZone zone)
    {
        // disable old zone objects
        if (currentZone != null)
        {
            currentZone.DisableObjects(zone);
            // turn back on zone in case it gets stored
            currentZone.gameObject.SetActive(true);
        }

        currentZone = zone;

        // enable current zone objects
        currentZone.EnableObjects();

        // turn back off zone in case it gets stored
        currentZone.gameObject.SetActive(false);
    }

    public void PlayDeathVfx()
    {
        deathVfx.Init(player);
    }

    public void ClearSpawnRoutine()
    {
        deathVfx.onSpawn = null;
    }

    /// <summary>
    /// Replaces any existing death-effect spawn callback. With clearRoutine true, the wrapper
    /// removes itself after its first run, so the callback fires once.
    /// </summary>
    public void SetSpawnRoutine(VoidDelegate onSpawn, bool clearRoutine)
    {
        deathVfx.onSpawn = delegate
        {
            onSpawn();
            if (clearRoutine)
            {
                ClearSpawnRoutine();
            }
        };
    }

    /// <summary>
    /// Static flag raised when the application quits, readable by other code.
    /// </summary>
    public static bool quitting = false;
    protected void OnApplicationQuit()
    {
        quitting = true;
    }

    public static bool controllerMode = false;
    /// <summary>
    /// Counts joystick names that are not blank after trimming. For example, names "" and " Gamepad
    /// " give a count of 1, so the result is true.
    /// </summary>
    public static bool HasController()
    {
        int jCount = 0;
        foreach (string s in Input.GetJoystickNames())
        {
            if (!string.IsNullOrEmpty(s.Trim()))
            {
                jCount++;
            }
        }
        return jCount > 0;
    }
}
