/*
 * Fills the pause-menu stats page in one step, with no animation. UpdateStats relabels every
 * heading from StringsFactory on each call, fills the three slot rows, sets the HP and stamina
 * sliders to their maximums divided by 100, and shows translated skill names. Unlike the evolution
 * screen, skill names are looked up by "skillCode" and passive names are joined with a bare comma.
 */
using DG.Tweening;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

public class StatPausePanel : MonoBehaviour
{
    public Slider hpSlider;
    public Slider staminaSlider;
    public FillSlots attackFillSlot;
    public FillSlots speedFillSlot;
    public FillSlots jumpFillSlot;
    public Text mainAtackText;
    public Text specialAttackText;
    public Text passiveText;

    public Text titleLabel;
    public Text hpLabel;
    public Text spdLabel;
    public Text jmpLabel;
    public Text atkLabel;

    public Text mainAtkLabel;
    public Text spAtkLabel;
    public Text passiveLabel;

    public void UpdateStats(Player player, bool showEmptySlot)
    {
        titleLabel.text = StringsFactory.Instance.GetString("PAUSE_STATS_TITLE");
        hpLabel.text = StringsFactory.Instance.GetString("PAUSE_STATS_HP");
        spdLabel.text = StringsFactory.Instance.GetString("PAUSE_STATS_SPD");
        jmpLabel.text = StringsFactory.Instance.GetString("PAUSE_STATS_JMP");
        atkLabel.text = StringsFactory.Instance.GetString("PAUSE_STATS_ATK");

        mainAtkLabel.text = StringsFactory.Instance.GetString("PAUSE_STATS_MAIN_ATK") + ":";
        spAtkLabel.text = StringsFactory.Instance.GetString("PAUSE_STATS_MAIN_SP_ATK") + ":";
        passiveLabel.text = StringsFactory.Instance.GetString("PAUSE_STATS_MAIN_PASSIVE") + ":";

        attackFillSlot.Fill(player.attackStatPoint, showEmptySlot);
        speedFillSlot.Fill(player.speedStatPoint, showEmptySlot);
        jumpFillSlot.Fill(player.jumpStatPoint, showEmptySlot);

        // E.g. MaximumHealth 150 sets the slider to 1.5.
        float normalizedMaxHp = player.Monster.healthRef.MaximumHealth / 100f;
        hpSlider.value = normalizedMaxHp;
        float normalizedMaxStamina = player.Monster.staminaRef.maxStamina / 100f;
        staminaSlider.value = normalizedMaxStamina;

        SetMainAttackText(player.characterSkill);
        SetSpecialAttackText(player.characterSkill);
        SetPassiveText(player.characterSkill);
    }

    public void SetMainAttackText(CharacterSkill skill)
    {
        // Empty label when the character has no main skill; otherwise the skill code is
        // translated.
        if (skill.mainSkillData == null)
        {
            mainAtackText.text = "";
            return;
        }
        string skillCode = (string)skill.mainSkillData["skillCode"];
        mainAtackText.text = skill.mainSkillData == null ? "" : StringsFactory.Instance.GetString(skillCode);
    }

    public void SetSpecialAttackText(CharacterSkill skill)
    {
        // Same as the main attack, for the special skill.
        if (skill.specialSkillData == null)
        {
            specialAttackText.text = "";
        }
        else
        {
            string skillCode = (string)skill.specialSkillData["skillCode"];
            specialAttackText.text = skill.specialSkillData == null ? "" : StringsFactory.Instance.GetString(skillCode);
        }
    }

    public void SetPassiveText(CharacterSkill skill)
    {
        string allPassiveSkills = "";
        // The separator goes before every name but the first; the test reads the text built so
        // far, so while that is still empty (for example after a name that translated to an empty
        // string) no comma is added.
        foreach (string passiveSkillCode in skill.passiveSkills)
        {
            if (!string.IsNullOrEmpty(allPassiveSkills))
            {
                allPassiveSkills += ",";
            }
            allPassiveSkills += StringsFactory.Instance.GetString(passiveSkillCode);
        }
        // An empty list leaves the label blank.
        passiveText.text = skill.passiveSkills.Count == 0 ? "" : allPassiveSkills;
    }
}
