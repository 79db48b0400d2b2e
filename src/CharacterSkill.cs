using System;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// Character skill.
/// </summary>
public class CharacterSkill : CharacterAbility {	
	
	public BodyPart mainPart;
	public BodyPart specialPart;
	
	public Weapon mainWeapon;
	public Weapon specialWeapon;
	
	public Hashtable mainSkillData;
	public Hashtable specialSkillData;
	
	public List<string> passiveSkills; //list of skill codes for possible querying
	
	protected VoidDelegate mainAttackRoutine;
	protected VoidDelegate specialAttackRoutine;
	protected List<CharacterAbility> attacks; //for cleanup purposes
	
	protected CharacterHandlePartWeapon handleWeapon;
	protected CharacterJump jump;
	
	
	protected virtual void Awake () {
		mainPart = null;
		mainWeapon = null;
		mainAttackRoutine = null;
		
		specialPart = null;
		specialWeapon = null;
		specialAttackRoutine = null;
		
		attacks = new List<CharacterAbility>();
		passiveSkills = new List<string>();
		
		handleWeapon = gameObject.GetComponent<CharacterHandlePartWeapon>();
		jump = gameObject.GetComponent<CharacterJump>();
	}
	
	public virtual void SetSkill(BodyPart part) {
		foreach (string skillCode in part.skills) {
			if (skillCode.StartsWith("b1_")) {
				SetAttack(part, skillCode, ref mainAttackRoutine, true);
			}
            else if (skillCode.StartsWith("b2_")) {
				SetAttack(part, skillCode, ref specialAttackRoutine, false);				
			}
			else if (skillCode.StartsWith("p_")) {
				AddPassiveSkill(skillCode);
			}
		}
	}

	/// <summary>
	/// A later part replaces the current holder of the slot only if its attackStatPoint is higher,
	/// or equal and the tie rules below allow it.
	/// </summary>
	public virtual void SetAttack(BodyPart part, string skillName, ref VoidDelegate routine, bool isMainAttack) {
		Weapon attack = part.weapons[skillName];
    	
		BodyPart conflictPart = null;
		Weapon conflictWeapon = null;
		
		//set conflict vars
		if (isMainAttack) {
			conflictPart = mainPart;
			conflictWeapon = mainWeapon;
		}
		else {
			conflictPart = specialPart;
			conflictWeapon = specialWeapon;
		}
		
		Hashtable skillData = SkillFactory.Instance.GetSkillData(skillName);
		MonsterAttackType skillAttackType = SkillFactory.Instance.GetAttackType(skillName);
		
		//check if main, special skills, or main skill 2 is taken, compare stat points
		if (conflictPart != null) {
			//greater than
			if (conflictPart.attackStatPoint > part.attackStatPoint) {
				return;
			}
			//equal (custom rules)
			else if (conflictPart.attackStatPoint == part.attackStatPoint) { 
				MonsterAttackType conflictType = MonsterAttackType.NONE; //instantiator
				
				//get melee attack types as first rule
				if (conflictWeapon is MonsterMeleeWeapon) {
					conflictType = ((MonsterMeleeWeapon)conflictWeapon).attackType;
				}
				//get projectile attacks as next rule
				else if (conflictWeapon is MonsterProjectileWeapon) {
					conflictType = ((MonsterProjectileWeapon)conflictWeapon).attackType;
				}

				//projectile rules: cancel if other part has projectile attect and this part has none
				if (conflictType == MonsterAttackType.SPIT   && skillAttackType != MonsterAttackType.SPIT) {return;}

				//melee rules: cancel if other part has pierce and this part has none
				if (conflictType == MonsterAttackType.STRIKE && skillAttackType == MonsterAttackType.NONE ) {return;}
				
			}
			
			//do normal if less than
		}
    	
		//turn attackScript key into an ACTUAL ATTACK SCRIPT
		if ((string)skillData["attackScript"] == "DASH") {
			CharacterCharge charge = gameObject.AddComponent<CharacterCharge>();
			charge.DashDistance = (float)skillData["distance"];
			charge.DashForce = (float)skillData["force"];
			charge.attackDelay = (float)skillData["delay"];
			charge.PublicInitialization();
			
			routine = charge.InputAttackRoutine;
			attacks.Add(charge);
		}
		else if ((string)skillData["attackScript"] == "HOP") {
			CharacterHop hop = gameObject.AddComponent<CharacterHop>();
			hop.DashDistance = (float)skillData["distance"];
			hop.DashForce = (float)skillData["force"];
			hop.VertForce = (float)skillData["vertPush"];
			hop.attackDelay = (float)skillData["delay"];
			hop.PublicInitialization();
			
			routine = hop.InputAttackRoutine;
			attacks.Add(hop);
		}
		else if ((string)skillData["attackScript"] == "PROJECTILE") {
			MonsterProjectileWeapon weapon = (MonsterProjectileWeapon) attack;
			weapon.rotationSpeed = (float)skillData["distance"];
			weapon.lateralSpeed = (float)skillData["force"];
			weapon.verticalSpeed = (float)skillData["vertPush"];
			weapon.startingRotation = new Vector3(0, 0, (float)skillData["delay"]);
			weapon.hasProjectileValues = true;
			
			routine = handleWeapon.InterfacedHandleInput;
		}
    	
		//set values as members
		if (isMainAttack) {
			mainPart = part;
			mainWeapon = attack;
			mainSkillData = skillData;
		}
		else {
			specialPart = part;
			specialWeapon = attack;
			specialSkillData = skillData;
		}
	}

    /// <summary>
    /// Destroys the added attack components and resets jumps to one, so passives such as FLY must
    /// be reapplied after clearing.
    /// </summary>
    public virtual void ClearSkills() {
		foreach (CharacterAbility ca in attacks) {
			Destroy(ca);
		}
		
		//reset skill values, as some skills were negated in selection process
		mainAttackRoutine = null;
		mainPart = null;
		mainWeapon = null;
		mainSkillData = null;
		
		specialAttackRoutine = null;
		specialPart = null;
		specialWeapon = null;
		specialSkillData = null;
		
		attacks.Clear();
		
		jump.NumberOfJumps = 1;
		jump.ResetNumberOfJumps();
		
		passiveSkills.Clear();
	}

	public virtual void AddPassiveSkill(string skillCode) {
		Hashtable ht = SkillFactory.Instance.GetSkillData(skillCode);
		passiveSkills.Add((string) ht["skillCode"]);
		
		if (ht.ContainsKey("abilityType") == false) {
			return; //no values to embed/enforce
		}

		if ((string) ht["abilityType"] == "FLY") {
			ApplyPassiveFly(ht);
		}
	}

	public virtual void ApplyPassiveFly(Hashtable ht) {
		// The jump count is stored as a float in "distance" and truncated, e.g. 2.9 becomes 2
		// jumps.
		jump.NumberOfJumps = (int)(float)ht["distance"];
		jump.ResetNumberOfJumps();
	}

	/// <summary>
	/// Every frame, checks input and triggers the appropriate methods
	/// </summary>
	protected override void HandleInput() {
		if (!AbilityPermitted || (_condition.CurrentState != CharacterStates.CharacterConditions.Normal)) {
			return;
		}
		
		// With no main attack routine, shoot does nothing.
		if (_inputManager.ShootButton.State.CurrentState == MMInput.ButtonStates.ButtonDown && mainAttackRoutine != null) {
				List<Weapon> weapons = new List<Weapon>();
				weapons.Add(mainWeapon);
				handleWeapon.SetActiveWeapons(weapons);
				mainAttackRoutine();
		}
		
		if (_inputManager.SpecialAttackButton.State.CurrentState == MMInput.ButtonStates.ButtonDown) {
			// This return also skips the rest of HandleInput for the frame.
			if (specialAttackRoutine == null) {
				return;
			}

			List<Weapon> weapons = new List<Weapon>();
			weapons.Add(specialWeapon);
			handleWeapon.SetActiveWeapons(weapons);
			specialAttackRoutine();
		}		
	}	
}
