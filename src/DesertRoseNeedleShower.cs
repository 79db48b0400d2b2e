/*
 * Plays the attack2 animation; when it completes, every active flora fires one pooled homing spike
 * at the player with the boss's attack as damage, and postAttackRoutine runs.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class DesertRoseNeedleShower : MonoBehaviour
{
	public EvoObjectPooler spikePooler = null;
	public VoidDelegate postAttackRoutine = null;

	public string animName = "attack2";

	protected SkeletonAnimation spineAnim = null;
	protected Boss boss = null;
	protected DesertRoseBehavior bossBehavior = null;
	protected Player player = null;

	protected void Start()
	{
		boss = GetComponent<Boss>();
		bossBehavior = GetComponent<DesertRoseBehavior>();
		spineAnim = boss.Monster.torso.spineAnim;
		player = CGSingleton<EvoManager>.Instance.player;
	}

	public void Attack()
	{
		// Play Spit SFX
		bossBehavior.PlaySpitSfx();

		// A method group for TrackEntryDelegate binds to the Attack(TrackEntry) overload, not this
		// one.
		spineAnim.state.Complete += new Spine.AnimationState.TrackEntryDelegate(Attack);
		spineAnim.state.SetAnimation(0, animName, false);
	}

	public void Attack(TrackEntry trackEntry)
	{
		spineAnim.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(Attack);

		foreach (GameObject flora in bossBehavior.floras)
		{
			if (flora.activeSelf)
			{
				Shoot(flora);
			}
		}

		EndAttack();
	}

	public void Shoot(GameObject flora)
	{
		// Skipping a flora still lets EndAttack run afterward.
		if (!player.gameObject.activeSelf)
		{
			return;
		}

		GameObject spike = spikePooler.GetPooledGameObject();
		spike.transform.position = flora.transform.position;
		HomingProjectile spikeProjectile = spike.GetComponent<HomingProjectile>();
		spikeProjectile.Shoot(boss.Monster.attack, player.transform);
		spike.SetActive(true);
	}

	public void EndAttack()
	{
		if (postAttackRoutine != null)
		{
			postAttackRoutine();
		}
	}

	public void Interrupt()
	{
		spineAnim.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(Attack);
		postAttackRoutine = null;
		// postAttackRoutine was just cleared, so this runs nothing.
		EndAttack();
	}
}
