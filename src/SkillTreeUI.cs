/*
 * Drives a three-tree skill allocation screen with several saved pages. Init wires page and skill
 * selection, loads the current page's saved levels from the player's data and derives the free
 * skill points. Learning, subtracting and removing edit learnedSkills locally and keep SkillPoint,
 * tree icons and the Reset and Apply buttons in step. CheckSkillChanged compares learnedSkills
 * with the loaded oldLearnedSkills. Apply sends the levels to the server as id:level strings and
 * Reset sends a reset request; a page with no learned skills is saved through the reset request
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using RSG;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using RALNEREX.SFS2X.Network;
using RALNEREX.UI.Toast;

public class SkillTreeUI : MonoBehaviour
{

    [Header("Skill")]
    public SkillPageList PageList;
    public SkillTree OffenseTree;
    public SkillTree DefendTree;
    public SkillTree AbilityTree;
    [Header("Skill UI")]
    public Button ButtonReset, ButtonApply, ButtonAdd;
    public Text TextSkillPoint;
    public Text TextSkillPointLeft;
    public Text TextSkillName, TextSkillLevel, TextSkillDescription;
    public InputField TextSkillPageName;
    public Text TextSkillPointBuy;
    public Text TextSkillPointPrice;
    [Header("Other UI")]
    public GameObject ButtonOrigin;
    public GameObject buySkillPointBtn;
    [Header("Data")]

    public Color[] SkillTypeColors;
    /// <summary>
    /// Set in Awake to this component so other screens can reach it.
    /// </summary>
    public static SkillTreeUI Instance;
    
    [HideInInspector]
    public Dictionary<int, int> learnedSkills = new Dictionary<int, int>();
    private Dictionary<int, int> oldLearnedSkills = new Dictionary<int, int>();
    
    private int skillPoint;
    private SkillTree selectedTree;
    private SkillItemUI selectedItem;

    /// <summary>
    /// Cap compared with currentSkillPoint to decide whether the buy-points button is shown.
    /// </summary>
    private const int totalSkillPoint = 20;
    /// <summary>
    /// Point total derived when a page is loaded or reset, before learned levels are subtracted.
    /// </summary>
    private int currentSkillPoint;
    ISFSArray arrSkill;

    public int SkillPoint
    {
        get
        {
            return skillPoint;
        }

        set
        {
            // Negative values clamp to zero. Each assignment also refreshes both point labels,
            // hides the leftover badge at zero and re-evaluates the add button for the selected
            // skill.
            skillPoint = value < 0 ? 0 : value;
            TextSkillPoint.text = skillPoint.ToString();
            TextSkillPointLeft.transform.parent.gameObject.SetActive(skillPoint > 0);
            TextSkillPointLeft.text = skillPoint.ToString();
            if (selectedTree != null)
            {
                ButtonAdd.interactable = selectedTree.CheckSkillAvailable(selectedItem) && skillPoint > 0;
            }
        }
    }

    void Awake()
    {
        Instance = GetComponent<SkillTreeUI>();
        arrSkill = new SFSArray();
    }

    public void Init()
    {
        // Each subscription removes the handler first, so calling Init again does not register it
        // twice.
        ListenToSkillSelect(OffenseTree);
        ListenToSkillSelect(DefendTree);
        ListenToSkillSelect(AbilityTree);

        // Without a local player the first page is used.
        if (SGPlayersManager.Instance.PlayerMe != null)
            PageList.tableID = SGPlayersManager.Instance.PlayerMe.selectedTableSkill;
        else
            PageList.tableID = 1;

        GetLearnedSkillData(PageList.tableID);
        PageList.SetPageState(PageList.tableID, true);

        ButtonAdd.interactable = false;
        // Relies on currentSkillPoint having been set by the GetLearnedSkillData call above.
        buySkillPointBtn.SetActive(currentSkillPoint < totalSkillPoint);
        for (int i = 0; i < PageList.skillPageList.Count; i++)
        {
            SkillPage page = PageList.skillPageList[i];
            page.OnPageSelect -= OnPageSelect;
            page.OnPageSelect += OnPageSelect;
        }
    }

    public void OnPageSelect( int pageID)
    {
        // save selected page id
        SGPlayersManager.Instance.PlayerMe.selectedTableSkill = pageID;

        // An interactable Apply button means unsaved edits, so the user is asked before switching;
        // either answer then reloads the chosen page.
        if (ButtonApply.interactable)
        {
            UIManager.ShowMessage("Do you want to save your changes?", "Skill", MessageBox.Buttons.YesNo, (callback) =>
            {
                if (callback == MessageBox.DialogResult.Yes)
                {
                    // This only sends the request; the page reload below runs straight away
                    // without waiting for the reply.
                    OnButtonApplyClicked();
                    
                }
                ResetSkill();
                GetLearnedSkillData(pageID);
                // The old page is marked unselected before tableID moves to the new one.
                PageList.SetPageState(PageList.tableID, false);
                PageList.SetPageState(pageID, true);
                PageList.tableID = pageID;
                return true;
            });
        }
        else
        {
            ResetSkill();
            GetLearnedSkillData(pageID);
            PageList.SetPageState(PageList.tableID, false);
            PageList.SetPageState(pageID, true);
            PageList.tableID = pageID;
        }
    
    }


    public void OnSkillSelect(SkillItemUI item)
    {
        selectedItem = item;
        // The tree comes from the skill's type, so later add, subtract and level text act on that
        // tree.
        selectedTree = GetSkillTreeByType(item.skillData.skillType);
        ButtonAdd.interactable = selectedTree.CheckSkillAvailable(selectedItem);
        ButtonAdd.interactable = SkillPoint > 0;
        ButtonOrigin.transform.position = item.transform.position;
        // The origin button is placed over the item and shown only when the tree allows removing
        // this skill.
        ButtonOrigin.SetActive(selectedTree.CheckSkillCanRemove(item.skillData.skillID));
        TextSkillName.text = item.skillData.skillName;
        TextSkillLevel.text = GetLevelString(item.skillData);
        TextSkillDescription.text = item.skillData.UpdateDescription();
    }

    public void OnButtonLearnClicked()
    {
        if (selectedItem == null || selectedTree == null)
            return;
        if (selectedTree.CheckSkillAvailable(selectedItem))
        {
            // now, just learn the skill
            LearnSkill();

            CustomMusicController.instance.PlaySFX("Audio/UI_sfx/sfx_oveload_skill_learn", 0f, CustomMusicController.VOLUME_SFX);
        }
    }

    public void OnButtonApplyClicked()
    {
        // Sends the whole working map; an empty one becomes a reset request inside
        // LearnedSkillRequest.
        LearnedSkillRequest(PageList.tableID, learnedSkills);
        CustomMusicController.instance.PlaySFX("Audio/UI_sfx/sfx_overload_apply", 0f, CustomMusicController.VOLUME_SFX);
        // Disabled as soon as the request is sent, so switching pages no longer prompts for these
        // edits.
        ButtonApply.interactable = false;
        ButtonReset.interactable = true;
    }

    public void OnButtonRemoveClicked()
    {
        // Refunds every learned level, then removes the skills in reverse of dictionary order.
        // learnedSkills is cleared once the trees have been updated.
        List<LearnedSkillDetail> removeLearnSkill = new List<LearnedSkillDetail>();
        foreach (KeyValuePair<int, int> item in learnedSkills)
        {
            // Every learned level is refunded, e.g. levels 2 and 1 return 3 points.
            SkillPoint += item.Value;
            LearnedSkillDetail info = new LearnedSkillDetail();
            info.id = item.Key;
            info.level = item.Value;
            removeLearnSkill.Add(info);
        }        
        
        removeLearnSkill.Reverse();

        for (int i = 0; i < removeLearnSkill.Count; i++)
        {
            GetSkillTreeByType(GetSkillTypeById(removeLearnSkill[i].id)).RemoveSkill(removeLearnSkill[i].id);
        }
        learnedSkills.Clear();
        OnSkillSelect(selectedItem);

        // Apply stays enabled only if the cleared state differs from what the page loaded with.
        ButtonApply.interactable = CheckSkillChanged();
    }

    public void OnButtonSubtractClicked()
    {
        // Refunds one point before the tree lowers the level; the map is then synced to the item's
        // new level.
        SkillPoint += 1;
        selectedTree.SubtractSkill(selectedItem.skillData.skillID);
        if (learnedSkills.ContainsKey(selectedItem.skillData.skillID))
        {
            if (selectedItem.skillData.SkillLevel > 0)
            {
                learnedSkills[selectedItem.skillData.skillID] = selectedItem.skillData.SkillLevel;
            }
            else
            {
                // A level of zero drops the entry, so a fully unlearned skill does not count as a
                // change.
                learnedSkills.Remove(selectedItem.skillData.skillID);
            }
        }
        else if (selectedItem.skillData.SkillLevel > 0)
        {
            learnedSkills.Add(selectedItem.skillData.skillID, selectedItem.skillData.SkillLevel);
        }
        selectedTree.SetIconColor(selectedItem.skillData.skillID, SkillTypeColors[(int)selectedItem.skillData.skillType]);

        OnSkillSelect(selectedItem);
        bool check = CheckSkillChanged();
        // Reset needs both unsaved edits and at least one learned skill.
        ButtonReset.interactable = check && learnedSkills.Count > 0 ;
        ButtonApply.interactable = check;
    }

    public void OnButtonResetClicked()
    {
        UIManager.ShowMessage("Are you sure ?", "Confirm",MessageBox.Buttons.YesNo, (call) =>
        {
            if (call == MessageBox.DialogResult.Yes)
            {
                ResetSkillRequest(PageList.tableID);
            }
            return true;
        });
    }

    public void ResetSkill()
    {
        // Starts from the config total for the player's level and takes CurSkillPoint instead when
        // it is positive. Config 20 with CurSkillPoint 25 gives 25; with CurSkillPoint 0 it gives
        // 20.
        SkillPoint = SGConfigManager.configLevel.GetLevelInfo(SGPlayersManager.Instance.PlayerMe.Property.Level).totalSkillPoint;

        if (SGPlayersManager.Instance.PlayerMe.Property.CurSkillPoint > 0)
        {
            SkillPoint = SGPlayersManager.Instance.PlayerMe.Property.CurSkillPoint;
        }

        currentSkillPoint = SkillPoint;
        // reset each tree 
        OffenseTree.ResetTree();
        DefendTree.ResetTree();
        AbilityTree.ResetTree();

        if (selectedItem)
            OnSkillSelect(selectedItem);
        ButtonReset.interactable = false;
        ButtonApply.interactable = false;

        // Closes the loading overlay that ResetSkillRequest opens before calling this.
        UIManager.HideLoading();
    }

    // show buy sp popup
    public void OnButtonOpenOrCloseBuySkillPointPopup(string _actionName)
    {
        switch (_actionName)
        {
            case "Open":
                SetInfoPopupBuySkillPoint();
                break;
        }
    }

    // set info on the buy skill point popup
    public void SetInfoPopupBuySkillPoint()
    {
        UIManager.ShowDialog(UIDialogName.BuySkillUI);
        BuySkillPopup.Instance.Init();
    }

    public int GetLearnedSkillData(int pageID)
    {
        int skillsAdded = 0;
        if ((selectedItem != null))
        {
            selectedItem.toggle.group.SetAllTogglesOff();
        }
        if (SGPlayersManager.Instance.PlayerMe != null)
        {
            // The level is capped at the number of config records before lookup, e.g. level 60
            // with 50 records looks up 50.
            int level = Mathf.Min(SGPlayersManager.Instance.PlayerMe.Property.Level, SGConfigManager.configLevel.Records.Count);
            Debug.Log("level config " + level);
            ConfigLevelRecord levelConfig = SGConfigManager.configLevel.GetLevelInfo(level);
            Debug.Log("curSkill " + levelConfig.totalSkillPoint);
            // Takes the larger of the config total and CurSkillPoint.
            if (levelConfig.totalSkillPoint < SGPlayersManager.Instance.PlayerMe.Property.CurSkillPoint)
            {
                SkillPoint = SGPlayersManager.Instance.PlayerMe.Property.CurSkillPoint;
            }
            else
            {
                SkillPoint = levelConfig.totalSkillPoint;
            }

            currentSkillPoint = SkillPoint;

            // Both maps start empty, so a page with no saved entry loads with no learned skills.
            oldLearnedSkills = new Dictionary<int, int>();
            learnedSkills = new Dictionary<int, int>();
            foreach (KeyValuePair<int, string> skill in SGPlayersManager.Instance.PlayerMe.ListPlayerSkills)
            {
                if (pageID == skill.Key)
                {
                    // Parsed twice so the working copy and the baseline are separate dictionaries.
                    // If they shared one, CheckSkillChanged would always report no change.
                    oldLearnedSkills = ReadSkillLevelFromString(skill.Value);
                    learnedSkills = ReadSkillLevelFromString(skill.Value);

                    foreach (KeyValuePair<int, int> item in oldLearnedSkills)
                    {
                        SkillTreeType skillTreeType = GetSkillTypeById(item.Key);
                        SkillTree skillTree = GetSkillTreeByType(skillTreeType);
                        skillTree.AddSkill(item.Key, item.Value);
                        skillTree.SetIconColor(item.Key, SkillTypeColors[(int)skillTreeType]);
                        // Each saved level spends a point, e.g. 20 available with 3:2 and 7:1
                        // saved leaves 17 and returns 3.
                        SkillPoint -= item.Value;
                        skillsAdded += item.Value;
                    }
                    break;
                }
            }
        }
        // Page ids are 1-based; id 1 reads the first list entry.
        TextSkillPageName.text = PageList.skillPageList[pageID - 1].PageName;
        ButtonReset.interactable = skillsAdded > 0;
        return skillsAdded;
    }


    public void SetPageName(string name)
    {
        if (TextSkillPageName.text != string.Empty)
        {
            PageList.skillPageList[PageList.tableID - 1].PageName = TextSkillPageName.text;
        }
    }

    public SkillTreeType GetSkillTypeById(int id)
    {
        // Groups ids in fives starting at 1. Ids 1 to 5 give enum value 0, 6 to 10 give 1 and 11
        // to 15 give 2; id 7 gives (7-1)/5 = 1.
        return (SkillTreeType)((id - 1) / 5);
    }

    /// <summary>
    /// Parses strings such as 3:2-7:1- into {3:2, 7:1}. Empty pieces, e.g. from a trailing dash,
    /// are skipped. A non-numeric piece throws from int.Parse and a repeated id throws from
    /// Dictionary.Add.
    /// </summary>
    public Dictionary<int, int> ReadSkillLevelFromString(string data)
    {
        Dictionary<int, int> result = new Dictionary<int, int>();
        string[] skills = data.Split('-');
        for (int i = 0; i < skills.Length; i++)
        {
            if (skills[i] == string.Empty)
                continue;
            string[] skillData = skills[i].Split(':');
            int id = int.Parse(skillData[0]);
            int level = int.Parse(skillData[1]);
            result.Add(id, level);
        }
        return result;
    }
    public SkillTree GetSkillTreeByType(SkillTreeType type)
    {
        switch (type)
        {
            case SkillTreeType.Offense:
                return OffenseTree;
            case SkillTreeType.Defense:
                return DefendTree;
            case SkillTreeType.Ability:
                return AbilityTree;
        }
        // default return tree one
        return OffenseTree;
    }

    public void ListenToSkillSelect(SkillTree skillTree)
    {
        for (int i = 0; i < skillTree.Skills.Count; i++)
        {
            SkillItemUI skillUI = skillTree.Skills[i];
            skillUI.OnSkillSelect -= OnSkillSelect;
            skillUI.OnSkillSelect += OnSkillSelect;
        }
    }

    public void LearnSkill()
    {
        if (selectedItem == null || selectedTree == null)
            return;
        if (SkillPoint > 0 && selectedTree.CheckSkillAvailable(selectedItem))
        {
            SkillPoint -= 1;
            // Raises the level on the shared skill data that the tree and labels read;
            // learnedSkills then mirrors it.
            selectedItem.skillData.SkillLevel += 1;
            if (learnedSkills.ContainsKey(selectedItem.skillData.skillID))
            {
                learnedSkills[selectedItem.skillData.skillID] = selectedItem.skillData.SkillLevel;
            }
            else
            {
                learnedSkills.Add(selectedItem.skillData.skillID, selectedItem.skillData.SkillLevel);
            }
            TextSkillLevel.text = GetLevelString(selectedItem.skillData);
            TextSkillDescription.text = selectedItem.skillData.UpdateDescription();
            selectedTree.SetIconColor(selectedItem.skillData.skillID, SkillTypeColors[(int)selectedItem.skillData.skillType]);
            // enable/disable apply button
            ButtonApply.interactable = CheckSkillChanged();
            OnSkillSelect(selectedItem);
            // When the current tier is full, the next tier unlocks, capped at tier 3.
            if (selectedTree.CheckTierMaxed())
            {
                // add new tier 
                selectedTree.CurrentTier += 1;
                selectedTree.CurrentTier = Mathf.Clamp(selectedTree.CurrentTier, 1, 3);
                selectedTree.CheckTier();
            }


        }
    }

    public void ResetSkillRequest(int pageID)
    {
        UIManager.ShowLoading();
        ResetSkill();

        OverloadSFS.Instance.Request<ResetSkillResponse>(new ResetSkillRequest(pageID), (res, state, unit) =>
        {
            if (state == SGSFRequestUnit.State.Completed)
            {
                UIManager.HideLoading();
                // learnedSkills is cleared only after a successful reply; ResetSkill above has
                // already reset the trees and points locally.
                if (res.ErrorCode == 0 && learnedSkills.Count > 0)
                {
                    learnedSkills.Clear();
                }
            }
        });
    }

    public void LearnedSkillRequest(int tableID, Dictionary<int, int> skill)
    {
        // With nothing learned, the page is saved by resetting it on the server instead.
        if (learnedSkills.Count < 1)
        {
            ResetSkillRequest(tableID);
            return;
        }
        // A fresh array on each call, holding one id:level string per skill, e.g. 3:2.
        arrSkill = new SFSArray();
        foreach (KeyValuePair<int, int> item in skill)
        {
            arrSkill.AddUtfString(item.Key + ":" + item.Value);
        }
        OverloadSFS.Instance.Request<LearnSkillResponse>(new LearnSkillRequest(tableID, arrSkill), (res, state, unit) =>
        {
            if (state == SGSFRequestUnit.State.Completed && res.ErrorCode == 0)
            {
                ButtonReset.interactable = true;
            }
        });
    }

    /// <summary>
    /// Reports a change when the counts differ, a skill is missing from the baseline or any level
    /// differs. The same entries in any order count as unchanged.
    /// </summary>
    public bool CheckSkillChanged()
    {
        if (oldLearnedSkills.Count != learnedSkills.Count)
            return true;

        foreach (KeyValuePair<int, int> item in learnedSkills)
        {
            if (oldLearnedSkills.ContainsKey(item.Key) == false)
            {
                return true;
            }
            if (oldLearnedSkills[item.Key] != item.Value)
            {
                return true;
            }
        }
        return false;
    }

    // Get skill data - level, description,..
    public string GetLevelString(SkillData skillData)
    {
        string data = string.Empty;
        if (skillData.skillTier > 1 && selectedTree.CheckSkillAvailable(skillData) == false)
        {
            // A tier N skill needs (N-1)*5 points in its tree, so a locked tier 3 offense skill
            // reads Requires 10 points in Offense.
            data += "Requires " + (skillData.skillTier - 1) * 5 +" points in " + GetTreeTypeName(skillData.skillType);
        }
        else
        {
            data += "level " + skillData.SkillLevel + "/" + skillData.skillLevelMax;
        }
        return data;
    }

    public string GetTreeTypeName(SkillTreeType tree_type)
    {
        switch (tree_type)
        {
            case SkillTreeType.Offense:
                return "Offense";
            case SkillTreeType.Defense:
                return "Defense";
            case SkillTreeType.Ability:
                return "Ability";
            default:
                return "Offense";
        }
    }
}
/// <summary>
/// Id and level pair collected while removing skills in reverse order.
/// </summary>
public class LearnedSkillDetail
{
    public int id;
    public int level;
}
