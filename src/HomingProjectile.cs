using UnityEngine;
using DG.Tweening;

public class HomingProjectile : MonoBehaviour {
	
	[Header("Shoot Parameters")]
	public float jumpDuration = 1.5f;
	public Ease rotateEase = Ease.Linear;
	public Ease jumpEase = Ease.Linear;
	public MonsterDamageOnTouch damageCollider;
	
	public float jumpPower;
	public float lifeSpan = 5f;

	public float terminalFallSpeed = 10f;
	public float terminalMoveSpeed = 10f;
	
	protected string tweenId;
	
	protected float terminalSpeed;
	protected TimedFunction forceKill;
	protected bool tweenEnd;

	protected void Start(){
		// Appending GetInstanceID makes the tween id unique to each projectile, so the Kill calls
		// stop only this object's rotate and jump tweens.
		tweenId = "HomingProjectile" + GetInstanceID();
		EvoManager.Instance.AddTween(tweenId);
	}

	public void Shoot(int damage, Transform targetTransform, float startingAngle, float endingAngle){
		
		damageCollider.DamageCaused = damage;
		
		transform.localEulerAngles = new Vector3(0, 0, startingAngle);
		transform.DORotate(new Vector3(0, 0, endingAngle), jumpDuration).SetId(tweenId).SetEase(rotateEase);
		
		var endPos = targetTransform.position;		
		// The landing point is the target's position when Shoot is called, so a moving target is
		// not followed; once the jump ends, Update keeps it moving along its facing at
		// terminalFallSpeed.
		transform.DOJump(endPos, jumpPower, 1, jumpDuration).SetId(tweenId).SetEase(jumpEase).OnComplete(delegate{
			terminalSpeed = terminalFallSpeed;
			tweenEnd = true;
		});
		
		SetLifeSpan();
		
	}

	public void Shoot(int damage, Transform targetTransform){
		damageCollider.DamageCaused = damage;
		
		var degs = MathUtil.GetRotateAngle(transform, targetTransform); // degs
		
		transform.localEulerAngles = new Vector3(0,0, degs);
		
		terminalSpeed = terminalMoveSpeed;
		// With no tweens, Update starts moving it straight along its aimed facing at
		// terminalMoveSpeed on the next frame.
		tweenEnd = true;
		SetLifeSpan();
		
	}

	protected void SetLifeSpan(){
		forceKill = new TimedFunction(delegate{
			if (gameObject.activeSelf){
				this.terminalSpeed = 0;
				DOTween.Kill(tweenId, false);
				gameObject.SetActive(false);
			}
		}, lifeSpan);
		TimedFunctionManager.Instance.AddFunction(forceKill);
	}

	protected void Update(){
		if (tweenEnd){
			// With terminalSpeed 10 and deltaTime 0.02, it moves 0.2 units per frame.
			transform.position += transform.right * Time.deltaTime * terminalSpeed;
		}
		
	}

	protected void OnDisable(){
		// This cancels the pending timeout and tweens and halts Update's motion, so the object
		// stays still until Shoot runs again.
		TimedFunctionManager.Instance.RemoveFunction(forceKill);
		DOTween.Kill(tweenId, false);
		tweenEnd = false;
	}
}
