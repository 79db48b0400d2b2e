/*
 * Performs a melee tongue attack. Setup turns the boss toward its target, plays the lash animation
 * once and hooks the animation's completion to EndAttack, while Lash switches the damage collider
 * on and off with two timed functions. EndAttack unhooks itself, gives control back to the Corgi
 * controller and calls postAttackRoutine; Interrupt cancels pending damage and ends the attack
 * early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;

public class SahaginTongueLash : MonoBehaviour
{
    public MonsterDamageOnTouch damageOnTouch;
    public string animName = "attack_tongue";
    public VoidDelegate postAttackRoutine;
    public float damageEnableDelay = 0.5F;
    public float damageDisableDelay = 0.83F;

    protected Spine.Unity.SkeletonAnimation spineAnim;
    protected Boss boss;
    protected SahaginBehavior behavior;
    protected Character bossCharacter;
    protected Player targetPlayer;
    /// <summary>
    /// Kept so Interrupt can cancel the enable if it has not fired yet.
    /// </summary>
    protected TimedFunction enableDamageFunction;
    
    protected void Start()
    {
        boss = GetComponent<Boss>();
        behavior = GetComponent<SahaginBehavior>();
        
        bossCharacter = boss.Monster.CharacterRef;
        spineAnim = boss.Monster.torso.spineAnim;
    }
    
    public void Setup()
    {
        // Disable corgi controller.
        boss.Monster.DisableCorgi(GetInstanceID());
        
        targetPlayer = boss.targetPlayer;
        // Needs targetPlayer set on the line above, since FacePlayer reads its position.
        FacePlayer();
        
        // Queue lashing animation.
        spineAnim.state.SetAnimation(0, animName, false);
        // Complete fires when the non-looping lash animation ends, which ends the attack;
        // EndAttack removes the handler so a later animation does not end another attack.
        spineAnim.state.Complete += EndAttack;
        
        Lash();
    }
    
    public void Lash()
    {
       // Play sfx.
       behavior.PlayLashSfx();
        
        // Start damaging player.
        damageOnTouch.DamageCaused = boss.Monster.attack;

        // Face player.
        FacePlayer();
        
        // Enable damage collider.
        enableDamageFunction = new TimedFunction(delegate 
        {
            // The collider is live from damageEnableDelay to damageDisableDelay after the lash
            // starts: with 0.5 and 0.83 that is about a third of a second.
            damageOnTouch.gameObject.SetActive(true);
        }, 
        damageEnableDelay);
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(enableDamageFunction);
        
        // Disable damage collider.
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(delegate 
        {
            damageOnTouch.gameObject.SetActive(false);
        }, 
        damageDisableDelay));
    }
    
    public void FacePlayer()
    {
        // Flips only when the player is on the side the boss faces away from; a player at exactly
        // the same x causes no flip.
        if (bossCharacter.IsFacingRight && 
            transform.position.x > targetPlayer.transform.position.x || 
            !bossCharacter.IsFacingRight && transform.position.x < targetPlayer.transform.position.x)
        {
            bossCharacter.Flip();
            return;
        }
    }
    
    public void EndAttack(Spine.TrackEntry trackEntry)
    {
        // Unsubscribed first, and this also runs when Interrupt calls it with a null entry.
        spineAnim.state.Complete -= EndAttack;
        
        // Enable corgi controller.
        boss.Monster.EnableCorgi(GetInstanceID());
    
        if (postAttackRoutine != null)
        {
            postAttackRoutine.Invoke();
        }
    }

    public void Interrupt()
    {
        // Dropping postAttackRoutine ends the lash without starting the next attack. The damage
        // collider is turned off and its pending enable cancelled, so the lash hurts no more.
        postAttackRoutine = null;
        CGSingleton<TimedFunctionManager>.Instance.RemoveFunction(enableDamageFunction);
        damageOnTouch.gameObject.SetActive(false);
        EndAttack(null);
    }
}
