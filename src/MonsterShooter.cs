/*
 * Launches the player out of a plant. Activation needs at least one equipped part whose code is in
 * requiredParts. It then freezes the player, disables input, plays the Spine animation and sound,
 * and hides the player after hideDelay. After timeDelay it brings them back with a jump while a
 * physics volume is switched on for shootDuration. With the defaults the player vanishes at 0.2 s,
 * reappears at 1.5 s and the volume turns off at 2.5 s.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
using Spine.Unity;

public class MonsterShooter : EvoButtonActivated
{
	public Transform targetTransform;
	public SkeletonAnimation spineAnim;

	public string animName;
    public List<string> requiredParts;

    public string shooterId = "Shooter";
	public CorgiControllerPhysicsVolume2D shooter;
    protected TimedFunction shootTimedFunction;
    protected TimedFunction hideTimedFunction;

    public float hideDelay = 0.2f;
    public float timeDelay = 1.5f;
    public float shootDuration = 1.0f;

	public AudioClip shootSfx;

    protected Player targetPlayer;

	protected virtual void Start()
	{
		base.Initialization();
	}

	public override void TriggerButtonAction()
	{
        if (!CheckNumberOfUses()) return;

        // check if player has required parts
        if (!HasRequiredParts())
        {
            var notifStr = PersistentSingleton<StringsFactory>.Instance.GetString("NOTIF_PLANT_REQ");
            ((EvoUIManager)GUIManager.Instance).ShowNotif(notifStr);
            return;
        }

		// remove previous timed functions
		if (shootTimedFunction != null)
			CGSingleton<TimedFunctionManager>.Instance.RemoveFunction(shootTimedFunction);
		
		// cache player reference
		targetPlayer = player;
		// The delayed callbacks use targetPlayer rather than player, so they act on the player
		// captured here whatever player holds when they run.
		targetPlayer.Monster.StopMovement();

		// disable player controls
		InputManager.Instance.InputDetectionActive = false;
		
		// play shoot animation
		spineAnim.state.SetAnimation(0, animName, false);

		// start shoot SFX
		PersistentSingleton<SoundManager>.Instance.PlaySound(shootSfx, transform);

        // shoot player after a while
        shootTimedFunction = new TimedFunction(delegate
        {
            ShootPlayer();
        }, timeDelay);

        // hide player after a while
        hideTimedFunction = new TimedFunction(delegate
        {
            targetPlayer.gameObject.SetActive(false);
        }, hideDelay);
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(shootTimedFunction);
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(hideTimedFunction);

        ZoneActivated();
	}

    protected void ShootPlayer()
    {
        if (targetPlayer == null)
            return;

        // re-activate player
        targetPlayer.gameObject.SetActive(true);
        targetPlayer.Monster.PauseRef.UnPauseCharacter();

        // set animation trigger
        targetPlayer.Monster.PlayAnimation("jump");

        // enable player control
        InputManager.Instance.InputDetectionActive = true;

        // enable shooter
        shooter.gameObject.SetActive(true);

        // disable after a while
        var shootTime = 0f;
        // The tween only animates a local float from 0 to shootDuration over shootDuration
        // seconds. It serves as a timer whose completion turns the volume off.
        DOTween.To(
            ()=>shootTime, 
            t=>shootTime=t, 
            shootDuration, 
            shootDuration
        ).OnComplete(delegate { shooter.gameObject.SetActive(false); });
    }
     
    protected bool HasRequiredParts()
    {
        // Returns true on the first part whose itemCode is listed, so one match is enough; an
        // empty requiredParts list or a player with no parts always fails.
        foreach (KeyValuePair<BodyPartSlot, BodyPart> entry in player.Monster.parts)
        {
            if (requiredParts.Contains(entry.Value.itemCode))
                return true;
        }

        return false;   // player does not have at least one of the required parts
    }

}
