using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Torso tilt script.
/// </summary>
public class TorsoTilt : MonoBehaviour {
	public GameObject goLeg;
	public GameObject goArm; //arm used for ground (default brachio right arm)
	public GameObject goArm2; //first arm / default arm replacement candidate
	public GameObject goTorso;

	private float fTilt;
	private float discrepancy;
	private float OffOffset;
	private VoidDelegate postRoutine;
	
	private bool isBusy;
	private bool replaceArm;
	
	private void Start() {
		Application.SetStackTraceLogType(LogType.Warning, StackTraceLogType.ScriptOnly);
	}
	
	private void Update() {
		if (isBusy) {
			return;
		}

		if (Input.GetKeyDown(KeyCode.T)) {
			InvokeTilt();
	    }
	}
	
	/// <summary>
	/// Invokes the tilt.
	/// </summary>
	public void InvokeTilt(VoidDelegate postRoutine = null) {
		this.postRoutine = postRoutine;
		StartCoroutine(CalculateTilt());
	}
	
	private IEnumerator CalculateTilt() {
		replaceArm = false;
		MarkAsBusy();
		SkeletonAnimation ArmSpine = goArm.GetComponent<SkeletonAnimation>(); //default arm brachio
		SkeletonAnimation ArmSpine2 = goArm2.GetComponent<SkeletonAnimation>(); //replacement arm
		Vector3 BaseY = goLeg.transform.position;
		
		//GROUND TOUCH TEST
		Bone GroundTouch = ArmSpine.Skeleton.FindBone("GroundTouch");
		
		//reset tilt first
		fTilt = 0;
		// Arm and ground heights within 0.015 units count as touching.
		discrepancy = 0.015f;
		ApplyTilt();
		ArmSpine.state.SetAnimation(0, "idle", false);
		ArmSpine2.state.SetAnimation(0, "idle", false);
		// Short wait so the reset tilt and idle pose show up in bone positions before measuring.
		yield return new WaitForSeconds(0.02f);
		
		
		Debug.LogWarning("Commencing GroundTouch test.");
		
		if (GroundTouch == null) {
			Debug.LogWarning("GroundTouch not found! Proceeding to TorsoTouch.");
		}
		else {
			GroundTouch.UpdateWorldTransform();
			Vector3 ArmGroundTouchY = GroundTouch.GetWorldPosition(ArmSpine.transform);
			
			//DEBUG
			Debug.Log("Arm Height: " + ArmGroundTouchY.y);
			Debug.Log("Ground Height: " + BaseY.y);
			
			//if within the zone of 0.015 height, auto press
			if (Mathf.Abs(ArmGroundTouchY.y - (BaseY.y)) <= discrepancy) {
				Debug.LogWarning("Leg & Arm already grounded. TorsoTilt not needed!");
				UnmarkAsBusy();
				yield break;
			}
			
			//if the arm is higher than its base, increment tilt by degrees (gradual)
			if (ArmGroundTouchY.y > BaseY.y) {
				fTilt = 0;
				// Steps are capped so fTilt ends between -61 and 61; the loop exits one degree
				// past the ±60 range.
				while (ArmGroundTouchY.y > BaseY.y && (fTilt >= -60 && fTilt <= 60)) { //can be modified as maximum torso rotation angle in all directions
					fTilt++;
					ApplyTilt();
					yield return new WaitForSeconds(0.001f);
					// The bone's world transform is not refreshed here, so the position read
					// relies on the animation updating it during the wait.
					ArmGroundTouchY = GroundTouch.GetWorldPosition(ArmSpine.transform);
				}
				Debug.Log("Final Arm Height: " + ArmGroundTouchY.y);
				//if arm reaches the ground, is within the 0.015 height, auto press
				if (Mathf.Abs(ArmGroundTouchY.y - (BaseY.y)) <= discrepancy) {
					Debug.LogWarning("TorsoTilt Down Success!");
					UnmarkAsBusy();
					yield break;
				}
			}
			//else if the arm is lower than its base, decrement tilt by degrees (gradual)
			else if (ArmGroundTouchY.y < BaseY.y) {
				fTilt = 0;
				while (ArmGroundTouchY.y < BaseY.y && (fTilt >= -60 && fTilt <= 60)) { //can be modified as maximum torso rotation angle in all directions
					fTilt--;
					ApplyTilt();
					yield return new WaitForSeconds(0.001f);
					ArmGroundTouchY = GroundTouch.GetWorldPosition(ArmSpine.transform);
				}
				Debug.Log("Final Arm Height: " + ArmGroundTouchY.y);
				//if arm reaches the ground, is within the 0.015 height, auto press
				if (Mathf.Abs(ArmGroundTouchY.y - (BaseY.y)) <= discrepancy) {
					Debug.LogWarning("TorsoTilt Up Success!");
					UnmarkAsBusy();
					yield break;
				}
			}
			
			
			Debug.LogWarning("GroundTouch failed. Turn off Arms and proceed to TorsoTouch");
			ArmSpine.state.SetAnimation(0, "off", false);
			ArmSpine2.state.SetAnimation(0, "off", false);
			fTilt = 0;
			ApplyTilt();
			yield return new WaitForSeconds(0.2f);
		}

		
		//TORSO TOUCH TEST
		Debug.LogWarning("Commencing TorsoTouch test.");
		
		if (GroundTouch != null) {
			// TorsoTouch is measured with an offset that depends on whether the arm was switched
			// to "off": 0.3 after a failed GroundTouch, 0.15 otherwise.
			OffOffset = 0.3f; //passed groundtouch, but not torsotouch
		}
		else {
			OffOffset = 0.15f; //failed groundtouch, proceeded to torsotouch with "idle" animation for initial arm
		}
		
		Bone TorsoTouch = ArmSpine.Skeleton.FindBone("TorsoTouch");
		if (TorsoTouch == null) {
			Debug.LogWarning("TorsoTouch not found!");
		}
		else {
			Vector3 ArmTorsoTouchY = TorsoTouch.GetWorldPosition(ArmSpine.transform);
			
			//DEBUG
			Debug.Log("Arm Height: " + ArmTorsoTouchY.y);
			Debug.Log("Ground Height: " + BaseY.y);
			
			//if torso touch is above its base, return and span appendages
			if (ArmTorsoTouchY.y - (OffOffset) > BaseY.y) {
				Debug.LogWarning("Arm already higher than ground.");
				UnmarkAsBusy();
				yield break;
			}//else if the arm is lower than its base, decrement tilt by degrees (gradual)
			else if (ArmTorsoTouchY.y - (OffOffset) < BaseY.y) {
				fTilt = 0;
				while ((ArmTorsoTouchY.y - (OffOffset) < BaseY.y) && (fTilt >= -60 && fTilt <= 60)) {
					fTilt--;
					ApplyTilt(); //apply tilt
					yield return new WaitForSeconds(0.001f);
					ArmTorsoTouchY = TorsoTouch.GetWorldPosition(ArmSpine.transform);
				}
				Debug.Log("Final Arm Height: " + ArmTorsoTouchY.y);
				//if within the 0.015 height, already grounded
				if (Mathf.Abs(ArmTorsoTouchY.y - (OffOffset) - (BaseY.y)) <= discrepancy) {
					Debug.LogWarning("TorsoTilt Up Success!");
					UnmarkAsBusy();
					yield break;
				}
			}
	
		}
		
		
		//IMPORTANT! replace arm if groundTouch and/or torsoTouch not null
		if (GroundTouch != null || TorsoTouch != null) {
			Debug.LogWarning("Arm is incompatible with leg. Replace!");
			replaceArm = true;

			//set default tilt for the torso
			fTilt = 0;
			ApplyTilt();
			UnmarkAsBusy();
			yield break;
		}
		
		
		Debug.LogWarning("No GroundTouch or TorsoTouch detected. Applying default Tilt.");
		//applyTilt
		fTilt = 0;
		ApplyTilt();
		UnmarkAsBusy();
	}

	
	private void ApplyTilt() {
		goTorso.transform.localEulerAngles = new Vector3(0, 0, fTilt);
	}

	#region getters and setters
	public void MarkAsBusy() {
		isBusy = true;
	}

	/// <summary>
	/// The post routine runs before isBusy is cleared, so it still sees the tilt as busy.
	/// </summary>
	public void UnmarkAsBusy() {
		if (postRoutine != null) {
			postRoutine();
		}

		isBusy = false;
	}

	public bool IsBusy { get { return isBusy; } }
	public bool ReplaceArm { get { return replaceArm; } }
	#endregion
}
