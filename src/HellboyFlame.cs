/*
 * Drives one flame jet of the flamethrower attack. Init caches the emission module and registers
 * the particle system and a tween id with EvoManager. Blaze restarts the particles and grows the
 * damage collider.
 */
using UnityEngine;
using DG.Tweening;
using MoreMountains.CorgiEngine;

public class HellboyFlame : MonoBehaviour {

	public ParticleSystem flameParticle;
	public MonsterDamageOnTouch damageOnTouch;
	public float colliderScaleDuration;
	public float colliderScaleDelay;
	public Ease colliderScaleEase;

	protected string tweenId;
	protected ParticleSystem.EmissionModule em;

	public void Init()
	{
		em = flameParticle.emission;
		CGSingleton<EvoManager>.Instance.AddParticle(flameParticle);
		tweenId = "HellboyFlame" + GetInstanceID ().ToString();
		CGSingleton<EvoManager>.Instance.AddTween (tweenId);
	}

	public void Blaze(int damage)
	{
		flameParticle.Pause ();
		// Rewinding to time 0 makes each Blaze start the effect from its beginning.
		flameParticle.time = 0;
		em.enabled = true;
		flameParticle.Play ();
		damageOnTouch.DamageCaused = damage;

		// The collider widens to full x scale after colliderScaleDelay, and the flamethrower's
		// Extinguish collapses it again.
		damageOnTouch.transform.DOScaleX(1f,colliderScaleDuration).SetEase(colliderScaleEase).SetId(tweenId).SetDelay(colliderScaleDelay);
	}

	public ParticleSystem.EmissionModule Emission {
		get {
			return em;
		}
	}
}
