/*
 * Lays one egg per Setup call: it plays the laying animation, spawns a pooled egg at the boss
 * after layEggDelay, and tracks that egg until it hatches. The hatchling then takes the egg's
 * place in trackedObjects. Each hatchling's kill removes it and queues its maximum health as
 * damage, which Update applies to the boss. EndAttack hands control back through postAttackRoutine
 * as soon as the egg appears, and Interrupt cancels a pending lay and deactivates everything
 * tracked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SigrunLayEgg : MonoBehaviour
{
    public EvoObjectPooler eggPooler;
    public List<EvoObjectPooler> monsterPoolers;

    public VoidDelegate postAttackRoutine;
    public float bossMonsterFlickerDuration = 1F;
    public string layAnimName = "lay_egg";
    public float layEggDelay = 1.8F;

    /// <summary>
    /// Eggs and hatched monsters still alive; SigrunBehavior reads its count to decide waves and
    /// when to descend.
    /// </summary>
    public List<GameObject> trackedObjects;
    
    protected Spine.Unity.SkeletonAnimation spineAnim;
    protected Boss boss;
    protected SigrunBehavior behavior;
    
    protected int attack;
    protected int health;
    /// <summary>
    /// Sum of kill damage gathered since the last frame.
    /// </summary>
    protected int pendingBossDamage;
    protected TimedFunction layEggFunction;
    
    protected void Start()
    {
        boss = GetComponent<Boss>();
        behavior = GetComponent<SigrunBehavior>();
        
        spineAnim = boss.Monster.torso.spineAnim;
    }
    
    protected void Update()
    {
        if (pendingBossDamage > 0)
        {
            // Damage from kills is summed in onKill and applied here in a single Damage call per
            // frame, with no invincibility, so that every kill counts.
            boss.Monster.healthRef.Damage(pendingBossDamage, gameObject, bossMonsterFlickerDuration, 0);
            pendingBossDamage = 0;
        }
    }
    
    public void Setup(int attack, int health)
    {
        this.attack = attack;
        this.health = health;

        // Queue laying animation.
        spineAnim.state.SetAnimation(0, layAnimName, false);

        layEggFunction = new TimedFunction(delegate 
        {
            // The track entry argument goes unused, so the timer passes null.
            LayEgg(null);
        }, 
        layEggDelay);
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(layEggFunction);
    }
    
    protected void LayEgg(Spine.TrackEntry trackEntry)
    {
        behavior.PlayLayClipSfx();
        
        // Spawn egg.
        GameObject eggObj = eggPooler.GetPooledGameObject();
        eggObj.transform.position = transform.position;
        
        // Colored egg for different eggs.
        int poolerIndex = Random.Range(0, monsterPoolers.Count);

        // Setup egg attributes.
        SigrunEgg egg = eggObj.GetComponent<SigrunEgg>();
        egg.monsterPooler = monsterPoolers[poolerIndex];
        egg.health = health;
        egg.attack = attack;
        
        egg.postHatchRoutine = delegate 
        {
            // On hatch the egg's entry is swapped for the monster, keeping the tracked count the
            // same.
            trackedObjects.Remove(eggObj);
            trackedObjects.Add(egg.Monster.gameObject);
            SetMonsterDeathEvent(egg.Monster);
        };
        
        // Track current egg during the boss fight to react to enemies cleared.
        trackedObjects.Add(eggObj);
        
        eggObj.SetActive(true);

        // The attack ends as soon as the egg is released, without waiting for it to land or hatch.
        EndAttack();
    }
    
    public void SetMonsterDeathEvent(Monster monster)
    {
        // Remove from tracked objects and register damage to boss.
        EvoHealth monsterHealth = (EvoHealth) monster.healthRef;
        // Assigned, not added, so a pooled monster keeps only the handler from its latest hatch.
        monsterHealth.onKill = delegate
        {
            trackedObjects.Remove(monster.gameObject);
            // Each kill adds the monster's maximum health: two kills of 166 in one frame give a
            // single Damage call of 332.
            pendingBossDamage += monsterHealth.MaximumHealth;
        };
    }
    
    public void EndAttack()
    {
        // Remove safeguard.
        spineAnim.state.Complete -= LayEgg;
        
        if (postAttackRoutine != null)
        {
            postAttackRoutine.Invoke();
        }
    }
    
    public void Interrupt()
    {
        // Removing the pending lay means no egg appears after an interrupt.
        CGSingleton<TimedFunctionManager>.Instance.RemoveFunction(layEggFunction);
        
        foreach (GameObject tracked in trackedObjects)
        {
            // Null entries are skipped; in Unity, destroyed objects compare equal to null.
            if (tracked == null) continue;
            
            tracked.SetActive(false);
        }
        
        trackedObjects.Clear();
        
        // Cleared before EndAttack so the interrupt does not start the boss's next state.
        postAttackRoutine = null;
        
        EndAttack();
    }
}
