/*
 * Gives the monster's torso two jobs: it restricts the slot sizes of other parts, and it tilts
 * itself so the front arm meets the ground or rests on the torso. ApplyRestrictions checks each
 * stored restriction against the part already equipped and swaps in a matching part from the DNA
 * list. Tilting is a timed chain. Tilt zeroes the rotation and plays idle. After 0.1s
 * SetMonsterIdlePause freezes the pose, and after another 0.1s CalculateRotation measures Spine
 * bone positions. It sets the rotation itself or hands off to CalculateRotationBaseArm. The busy
 * flag is raised by Tilt, and postTiltRoutine runs when a branch completes.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

public class Torso : PartTemplate {
	/// <summary>
	/// These three lists are parallel: entry i of each one describes a single restriction, and
	/// AddRestriction keeps them the same length.
	/// </summary>
	public List<BodyPartType> typeRestrictions;
	public List<int> slotSizeRestrictions;
	public List<CompareType> compareRestrictions;
	public VoidDelegate postTiltRoutine;
	/// <summary>
	/// Called with no null check when the front arm has no TorsoTouch bone or its angle cannot be
	/// solved, so it must be assigned before a tilt that can reach those cases.
	/// </summary>
	public VoidDelegate replaceArmRoutine;

	protected bool busy;

	//Rotate due to harness pedaling
	protected const float DEFAULT_ROTATE_Z = 0f;
	//Rotate due to touching ground
	protected const float MIN_TORSO_TOUCH_ROTATE = -60f;
	/// <summary>
	/// Range used to clamp the tilt computed from a TorsoTouch bone; only CalculateRotationBaseArm
	/// applies it.
	/// </summary>
	protected const float MAX_TORSO_TOUCH_ROTATE = 0f;
	//Rotate due to biped harness pedal
	protected const float BIPED_TORSO_ROTATE = -60f;

	public override void Awake() {
		base.Awake();
		busy = false;
	}

	public void AddRestriction(BodyPartType partType, int slotSize, CompareType compareType) {
		typeRestrictions.Add(partType);
		slotSizeRestrictions.Add(slotSize);
		compareRestrictions.Add(compareType);
	}

	/// <summary>
	/// For each restriction this reads the equipped part of that type, using the front slot for
	/// paired types. If that part's slot size passes the stored comparison, it asks BodyPartFactory
	/// for a part from dnaList that meets the same rule.
	/// </summary>
	public void ApplyRestrictions(List<string> dnaList) {
		List<Hashtable> availableBodyParts = new List<Hashtable>();

		for (int i = 0; i < typeRestrictions.Count; i++) {
			BodyPart tmpBodyPart = null;

			switch (typeRestrictions[i]) {
				case BodyPartType.ARM:
					tmpBodyPart = monster.parts[BodyPartSlot.FRONT_ARM];
					break;
				case BodyPartType.EARS:
					tmpBodyPart = monster.parts[BodyPartSlot.FRONT_EAR];
					break;
				case BodyPartType.HEAD:
					tmpBodyPart = monster.parts[BodyPartSlot.HEAD];
					break;
				case BodyPartType.HORNS:
					tmpBodyPart = monster.parts[BodyPartSlot.HORNS];
					break;
				case BodyPartType.LEG:
					tmpBodyPart = monster.parts[BodyPartSlot.FRONT_LEG];
					break;
				case BodyPartType.MOUTH:
					tmpBodyPart = monster.parts[BodyPartSlot.MOUTH];
					break;
				case BodyPartType.TAIL:
					tmpBodyPart = monster.parts[BodyPartSlot.TAIL];
					break;
				case BodyPartType.WING:
					tmpBodyPart = monster.parts[BodyPartSlot.FRONT_WING];
					break;
			}

			if (MathUtil.Compare(tmpBodyPart.slotSize, slotSizeRestrictions[i], compareRestrictions[i])) {
				Hashtable bodyPart = BodyPartFactory.Instance.GetBodyPartBySlotSize(dnaList, typeRestrictions[i], slotSizeRestrictions[i], compareRestrictions[i]);
				availableBodyParts.Add(bodyPart);
			}
		}

		// The collected parts are equipped in one call after all restrictions are checked, so an
		// empty list is passed on when none apply.
		monster.EquipParts(availableBodyParts, false, false);
	}

	public void BipedRotate() {
		// A biped always gets the fixed -60 degree pose, whatever the measured lengths are.
		TransformRef.localEulerAngles = new Vector3(0, 0, BIPED_TORSO_ROTATE);
		UpdateBoneFollowers(BIPED_TORSO_ROTATE);
		monster.PlayAnimation("idle", true, 1f);
	}
	
	public void Tilt() {
		busy = true;
		// Zeroing the rotation first means the later bone measurements start from an untilted
		// torso.
		TransformRef.localEulerAngles = Vector3.zero; //forward for touch detection
		monster.PlayAnimation("idle", true, 1f);
		float delay = 0.1f;

		// The next step runs through TimedFunctionManager after 0.1s, giving the animation time to
		// apply before the pose is frozen.
		TimedFunctionManager.Instance.AddFunction(new TimedFunction(SetMonsterIdlePause, delay));
	}
	
	public void SetMonsterIdlePause() {
		monster.PauseAnim();
		// Freezing the animation at a fixed time in idle keeps the bone positions read by
		// CalculateRotation stable.
		monster.SkipToTime(2);
		float delay = 0.1f;

		TimedFunctionManager.Instance.AddFunction(new TimedFunction(CalculateRotation, delay));
	}

	public void CalculateRotation() {
		Bone MonsterBase = spineAnim.Skeleton.FindBone("torso");
		MonsterBase.UpdateWorldTransform();
		// Bone world positions are taken relative to the torso transform. The "torso" and
		// "FrontLimbs" bones give the two points used for legLength.
		Vector2 legPosition = MonsterBase.GetWorldPosition(TransformRef);

		Bone armHinge = spineAnim.Skeleton.FindBone("FrontLimbs");
		armHinge.UpdateWorldTransform();
		Vector2 armPosition = armHinge.GetWorldPosition(TransformRef);
		
		Dictionary<BodyPartSlot, BodyPart> parts = monster.parts;
		Transform legTransform = parts[BodyPartSlot.FRONT_LEG].TransformRef;
		Spine.Unity.SkeletonAnimation armSpine = parts[BodyPartSlot.FRONT_ARM].spineAnim;
		Bone GroundTouch = armSpine.Skeleton.FindBone("GroundTouch");
		Bone TorsoTouch = armSpine.Skeleton.FindBone("TorsoTouch");

		//Arm with no pedal attack
		if (GroundTouch == null && TorsoTouch == null) {
			// An arm with neither touch bone is never tilted. Only the followers are reset, apart
			// from the fixed biped pose.
			UpdateBoneFollowers(0);
			monster.ResumeAnim();
			if (monster.parts[BodyPartSlot.FRONT_ARM].pedalType == BodyPartPedalType.BIPED) {
				BipedRotate();
			}
			if (postTiltRoutine != null) {
				postTiltRoutine();
			}

			busy = false;
			return;
		}

		// Pairs the torso bone's x with the front leg transform's y, so armHeight is the vertical
		// drop from the torso bone down to the leg.
		Vector2 rootLegPosition = new Vector2(legPosition.x, legTransform.position.y);
		
		//Compute for legLengths
		float legLength = Vector2.Distance(armPosition, legPosition);
		float armHeight = legPosition.y - rootLegPosition.y;

		if (GroundTouch != null) {
			GroundTouch.UpdateWorldTransform();
			Vector2 groundTouchPosition = GroundTouch.GetWorldPosition(parts[BodyPartSlot.FRONT_ARM].TransformRef);
			// Vertical drop from the FrontLimbs hinge down to the arm's GroundTouch bone.
			float tmpArmLength = armPosition.y - groundTouchPosition.y;
			float armLength = MathUtil.GetTrapezoidLegLength(armHeight, tmpArmLength, legLength);
			float acuteAngle = MathUtil.GetTrapezoidAcuteAngle(armHeight, tmpArmLength, legLength, armLength);

			//Fold arms (90' arms) situation
			if (float.IsNaN(acuteAngle)) {
				// No angle could be solved, so both arms play the off animation. After 0.01s
				// FoldArms turns them off and pauses. After 0.02s CalculateRotationBaseArm
				// measures again using the TorsoTouch bone, and that step clears busy.
				monster.ResumeAnim();
				parts[BodyPartSlot.FRONT_ARM].PlayAnimation(OFF_ANIM_NAME, true, 1f);
				parts[BodyPartSlot.BACK_ARM].PlayAnimation(OFF_ANIM_NAME, true, 1f);
				float delay = 0.01f;
				
				TimedFunctionManager.Instance.AddFunction(new TimedFunction(delegate() {	FoldArms(parts);	}, delay));
				delay += 0.01f;
				TimedFunctionManager.Instance.AddFunction(new TimedFunction(delegate() {	CalculateRotationBaseArm(parts);	}, delay));
				
				return;
			}

			//Biped Behavior
			if (monster.parts[BodyPartSlot.FRONT_ARM].pedalType == BodyPartPedalType.BIPED) {
				BipedRotate();
			}
			//Quad and Snake behavior
			else{
				// armHeight is passed as GetTorsoTiltAngle's legLength parameter, and tmpArmLength
				// as its armLength parameter.
				float tilt = GetTorsoTiltAngle(armHeight, tmpArmLength, acuteAngle);
				TransformRef.localEulerAngles = new Vector3(0, 0, tilt);
				UpdateBoneFollowers(tilt);
			}
			
			monster.ResumeAnim();
			if (postTiltRoutine != null) {
				postTiltRoutine();
			}

			busy = false;
		}
		else {
			// Reached when only TorsoTouch exists, so the measurement goes straight to the
			// torso-rest calculation.
			CalculateRotationBaseArm(parts);
		}
	}

	public void FoldArms(Dictionary<BodyPartSlot, BodyPart> parts) {
		parts[BodyPartSlot.FRONT_ARM].TurnOff(true);
		parts[BodyPartSlot.BACK_ARM].TurnOff(true);
		monster.PauseAnim();
	}

	/// <summary>
	/// Calculates for the needed rotation in Z axis, based on the following cases.
	/// 1.Arm is longer than leg length; rotate clockwise
	/// 2.Arm is shorter than leg length; rotate counterclockwise
	/// </summary>
	public void CalculateRotationBaseArm(Dictionary<BodyPartSlot, BodyPart> parts) {
		Bone MonsterBase = spineAnim.Skeleton.FindBone("torso");
		MonsterBase.UpdateWorldTransform();
		Vector2 MonsterBasePosition = MonsterBase.GetWorldPosition(TransformRef);

		Transform legBone = parts[BodyPartSlot.FRONT_LEG].TransformRef;
		
		Bone armBase = parts[BodyPartSlot.FRONT_ARM].spineAnim.Skeleton.FindBone("TorsoTouch");
		// An arm that has no TorsoTouch bone cannot rest on the torso either, so it is replaced.
		if (armBase == null) {
			monster.ResumeAnim();
			replaceArmRoutine();
			return;
		}

		Bone frontArms = spineAnim.Skeleton.FindBone("FrontLimbs");
		frontArms.UpdateWorldTransform();
		Vector2 frontArmsPosition = frontArms.GetWorldPosition(TransformRef);
		
		float legLength = Vector2.Distance(frontArmsPosition, MonsterBasePosition);
		Vector2 rootLegPosition = new Vector2(MonsterBasePosition.x, legBone.position.y);
		float armHeight = MonsterBasePosition.y - rootLegPosition.y;

		armBase.UpdateWorldTransform();
		Vector2 armBasePosition = armBase.GetWorldPosition(parts[BodyPartSlot.FRONT_ARM].TransformRef);
		// Vertical drop from the FrontLimbs hinge down to the arm's TorsoTouch bone.
		float tmpArmLength = frontArmsPosition.y - armBasePosition.y;

		float armLength = MathUtil.GetTrapezoidLegLength(armHeight, tmpArmLength, legLength);

		// Arms is shorter than legs, upright
		if (tmpArmLength < armHeight) {
			//Biped Behavior
			if (monster.parts[BodyPartSlot.FRONT_ARM].pedalType == BodyPartPedalType.BIPED) {
				BipedRotate();
			}
			//Quad and Snake behavior
			else{
				// The torso rotation is not changed here; when reached through Tilt it is still
				// zero.
				UpdateBoneFollowers(DEFAULT_ROTATE_Z);
			}
			
			monster.ResumeAnim();
			if (postTiltRoutine != null) {
				postTiltRoutine();
			}

			busy = false;
			return;
		}

		float acuteAngle = MathUtil.GetTrapezoidAcuteAngle(armHeight, tmpArmLength, legLength, armLength);
		
		// A NaN angle means the arm cannot rest on the torso at these lengths, so the arm is
		// replaced.
		if (float.IsNaN(acuteAngle)) {
			monster.ResumeAnim();
			replaceArmRoutine();
			return;
		}

		//Biped Behavior
		if (monster.parts[BodyPartSlot.FRONT_ARM].pedalType == BodyPartPedalType.BIPED) {
			BipedRotate();
		}
		//Quad and Snake behavior
		else{
			float tilt = GetTorsoTiltAngle(armHeight, tmpArmLength, acuteAngle);
			// On this path tmpArmLength is at least armHeight, so the result is always acuteAngle
			// - 90. An acute angle of 20 gives -70, which is clamped to -60.
			tilt = Mathf.Clamp(tilt, MIN_TORSO_TOUCH_ROTATE, MAX_TORSO_TOUCH_ROTATE);
			TransformRef.localEulerAngles = new Vector3(0, 0, tilt);
			UpdateBoneFollowers(tilt);
		}

		monster.ResumeAnim();
		if (postTiltRoutine != null) {
			postTiltRoutine();
		}

		busy = false;
	}

	/// <summary>
	/// Gets the final rotation of torso based on arm length and leg length
	/// </summary>
	/// <returns>The torso tilt angle</returns>
	/// <param name="armLength">Arm length</param>
	/// <param name="legLength">Leg length</param>
	/// <param name="acuteAngle">Initial angle</param>
	public float GetTorsoTiltAngle(float legLength, float armLength, float acuteAngle)
	{
		// Example: legLength 2, armLength 1 and acuteAngle 60 return 30. If armLength is greater
		// than or equal to legLength, the same angle returns -30.
		if (legLength > armLength) {
			return 90F - acuteAngle;
		}
	
		return (acuteAngle - 90F);
	}
	
	/// <summary>
	/// Update the BoneFollower of all the GO (Wings/Tails) attached to body for appropriate rotation
	/// </summary>
	public void UpdateBoneFollowers(float tiltAngle) {
		// Searches every BoneFollower under the monster's first child and skips the one that
		// carries the torso itself.
		BoneFollower[] boneFollowers = monster.transform.GetChild(0).GetComponentsInChildren<BoneFollower>();
		foreach (BoneFollower follower in boneFollowers) {
			follower.Initialize();

			//No need to deal with torso.
			if (follower.transform == TransformRef.parent) {
				continue;
			}
			
			//check if follow rotation, and negate torso's rotation effect
			if (follower.followBoneRotation) {
				BodyPart[] parts = follower.GetComponentsInChildren<BodyPart>();
				foreach (BodyPart tmpPart in parts) {
					if (tmpPart.type == BodyPartType.WING || tmpPart.type == BodyPartType.TAIL) {
						// This cancels the follower's own rotation and then applies the tilt. A
						// follower at local z 20 with a tilt of -30 sets the part to -50.
						float rotateZ = (-1 * follower.transform.localEulerAngles.z) + tiltAngle;
						tmpPart.TransformRef.localEulerAngles = new Vector3(0, 0, rotateZ);
					}
				}
			}
			else {
				BodyPart[] parts = follower.GetComponentsInChildren<BodyPart>();
				foreach (BodyPart tmpPart in parts) {
					if (tmpPart.type == BodyPartType.WING || tmpPart.type == BodyPartType.TAIL) {
						// Followers that do not follow bone rotation have both themselves and
						// their wing or tail parts reset to zero.
						follower.transform.localEulerAngles = Vector3.zero;
						tmpPart.TransformRef.localEulerAngles = Vector3.zero;
					}
				}
			}
		}

		// Colliders are refit after every rotation change, because parts have moved.
		monster.UpdateColliderBounds();
	}

	public bool IsBusy { get { return busy; } }
}
