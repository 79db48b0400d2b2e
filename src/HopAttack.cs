using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

// a hopping behavior for the hop boss
public class HopAttack : AttackRoutine {
    // define how to move here.
	public float attackDelay = 0.25f;
	public float horizDistance = 3f;
    public float horizForce = 20f;
    public float vertForce = 20f;

    protected MMStateMachine<CharacterStates.MovementStates> movement;
    protected CharacterHop hop;
    protected bool hopDone;


    protected virtual void Start() {
        var ch = GetComponent<Character>();
        this.movement = ch.MovementState;
        // The hop component is added at runtime so its settings come from this routine's fields.
        hop = gameObject.AddComponent(typeof(CharacterHop)) as CharacterHop;
        hop.attackDelay = this.attackDelay;
        hop.DashDistance = horizDistance;
        hop.DashForce = horizForce;
        hop.VertForce = vertForce;
    }

    // start the hop, then end once the dash is over
    public override void PerformRoutine() {
		if (!this.hopDone){
			// The first call starts the hop; later calls only wait for the Dashing state to leave.
			this.hopDone = true;
            hop.StartDash();
		} else {
			// This relies on StartDash putting the character into Dashing before the next call, or
			// the routine ends at once.
			if (movement.CurrentState != CharacterStates.MovementStates.Dashing){
				this.End();
			}
		}

        
    }

    public override void End() {
        // reset what must be reset here.
		this.hopDone = false;
		this.OnEnd.Invoke();
    }

	// reset the conditions of this routine
	public override void Reset(){
		this.hopDone = false;
		base.Reset();
	}
}
