/*
 * Tracks the tiers of one skill tree. Points go into skills of the current tier until the tier's
 * total equals its MaxTierPoint entry, and then the next tier opens. Every change to CurrentTier
 * clamps it to 1..3 and calls CheckTier, which redims each skill button, so the setter is how the
 * display refreshes. AddSkill, SubtractSkill, RemoveSkill and ResetTree change levels through
 * SkillData and then move the tier. CheckSkillCanRemove decides whether a learned skill may be
 * taken off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillTree : MonoBehaviour
{
    public SkillTreeType type;
    /// <summary>
    /// Indexed by tier, so entry 0 is unused. Tiers 1 and 2 take 5 points each, and tier 3 takes 1.
    /// </summary>
    public int[] MaxTierPoint = new int[] { 0, 5, 5, 1};
    public List<SkillItemUI> Skills;
    int currentTier = 1;
    public int CurrentTier
    {
        get
        {
            return currentTier;
        }
        set
        {
            currentTier = value;
            currentTier = Mathf.Clamp(currentTier, 1, 3);

            CheckTier();
        }
    }

    void Awake()
    {
        // This runs before LoadSkillData in Start, so the first CheckTier sees only serialized
        // data.
        CurrentTier = 1;
    }

    void Start()
    {
        LoadSkillData();
    }

    public void LoadSkillData()
    {
        for (int i = 0; i < Skills.Count; i++)
        {
            ConfigPlayerSkillRecord skill = SGConfigManager.configPlayerSkill.GetSkillByID(Skills[i].skillData.skillID);
            Skills[i].skillData.SetSkillData(skill);
        }
    }

	public void CheckTier ()
	{
		for(int i = 0; i < Skills.Count; i++)
		{
			// A button stays bright when the skill can take a point now or already has one.
			Skills[i].SetButtonActive(CheckSkillAvailable(Skills[i])||Skills[i].skillData.SkillLevel>0);
		}
	}

    public bool CheckTierMaxed()
    {
        int tierPoint = 0;
        for (int i = 0; i < Skills.Count; i++)
        {
            SkillData skillData = Skills[i].skillData;
            if (skillData.skillTier == CurrentTier)
            {
                tierPoint += skillData.SkillLevel;
            }
        }

        // Uses equality: tier 1 with skill levels 3 and 2 totals 5 and counts as maxed.
        return tierPoint == MaxTierPoint[CurrentTier];
    }

    public bool CheckSkillAvailable(SkillItemUI skill)
    {
        // A skill is available only in the current tier, below its own maximum, and while the tier
        // total is still short of its cap.
        if (currentTier != skill.skillData.skillTier)
        {
            return false;
        }

        if (skill.skillData.SkillLevel >= skill.skillData.skillLevelMax)
        {
            return false;
        }

        if (CheckTierMaxed())
        {
            return false;
        }
        return true;
    }

    public bool CheckSkillAvailable(SkillData skillData)
    {
        if (currentTier != skillData.skillTier)
        {
            return false;
        }

        if (skillData.SkillLevel >= skillData.skillLevelMax)
        {
            return false;
        }

        if (CheckTierMaxed())
        {
            return false;
        }
        return true;
    }

    public void ResetTree()
    {
        for (int i = 0; i < Skills.Count; i++)
        {
            Skills[i].skillData.ResetSkill();
            Image img = Skills[i].ImgBorder;
            Color color = Color.white;
            Skills[i].ImgSkillIcon.color = color;
            img.color = color;
        }
        // CurrentTier is set last, so its CheckTier recolors every item from the reset levels.
        CurrentTier = 1;
    }

    public void RemoveSkill(int id)
    {
        for (int i = 0; i < Skills.Count; i++)
        {
            if (Skills[i].skillData.skillID == id)
            {
                // Only the matched skill is set to zero; its toggle is selected and the tree moves
                // to its tier.
                Skills[i].skillData.ResetSkill();
                Skills[i].toggle.isOn = true;
                CurrentTier = Skills[i].skillData.skillTier;
                break;
            }
        }
    }

    public void SetIconColor(int id, Color color)
    {
        SkillItemUI skill = GetSkillByID(id);

        float val = 175f / 255f;
        Image img = skill.ImgBorder;
        Color newColor = new Color(val, val, val, 0.8f);
        skill.ImgSkillIcon.color = newColor;
        img.color = newColor;
        if (skill.skillData.SkillLevel > 0)
        {
            img = skill.ImgBorder;
            newColor = color;
            skill.ImgSkillIcon.color = newColor;
            img.color = newColor;
        }
    }

    public SkillItemUI GetSkillByID(int id)
    {
        for (int i = 0; i < Skills.Count; i++)
        {
            if (Skills[i].skillData.skillID == id)
            {
                return Skills[i];
            }
        }
        return null;
    }

    public void AddSkill(int id, int level)
    {
        for (int i = 0; i < Skills.Count; i++)
        {
            if (Skills[i].skillData.skillID == id)
            {
                // SkillLevel ignores a level above the skill's maximum. If the tier fills, the
                // tree advances: tier 1 at 4 points plus one more reaches 5 and opens tier 2,
                // while tier 3 stays at 3 because of the clamp.
                Skills[i].skillData.SkillLevel = level;
                if(Skills[i].skillData.skillTier > CurrentTier)
                {
                    CurrentTier = Skills[i].skillData.skillTier;
                }

                if (CheckTierMaxed())
                {
                    CurrentTier++;
                }
                break;
            }
        }
    }

    public void SubtractSkill(int id)
    {
        for (int i = 0; i < Skills.Count; i++)
        {
            if (Skills[i].skillData.skillID == id)
            {
                Skills[i].skillData.SkillLevel--;
                // CheckTierMaxed tests the current tier, not the skill's tier. At tier 2 with no
                // points, removing a tier-1 point leaves tier 2 not maxed, so the tree drops back
                // to tier 1.
                if (!CheckTierMaxed())
                {
                    CurrentTier = Skills[i].skillData.skillTier;
                }
                break;
            }
        }
    }


    public bool CheckSkillCanRemove(int id)
    {
        bool tier3Available = false;
        bool tier2Available = false;

        // Because the scan runs from the end, the flags record points only in skills from the last
        // entry down to the matched one. A tier-3 skill may always be removed, a tier-2 skill only
        // when no tier-3 points were seen, and tier 1 or any other tier only when no tier-2 points
        // were seen. A skill with no level, or an unknown id, gives false.
        for (int i = Skills.Count - 1; i >= 0; i--)
        {
            if (Skills[i].skillData.skillTier == 3 && Skills[i].skillData.SkillLevel > 0)
            {
                tier3Available = true;
            }
            if (Skills[i].skillData.skillTier == 2 && Skills[i].skillData.SkillLevel > 0)
            {
                tier2Available = true;
            }

            if (Skills[i].skillData.skillID == id)
            {
                if (Skills[i].skillData.SkillLevel > 0)
                {
                    switch (Skills[i].skillData.skillTier)
                    {
                        case 3:
                            return true;

                        case 2:
                            return !tier3Available;

                        case 1:
                        default:
                            return !tier2Available;
                    }
                }
                return false;
            }
        }

        return false;
    }
}
