/*
 * Runs a flying boss fight as a timed state machine. WALK flies a random patrol, IDLE hovers, and
 * ATTACK has SigrunLayEgg drop an egg that hatches into a monster; timers advance WALK and IDLE in
 * Update, and the egg layer's postAttackRoutine advances ATTACK. Monsters come in waves drawn from
 * a fixed total, and killing them is what damages the boss. Damage events refresh the health bar
 * and switch to the enraged phase below a health fraction. Once every monster is spawned and
 * cleared, the boss glides down and lands so it can be hit directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using MoreMountains.MMInterface;

public class SigrunBehavior : MonoBehaviour,
                              MMEventListener<MMDamageTakenEvent>
{
    /// <summary>
    /// Each timing list and idleProbs is indexed by phase, so each needs an entry for phase 0 and,
    /// once health falls past phase2HpCutoff, one for phase 1.
    /// </summary>
    public List<float> minFlyTimes;
    public List<float> maxFlyTimes;
    public List<float> minWaitTimes;
    public List<float> maxWaitTimes;
    public List<float> idleProbs;
    public DialogueSequence endingDialogue;
    public float phase2HpCutoff = 0.5F;

    /// <summary>
    /// Eggs laid per wave, capped by how many of totalMonsterNum remain.
    /// </summary>
    public int monsterNumPerWave;
    public int totalMonsterNum;

    public string idleAnim = "idle";
    public string sleepAnim = "sleep";
    public string landAnim = "idle_to_prone";
    public string proneAnim = "prone";
    
    public float layEggInterval = 1;
    public GameObject lightRays;
    public GameObject feather;
    public GameObject deathVfx;
    public float descendDuration = 2;
    public float disableDelay = 0.5F;
    
    public BoxCollider2D boxCollider2D;
    public MonsterDamageOnTouch damageOnTouch;
    
    [Header("Drops")]
    public int dropValue;
    public Drops drops;
    public Transform minCoinSawnPos;
    public Transform maxCoinSawnPos;
    public float coinHorzForceMultiplier;
    public float coinVertForceMultiplier;
    
    [Header("SFX")]
	public AudioClip wingSpreadClip;
	public AudioClip wingFlapClip;
	public AudioClip layClip;
    
    protected Boss boss;
    protected BossAIRandomFlyPatrol patrol;
    protected CountdownTimer stateTimer;
    protected BossState currentState;
    protected SigrunLayEgg layEgg;
    
    protected BossEvoProgressBar healthBar;
    protected Health bossHealth;
    
    /// <summary>
    /// Only ever rises from 0 to 1, in OnMMEvent.
    /// </summary>
    protected int phase; // 0 = regular, 1 = enraged
    protected Vector3 startingPos;
    protected BossSequence bossSequence;
    protected Spine.Unity.SkeletonAnimation spineAnim;
    protected bool initialized;
    
    /// <summary>
    /// While set, Update waits for the boss to touch ground before starting the death sequence.
    /// </summary>
    protected bool pendingGround;
    protected int monsterRemainingCount;
    /// <summary>
    /// Eggs still to lay in the current wave; while it is above zero, each WALK hop lasts only
    /// layEggInterval and always leads into another ATTACK.
    /// </summary>
    protected int monsterQueueCount;
    /// <summary>
    /// Full collider size captured in Start before ActivateRoutine shrinks it; Prone restores it
    /// when the boss lands.
    /// </summary>
    protected Vector2 colliderSize;
    /// <summary>
    /// Set once the boss has landed so later damage events do not start another descent.
    /// </summary>
    protected bool lastHit;
    
    protected AudioClip animSfx;
    
    protected virtual void Start()
    {
        colliderSize = boxCollider2D.size;
        
        boss = GetComponent<Boss>();
        boss.dropValue = dropValue;
        boss.minCoinSpawnPos = minCoinSawnPos;
        boss.maxCoinSpawnPos = maxCoinSawnPos;
        boss.coinHorzForceMultiplier = coinHorzForceMultiplier;
        boss.coinVertForceMultiplier = coinVertForceMultiplier;
        
        spineAnim = boss.Monster.torso.spineAnim;
        bossHealth = boss.Monster.healthRef;
        
        layEgg = GetComponent<SigrunLayEgg>();
        patrol = GetComponent<BossAIRandomFlyPatrol>();
        patrol.onLaunch = PlayWingSpreadSfx;
        
        healthBar = ((EvoUIManager) Singleton<GUIManager>.Instance).bossHealthBar;
        
        initialized = true;
        startingPos = transform.position;
        
        ActivateRoutine();
    }
    
    public void PlaySfx(Spine.TrackEntry entry)
    {
        // Runs on every animation start while subscribed, playing whichever clip animSfx holds.
        if (animSfx != null && transform != null)
        {
            SoundManager.Instance.PlaySound(animSfx, transform, false, 1.0F, true);
        }
    }
    
    public void AddWingFlapSfx()
    {
        animSfx = wingFlapClip;
        // Each WALK adds this handler, and the next IDLE or ATTACK removes it through
        // RemoveAnimSfx.
        boss.Monster.torso.spineAnim.state.Start += PlaySfx;
    }

    public void RemoveAnimSfx()
    {
        boss.Monster.torso.spineAnim.state.Start -= PlaySfx;
    }
    
    public void PlayLayClipSfx()
    {
        SoundManager.Instance.PlaySound(layClip, transform, false, 1.0F, true);
    }

    public void PlayWingSpreadSfx()
    {
        SoundManager.Instance.PlaySound(wingSpreadClip, transform, false, 1.0F, true);
    }
    
    public void ActivateRoutine()
    {
        // OnEnable runs before Start on the first activation, so this guard skips that call; Start
        // then makes the first call once references exist.
        if (!initialized) return;
        
        // Set bird damage.
        damageOnTouch.DamageCaused = boss.Monster.attack;
        damageOnTouch.gameObject.SetActive(true);
        
        // Reset enemy count back to initial.
        monsterRemainingCount = totalMonsterNum;
        monsterQueueCount = 0; // Each wave of enemies to be spawned.
        layEgg.postAttackRoutine = NextState;
        phase = 0;
        lastHit = false;
        // The collider has zero size while the boss flies, and Prone gives it its full size back.
        boxCollider2D.size = Vector2.zero;
        patrol.enabled = true;
        
        // Start the basic routine.
        currentState = BossState.WALK;
        lightRays.gameObject.SetActive(true);
        feather.gameObject.SetActive(true);
        
        ResolveState();
    }

    public void Reset()
    {
        stateTimer = null;
        // Interrupting the egg layer deactivates every egg and monster still tracked and clears
        // its postAttackRoutine.
        layEgg.Interrupt();
        patrol.enabled = false;
        patrol.Reset();
        // Stops any descent tween still moving the boss before it is put back at its starting
        // point.
        DOTween.Kill(transform);
        spineAnim.state.Complete -= Prone;
        transform.position = startingPos;
        boss.Monster.PlayAnimation(sleepAnim, true);
        boss.Monster.healthRef.ResetHealthToMaxHealth();
        healthBar.UpdateHealthBar();
        
        lightRays.gameObject.SetActive(false);
        feather.gameObject.SetActive(false);
        
        // Leaves the boss facing left, whichever way it faced before.
        if (boss.Monster.CharacterRef.IsFacingRight)
        {
            boss.Monster.CharacterRef.Flip();
        }
        RemoveAnimSfx();
    }

    public void SetBossSequence(BossSequence sequence)
    {
        bossSequence = sequence;
    }
    
    protected virtual void Update()
    {
        if (CGSingleton<EvoManager>.Instance.HitPaused)
            return;
        
        // Edge case.
        if (pendingGround)
        {
            // If the player dies while the boss waits to land, the scene is reloaded instead of
            // running the death sequence.
            if (boss.targetPlayer.Monster.healthRef.CurrentHealth == 0)
            {
                // Player's last enemy interfered somehow.
                PostBugReset();
                return;
            }
            
            if (boss.Monster.ControllerRef.State.IsGrounded)
            {
                pendingGround = false;
                DeathSequence();
            }
            
            return;
        }
        
        // Null during ATTACK and after Descend, so no state change comes from here then.
        if (stateTimer == null)
            return;
        
        stateTimer.Update();
    
        if (stateTimer.HasElapsed())
        {
            NextState();
        }
    }
    
    public void PostBugReset()
    {
        // Exit early to prevent event listener being called.
        enabled = false;
        
        // Disabling also fires OnDisable, which stops listening for damage and resets the boss;
        // the screen then fades, and after one second every tween is killed and the active scene
        // reloads.
        MMEventManager.TriggerEvent(new MMFadeInEvent(1F));
        
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(delegate
        {
            DOTween.KillAll();
            LoadingSceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }, 
        1));
    }
    
    public void NextState()
    {
        // Change state and decide state transition.
        switch (currentState)
        {
            // Wanders around looking for place to get friendlies up.
            case BossState.WALK:
                // With nothing left to spawn, or a full wave of monsterNumPerWave objects tracked,
                // there is no egg to lay, so the boss rests.
                if (monsterRemainingCount == 0 || layEgg.trackedObjects.Count == monsterNumPerWave)
                {
                    currentState = BossState.IDLE;
                    break;
                }
                
                // In the middle of a wave the boss always goes straight to another egg.
                if (monsterQueueCount > 0)
                {
                    currentState = BossState.ATTACK;
                }
                else if (MathUtil.LessThanOrEqualTo(Random.Range(0F, 1F), idleProbs[phase]))
                {
                    // Otherwise idleProbs[phase] is the chance of resting: with 0.3, a roll of 0.3
                    // or less (about 30%) idles and the rest attack.
                    currentState = BossState.IDLE;
                }
                else
                {
                    currentState = BossState.ATTACK;
                }
                break;
                
            case BossState.IDLE:
                // If egg is cleared, move on to search for new spot.
                if (monsterRemainingCount == 0 || layEgg.trackedObjects.Count == monsterNumPerWave)
                {
                    currentState = BossState.WALK;
                }
                // Else continue to drop egg again.
                else
                {
                    currentState = BossState.ATTACK;
                }
                break;
                
            case BossState.ATTACK:
                // An egg is always followed by a flight, so the boss moves between eggs.
                currentState = BossState.WALK;
                break;
        } 
        
        ResolveState();
    }
    
    public void ResolveState()
    {
        switch (currentState)
        {
            case BossState.WALK:
                AddWingFlapSfx();
                float flyDuration = Random.Range(minFlyTimes[phase], maxFlyTimes[phase]);
                
                if (monsterQueueCount > 0)
                {
                    // Within a wave, the flight between eggs lasts a fixed layEggInterval instead
                    // of a random time.
                    flyDuration = layEggInterval;
                }
                
                // The same duration drives both the patrol and the timer whose expiry calls
                // NextState.
                stateTimer = new CountdownTimer(flyDuration);
                patrol.InitFly(flyDuration);
                break;
            
            case BossState.IDLE:
                 RemoveAnimSfx();
                spineAnim.state.SetAnimation(0, idleAnim, true);
                float waitDuration = Random.Range(minWaitTimes[phase], maxWaitTimes[phase]);
                stateTimer = new CountdownTimer(waitDuration);
                break;
            
            case BossState.ATTACK:
                RemoveAnimSfx();
                // Stop tracking to manually stop.
                stateTimer = null;
                // The attack ends when SigrunLayEgg calls postAttackRoutine, which ActivateRoutine
                // sets to NextState.
                LayEgg();
                break;
        }
    }
    
    public void LayEgg()
    {
        if (monsterQueueCount == 0)
        {
            // A new wave takes the smaller of the wave size and what remains: with 3 per wave and
            // 5 left, the waves are 3 and then 2.
            monsterQueueCount = monsterRemainingCount >= monsterNumPerWave ? monsterNumPerWave : monsterRemainingCount;
        }
        
        int hatchlingAttack = boss.Monster.attack;
        // Integer division splits the boss's maximum health across all hatchlings: 1000 over 6
        // gives 166 each.
        int hatchlingHealth = boss.Monster.healthRef.MaximumHealth / totalMonsterNum;
        
        layEgg.Setup(hatchlingAttack, hatchlingHealth);
        
        monsterQueueCount--;
        // Both counts drop when the lay is set up, before the egg actually appears after
        // layEggDelay.
        monsterRemainingCount--;
    }
    
    public void DeathSequence(bool playDialogue = true)
    {
        // Hide UI.
        EvoUIManager uiManager = (EvoUIManager) Singleton<GUIManager>.Instance;
        uiManager.HideBossHealthBar();

        // Start ending dialogue.
        if (playDialogue)
        {
            bossSequence.EndSequence();
            
            spineAnim.state.SetAnimation(0, idleAnim, true);

            endingDialogue.player = boss.targetPlayer;
            endingDialogue.StartSequence(PostDialogue);
        }
        
        // The collider shrinks to zero again, as it is while flying.
        boxCollider2D.size = Vector2.zero;
    }
    
    public IEnumerator DelayedDisable()
    {
        yield return new WaitForSeconds(disableDelay);        
        gameObject.SetActive(false);
    }

    public virtual void PostDialogue()
    {
        // Unparented first so the effect stays active after DelayedDisable deactivates this
        // object.
        deathVfx.transform.SetParent(null);
        deathVfx.SetActive(true);
        StartCoroutine(DelayedDisable());
        
        // Activate special reward.
        SigrunSequence sigrunSequence = (SigrunSequence) bossSequence;
        // The cast requires bossSequence to be a SigrunSequence.
        sigrunSequence.FinalRoutine();
    }
    
    public void Descend()
    {
        stateTimer = null;
        
        if (patrol != null)
        {
            patrol.enabled = false;
        }
        
        spineAnim.state.SetAnimation(0, idleAnim, true);
        
        // Fall glide (animation should be in idle except wings).
        Vector3 newPos = transform.position;
        // Only y changes, so the boss drops straight down to its starting height.
        newPos.y = startingPos.y;
        
        transform.DOMove(newPos, descendDuration).SetEase(Ease.Linear).OnComplete(delegate
        {
            // Land.
            spineAnim.state.Complete += Prone;
            spineAnim.state.SetAnimation(0, landAnim, false);
        });
    }
    
    // Enter ground mode.
    public void Prone(Spine.TrackEntry entry)
    {
        spineAnim.state.Complete -= Prone;
        spineAnim.state.SetAnimation(0, proneAnim, false);
        // Restoring the collider and turning off touch damage leaves the landed boss open to hits,
        // and it no longer hurts on contact.
        boxCollider2D.size = colliderSize;
        damageOnTouch.gameObject.SetActive(false);
        lightRays.SetActive(false);
        feather.SetActive(false);
        lastHit = true;
    }
    
    public virtual void OnMMEvent(MMDamageTakenEvent damageEvent)
    {
        if (damageEvent.AffectedCharacter == boss.Monster.CharacterRef)
        {
            // Update UI.
            healthBar.UpdateHealthBar();
            
            // Boss death; the rest of the handler is skipped.
            if (MathUtil.LessThanOrEqualTo(damageEvent.CurrentHealth, 0))
            {
                // Death sfx.
                RemoveAnimSfx();
                
                // The death sound plays from a new object at the boss's position, which is
                // destroyed after the clip's length, so the sound is not tied to the boss object.
                GameObject obj = new GameObject();
                obj.transform.position = transform.position;
                SoundManager.Instance.PlaySound(boss.deathSfx, obj.transform, false, 1.0F, true);
                GameObject.Destroy(obj, boss.deathSfx.length);
                
                // Force stop lay egg.
                if (currentState == BossState.ATTACK)
                {
                    // Egg laying is cut short so no egg appears after death, and the idle
                    // animation replaces the laying one.
                    layEgg.Interrupt();
                    spineAnim.state.SetAnimation(0, idleAnim, true);
                }
                
                DeathSequence();
                return;
            }
            
            // For 400 of 1000 health the fraction is 0.4, which at the default cutoff of 0.5 moves
            // the boss to phase 1.
            float hpPercent = (float) bossHealth.CurrentHealth / bossHealth.MaximumHealth;
            
            if (phase < 1 && MathUtil.LessThanOrEqualTo(hpPercent, phase2HpCutoff))
            {
                phase++;
            }
            
            // Descend once all enemies are cleared, regardless of phase.
            if (!lastHit && currentState != BossState.ATTACK && monsterRemainingCount == 0 && layEgg.trackedObjects.Count == 0)
            {
                // Requires that the boss has not landed yet, is not laying, has nothing left to
                // spawn and has no egg or monster still tracked.
                Descend();
            }
        }
    }
    
    protected virtual void OnEnable()
    {
        this.MMEventStartListening<MMDamageTakenEvent>();
        ActivateRoutine();
    }
    
    protected virtual void OnDisable()
    {
        this.MMEventStopListening<MMDamageTakenEvent>();
        // Disabling puts position, health and animation back to their starting values so the fight
        // begins again when the boss is enabled.
        Reset();
    }
}
