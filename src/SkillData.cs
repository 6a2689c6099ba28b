/*
 * Holds one skill's config and its learned level, and raises events when the level changes,
 * reaches the maximum or is reset. SetSkillData must run before UpdateDescription, which builds
 * the display text from the stored bonus values.
 */
using System;
using System.Globalization;
using UnityEngine;

[Serializable]
public class SkillData
{
    public Action<int> OnSkillLevelChanged;
    public Action OnSkillLevelMaxed;
    public Action OnSkillReset;

    public SkillTreeType skillType;
    public int skillID;
    public int skillTier;
    public int skillLevelMax;
    public float skillValue;
    public string skillName;
    public string skillDescription;
    public string skillUnit;

    int skillLevel;
    string[] bonusValue;

    public int SkillLevel
    {
        set
        {
            // Levels above skillLevelMax are dropped silently, with no event. Any accepted value
            // raises OnSkillLevelChanged even if the level did not change, and also raises
            // OnSkillLevelMaxed when it equals the maximum.
            if (value <= skillLevelMax)
            {
                skillLevel = value;

                if(OnSkillLevelChanged != null)
                {
                    OnSkillLevelChanged(skillLevel);
                }
                if(skillLevel == skillLevelMax)
                {
                    if(OnSkillLevelMaxed != null) { OnSkillLevelMaxed(); }
                }
            }
        }
        get
        {
            return skillLevel;
        }
    }

    public void SetSkillData(ConfigPlayerSkillRecord skill)
    {
        skillName = skill.name;
        skillLevelMax = skill.maxPoint;
        // The config value is a semicolon-separated list, and all its parts are kept as format
        // arguments for the description. The first part is the value at full level; it is parsed
        // with the invariant culture, so a dot is the decimal mark.
        bonusValue = skill.value.Split(';');
        skillValue = float.Parse(bonusValue[0], CultureInfo.InvariantCulture);
        skillDescription = skill.describe;
        skillType = (SkillTreeType)skill.skillType;
        skillUnit = skill.unit;
	}

    public string UpdateDescription()
    {
        int nextLv = SkillLevel + 1;
        nextLv = nextLv <= skillLevelMax ? nextLv : skillLevelMax;

        // The first format argument is replaced with the value scaled to the current level. For
        // example, skillValue 10, max 5 and level 2 give 4, and the next-level text shows 6
        // followed by the unit.
        bonusValue[0] = string.Empty + (skillValue * SkillLevel / skillLevelMax);
		string valueTxt = "<color=#FFF700C8> ( next level: " + skillValue * nextLv / skillLevelMax + skillUnit + " )</color>";
        if(SkillLevel == skillLevelMax)
        {
            valueTxt = "<color=#FFF700C8> (MAXED)</color>";
        }

        return string.Format(skillDescription + valueTxt, bonusValue);
    }

    public void ResetSkill()
    {
        SkillLevel = 0;
        if (OnSkillReset != null)
        {
            OnSkillReset();
        }
    }
}
