/*
 * Shows, for each stat, the lowest and highest total a creature can reach across the body parts
 * chosen for each body-part type. SetDnaCode records one DNA code per type, and UpdateRange asks
 * DNAFactory for all parts of each recorded code and type, takes each stat's minimum and maximum
 * within that list, and adds them into running totals. Init must run first, since it creates the
 * dictionary the other methods use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatRangePanel : MonoBehaviour
{
    public Text hpValue;
    public Text staminaValue;
    public Text speedValue;
    public Text jumpValue;
    public Text attackValue;
    public Text chargeValue;

    private int minHp;
    private int maxHp;
    private int minStamina;
    private int maxStamina;
    private int minSpeed;
    private int maxSpeed;
    private int minJump;
    private int maxJump;
    private int minAttack;
    private int maxAttack;
    private int minCharge;
    private int maxCharge;

    /// <summary>
    /// One DNA code per body-part type; setting a type again replaces its code.
    /// </summary>
    private Dictionary<BodyPartType, string> dnaMappings;

    public void Init()
    {
        dnaMappings = new Dictionary<BodyPartType, string>();
    }

    public void SetDnaCode(BodyPartType type, string dnaCode)
    {
        if (dnaMappings.ContainsKey(type))
        {
            dnaMappings[type] = dnaCode;
        }
        else
        {
            dnaMappings.Add(type, dnaCode);
        }
    }

    public void UpdateRange()
    {
        // Totals start at zero on each call, so calling UpdateRange again recomputes rather than
        // adding on.
        minHp = 0;
        maxHp = 0;
        minStamina = 0;
        maxStamina = 0;
        minSpeed = 0;
        maxSpeed = 0;
        minJump = 0;
        maxJump = 0;
        minAttack = 0;
        maxAttack = 0;
        minCharge = 0;
        maxCharge = 0;

        // Example: a head list with health 10, 20 and 15 gives 10 to 20, a body list with 5 and 8
        // gives 5 to 8, so hpValue reads "15 - 28".
        foreach (KeyValuePair<BodyPartType, string> map in dnaMappings)
        {
            List<Hashtable> parts = DNAFactory.Instance.GetBodyParts(map.Value, map.Key);
            UpdateMinMax(parts);
        }

        // Each label shows "min - max"; with no DNA codes set, every label reads "0 - 0".
        hpValue.text = minHp.ToString() + " - " + maxHp.ToString();
        staminaValue.text = minStamina.ToString() + " - " + maxStamina.ToString();
        speedValue.text = minSpeed.ToString() + " - " + maxSpeed.ToString();
        jumpValue.text = minJump.ToString() + " - " + maxJump.ToString();
        attackValue.text = minAttack.ToString() + " - " + maxAttack.ToString();
        chargeValue.text = minCharge.ToString() + " - " + maxCharge.ToString();
    }

    /// <summary>
    /// Every part needs all six keys: health, stamina, attack and charge boxed ints, speed and jump
    /// boxed floats, which are shown cut to whole numbers; a missing key or another numeric type throws.
    /// </summary>
    public void UpdateMinMax(List<Hashtable> parts)
    {
        // These stay zero for an empty list, so a type with no parts adds nothing to the totals.
        int minPartHp = 0;
        int maxPartHp = 0;
        int minPartStamina = 0;
        int maxPartStamina = 0;
        int minPartSpeed = 0;
        int maxPartSpeed = 0;
        int minPartJump = 0;
        int maxPartJump = 0;
        int minPartAttack = 0;
        int maxPartAttack = 0;
        int minPartCharge = 0;
        int maxPartCharge = 0;

        // The first part seeds both min and max, so a list whose values are all above zero does
        // not keep a minimum of 0.
        bool isFirst = true;
        foreach (Hashtable part in parts)
        {
            int currentHealth = (int)part["health"];
            int currentStamina = (int)part["stamina"];
            int currentSpeed = (int)(float)part["speed"];
            int currentJump = (int)(float)part["jump"];
            int currentAttack = (int)part["attack"];
            int currentCharge = (int)part["charge"];

            if (isFirst)
            {
                minPartHp = maxPartHp = currentHealth;
                minPartStamina = maxPartStamina = currentStamina;
                minPartSpeed = maxPartSpeed = currentSpeed;
                minPartJump = maxPartJump = currentJump;
                minPartAttack = maxPartAttack = currentAttack;
                minPartCharge = maxPartCharge = currentCharge;
                isFirst = false;
            }
            else
            {
                if (minPartHp > currentHealth) minPartHp = currentHealth;
                if (maxPartHp < currentHealth) maxPartHp = currentHealth;
                if (minPartStamina > currentStamina) minPartStamina = currentStamina;
                if (maxPartStamina < currentStamina) maxPartStamina = currentStamina;
                if (minPartSpeed > currentSpeed) minPartSpeed = currentSpeed;
                if (maxPartSpeed < currentSpeed) maxPartSpeed = currentSpeed;
                if (minPartJump > currentJump) minPartJump = currentJump;
                if (maxPartJump < currentJump) maxPartJump = currentJump;
                if (minPartAttack > currentAttack) minPartAttack = currentAttack;
                if (maxPartAttack < currentAttack) maxPartAttack = currentAttack;
                if (minPartCharge > currentCharge) minPartCharge = currentCharge;
                if (maxPartCharge < currentCharge) maxPartCharge = currentCharge;
            }
        }

        // Adding the per-type extremes gives the lowest and highest total when each type
        // contributes exactly one part.
        minHp += minPartHp;
        maxHp += maxPartHp;
        minStamina += minPartStamina;
        maxStamina += maxPartStamina;
        minSpeed += minPartSpeed;
        maxSpeed += maxPartSpeed;
        minJump += minPartJump;
        maxJump += maxPartJump;
        minAttack += minPartAttack;
        maxAttack += maxPartAttack;
        minCharge += minPartCharge;
        maxCharge += maxPartCharge;
    }
}
