/*
 * Drives the stats screen shown after an evolution, plus a plain refresh for fill slots and
 * evolution points. EvaluateEvolution hides the change labels, then starts staggered reveals: HP
 * and stamina sliders tween from their previous values to the new maximums, the speed, jump and
 * attack slots switch from old to new fill on timed callbacks, and the three ability labels fade
 * in last. Slider values are health and stamina divided by 100, and a change label appears only
 * when its own animation finishes. Ability fades are tagged with this panel as tween id so a
 * repeated call can finish earlier ones first.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StatPanel : MonoBehaviour
{
    public Slider hpSlider;
    public Slider staminaSlider;
    public Text hpChange;
    public FillSlots attackFillSlot;
    public FillSlots speedFillSlot;
    public FillSlots jumpFillSlot;
    public Text speedChange;
    public Text jumpChange;
    public Text attackChange;
    public Text mainAtackText;
    public Text specialAttackText;
    public Text passiveText;
    public Text evoPointValue;

    /// <summary>
    /// Fills the three slot rows without animation and leaves sliders and labels untouched.
    /// </summary>
    public void UpdateStats(Player player, bool showEmptySlot)
    {
        attackFillSlot.Fill(player.attackStatPoint, showEmptySlot);
        speedFillSlot.Fill(player.speedStatPoint, showEmptySlot);
        jumpFillSlot.Fill(player.jumpStatPoint, showEmptySlot);
    }

    public void UpdateEvoPoint(int points)
    {
        // "N0" rounds to a whole number with the current culture's group separators, e.g. 12345
        // shows as 12,345 in English cultures.
        evoPointValue.text = points.ToString("N0");
    }

    public void EvaluateEvolution(Player player, Dictionary<string, float> prevStats, VoidDelegate postRoutine)
    {
        // Hides all four change labels so that only those whose animations complete reappear.
        ResetState();
        // prevStats needs "hp", "stamina", "speed", "jump" and "attack"; a missing key throws here
        // or in the lines below.
        AnimateHp(prevStats["hp"], player, 0.7f, 0.3f);
        AnimateStamina(prevStats["stamina"], player, 0.7f, 0.3f);
        // Delays of 1.3, 1.6 and 1.9 reveal speed, jump and attack one after another, after the
        // sliders (0.3 delay plus 0.7 duration) have finished.
        AnimateSlot(speedFillSlot, prevStats["speed"], player.speedStatPoint, speedChange, 1.3f);
        AnimateSlot(jumpFillSlot, prevStats["jump"], player.jumpStatPoint, jumpChange, 1.6f);
        AnimateSlot(attackFillSlot, prevStats["attack"], player.attackStatPoint, attackChange, 1.9f);
        DisplayAbilities(player, 0.5f, 2f);

        // postRoutine is queued with 0.5, less than the slot and ability delays, so it is not
        // ordered after those reveals.
        TimedFunctionManager.Instance.AddFunction(new TimedFunction(() =>
        {
            postRoutine?.Invoke();
        }, 0.5f));
    }

    public void AnimateHp(float prevHp, Player player, float duration, float delay)
    {
        // Dividing by 100 maps 100 HP to a slider value of 1; e.g. prevHp 80 and MaximumHealth 120
        // tween the slider from 0.8 to 1.2.
        float normalizedPrevHp = prevHp / 100f;
        float normalizedMaxHp = player.Monster.healthRef.MaximumHealth / 100f;
        hpSlider.value = normalizedPrevHp;
        // With no change the slider is set and no tween or change text runs, so hpChange stays
        // hidden from ResetState.
        if (normalizedPrevHp == normalizedMaxHp)
        {
            return;
        }
        float hp = normalizedPrevHp;

        // The tween works on the local hp copy and pushes it into the slider on each update; the
        // completion assignment makes the end value exact.
        DOTween.To(() => hp, val => hp = val, normalizedMaxHp, duration)
            .SetDelay(delay)
            .OnUpdate(() =>
            {
                hpSlider.value = hp;
            })
            .OnComplete(() =>
            {
                hpSlider.value = hp;
                // prevHp is cut to an int for the label, e.g. 80.6 against 120 shows "+40".
                DisplayChangeText(hpChange, (int)prevHp, player.Monster.healthRef.MaximumHealth);
            });
    }

    public void AnimateStamina(float prevStamina, Player player, float duration, float delay)
    {
        float normalizedPrevStamina = prevStamina / 100f;
        float normalizedMaxStamina = player.Monster.staminaRef.maxStamina / 100f;
        staminaSlider.value = normalizedPrevStamina;
        if (normalizedPrevStamina == normalizedMaxStamina)
        {
            return;
        }
        float stamina = normalizedPrevStamina;

        // Unlike AnimateHp, no change text is shown for stamina.
        DOTween.To(() => stamina, val => stamina = val, normalizedMaxStamina, duration)
            .SetDelay(delay)
            .OnUpdate(() =>
            {
                staminaSlider.value = stamina;
            })
            .OnComplete(() =>
            {
                staminaSlider.value = stamina;
            });
    }

    public void AnimateSlot(FillSlots slot, float prevValue, float currentValue, Text changeText, float delay)
    {
        // The slot first shows the old value with empty slots visible; the new fill and change
        // text come only when the timed callback runs after delay.
        slot.Fill(prevValue, true);

        TimedFunctionManager.Instance.AddFunction(new TimedFunction(() =>
        {
            slot.Fill(currentValue, true);
            DisplayChangeText(changeText, prevValue, currentValue);
        }, delay));
    }

    public void DisplayChangeText(Text changeText, float prevValue, float newValue)
    {
        // A gain shows green "+difference", a loss red "-difference", no change grey "--"; e.g. 2
        // to 5 gives "+3", and 2 to 4.5 keeps the decimal as "+2.5".
        if (prevValue < newValue)
        {
            changeText.color = new Color32(157, 255, 87, 255);
            changeText.text = "+" + (newValue - prevValue).ToString();
        }
        else if (prevValue > newValue)
        {
            changeText.color = Color.red;
            changeText.text = "-" + (prevValue - newValue).ToString();
        }
        else
        {
            changeText.color = new Color(0.4f, 0.4f, 0.4f, 1);
            changeText.text = "--";
        }
        // The label is activated in every case, including no change.
        changeText.gameObject.SetActive(true);
    }

    public void DisplayAbilities(Player player, float duration, float delay)
    {
        // All three texts are set before the fades start, so the fades reveal the new names.
        SetMainAttackText(player.characterSkill);
        SetSpecialAttackText(player.characterSkill);
        SetPassiveText(player.characterSkill);

        // An unfinished earlier fade is completed first, so each label holds its own colour again.
        DOTween.Complete(this);

        // color change main attack
        Color cMain = mainAtackText.color;
        // The target colour is read before clearing.
        mainAtackText.color = Color.clear;
        // Reading after the clear gives Color.clear, so the tween runs from transparent up to the
        // label's own colour cMain.
        Color attackTextColor = mainAtackText.color;

        // SetId(this) ties this tween to the Complete(this) call above.
        DOTween.To(() => attackTextColor, c => attackTextColor = c, cMain, duration)
            .SetId(this)
            .SetDelay(delay)
            .OnUpdate(() =>
            {
                mainAtackText.color = attackTextColor;
            })
            .OnComplete(() =>
            {
                mainAtackText.color = attackTextColor;
            });

        // color change sp attack
        Color cSp = specialAttackText.color;
        specialAttackText.color = Color.clear;
        Color attackTypeTextColor = specialAttackText.color;

        DOTween.To(() => attackTypeTextColor, c => attackTypeTextColor = c, cSp, duration)
            .SetId(this)
            .SetDelay(delay)
            .OnUpdate(() =>
            {
                specialAttackText.color = attackTypeTextColor;
            })
            .OnComplete(() =>
            {
                specialAttackText.color = attackTypeTextColor;
            });

        // color change other ab
        Color co = passiveText.color;
        passiveText.color = Color.clear;
        Color otherAbilityTextColor = passiveText.color;

        DOTween.To(() => otherAbilityTextColor, c => otherAbilityTextColor = c, co, duration)
            .SetId(this)
            .SetDelay(delay)
            .OnUpdate(() =>
            {
                passiveText.color = otherAbilityTextColor;
            })
            .OnComplete(() =>
            {
                passiveText.color = otherAbilityTextColor;
            });
    }

    public void SetMainAttackText(CharacterSkill skill)
    {
        // Shows the raw "skillName" entry cast to string; no skill data gives an empty label.
        mainAtackText.text = skill.mainSkillData == null ? "" : (string)skill.mainSkillData["skillName"];
    }

    public void SetSpecialAttackText(CharacterSkill skill)
    {
        specialAttackText.text = skill.specialSkillData == null ? "" : (string)skill.specialSkillData["skillName"];
    }

    /// <summary>
    /// Each passive code is translated through StringsFactory; an empty list leaves the label
    /// blank.
    /// </summary>
    public void SetPassiveText(CharacterSkill skill)
    {
        // Passive names are joined with ", ".
        passiveText.text = skill.passiveSkills.Count == 0 ? "" : string.Join(", ", skill.passiveSkills.ConvertAll(StringsFactory.Instance.GetString).ToArray());
    }

    public void ResetState()
    {
        // Only the change labels are hidden; sliders and slots are overwritten by the animations
        // that follow.
        hpChange.gameObject.SetActive(false);
        speedChange.gameObject.SetActive(false);
        jumpChange.gameObject.SetActive(false);
        attackChange.gameObject.SetActive(false);
    }
}
