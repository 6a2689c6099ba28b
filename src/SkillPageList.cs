/*
 * Manages the row of skill pages. OnEnable shows as many pages as the player owns, marks the
 * selected one and prices the next page from config; buying a page runs a gem check, a
 * confirmation dialog and then a server request. The list is indexed by pageID minus one, so entry
 * i must hold page i+1, and the list needs at least as many entries as the player owns pages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALNEREX.SFS2X.Network;

public class SkillPageList : MonoBehaviour
{
    /// <summary>
    /// Index 0 colors an unselected page number and index 1 the selected one, so at least two
    /// entries are needed.
    /// </summary>
    public Color[] stateColors;
    public List<SkillPage> skillPageList;
    public GameObject ButtonAddPage;
    public Text TextPrice;
    public SkillTreeUI skillTreeUi;

    public int tableID = 1;
    /// <summary>
    /// Price of the next page in gems. The value 10 stays in place until OnEnable finds an unowned
    /// page and reads its config price.
    /// </summary>
    private int gemCost = 10;

    void OnEnable()
    {
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            // Pages are shown in list order, one per owned skill table, and the toggle and number
            // color follow selectedTableSkill.
            int pageCount = Singleton<SGPlayersManager>.Instance.PlayerMe.ListPlayerSkills.Count;
            bool isActive = false;
            tableID = Singleton<SGPlayersManager>.Instance.PlayerMe.selectedTableSkill;

            for (int i = 0; i < pageCount; i++)
            {
                skillPageList[i].gameObject.SetActive(true);
                isActive = skillPageList[i].pageID == Singleton<SGPlayersManager>.Instance.PlayerMe.selectedTableSkill;
                if (isActive)
                {
                    skillPageList[i].ButtonSelectPage.isOn = true;
                }
                    
                else
                {
                    skillPageList[i].ButtonSelectPage.isOn = false;
                }
                
                SetPageState(skillPageList[i].pageID, isActive);
            }

            // The first page still hidden is the next one for sale, so its config price goes into
            // the label and into gemCost.
            for (int i = 0; i < skillPageList.Count; i++)
            {
                if (!skillPageList[i].gameObject.activeInHierarchy)
                {

                    TextPrice.text = SGConfigManager.configSkillPage.GetConfigByID(skillPageList[i].pageID).price + string.Empty;
                    gemCost = SGConfigManager.configSkillPage.GetConfigByID(skillPageList[i].pageID).price;
                    break;
                }
            }
            CheckFull();
        }
    }
    public void OnClikcedAddNewPage()
    {
        // The balance check uses the cached gemCost. A player who is short is offered the gem
        // panel instead of the confirmation.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem < gemCost)
        {
            UIManager.ShowMessage("Not Enough Gem! Do you want to buy more?", string.Empty, MessageBox.Buttons.YesNo,
            (call) =>
            {
                if (call == MessageBox.DialogResult.Yes)
                {
                    UserInfoController.Instance.OnClickedActionButton("ToggleGem");
                }
                return true;
            });

            return;
        }

        UIManager.ShowMessage("Do you want to buy this with " + gemCost + " gems?", "Confirm", MessageBox.Buttons.YesNo,
        (call) =>
        {
            if (call == MessageBox.DialogResult.Yes)
            {
                AddNewPage();
            }
            return true;
        });
    }

    public void AddNewPage()
    {
        // Buys the first hidden page by sending id i+1, and breaks after one request.
        for (int i = 0; i < skillPageList.Count; i++)
        {
            if (!skillPageList[i].gameObject.activeInHierarchy)
            {
                int id = i + 1;
                OverloadSFS.Instance.Request<BuySkillPageResponse>(new BuySkillPageRequest(id), (res, state, unit) =>
                {
                    if (state == SGSFRequestUnit.State.Completed)
                    {
                        if (res.ErrorCode == SGSFErrorCode.NO_ERR)
                        {
                            // After a successful purchase, the learned skills kept by skillTreeUi
                            // are emptied and replaced with a new dictionary.
                            if (skillTreeUi.learnedSkills.Count > 0)
                            {
                                skillTreeUi.learnedSkills.Clear();
                                skillTreeUi.learnedSkills = new Dictionary<int, int>();
                            }

                            // The gem balance is taken from the response. With three pages, a
                            // response tableID of 2 activates entry 1 and prices page 3. A tableID
                            // of 3 activates the last entry and hides the add button's parent.
                            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = res.newGem;
                            skillPageList[(int)res.tableID - 1].gameObject.SetActive(true);
                            if ((int)res.tableID < skillPageList.Count)
                            {
                                TextPrice.text = SGConfigManager.configSkillPage.GetConfigByID((int)res.tableID + 1).price + string.Empty;
                                gemCost = SGConfigManager.configSkillPage.GetConfigByID((int)res.tableID + 1).price;
                            }
                            
                            ButtonAddPage.transform.parent.gameObject.SetActive((int)res.tableID < skillPageList.Count);
                        }
                        else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_GEM)
                        {
                            UIManager.ShowMessage("Not Enough Gem", "Error");
                        }
                        else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_COIN)
                        {
                            UIManager.ShowMessage("Not Enough Coin", "Error");
                        }
                    }
                });
                break;
            }
        }
    }

    void CheckFull()
    {
        int pageCount = Singleton<SGPlayersManager>.Instance.PlayerMe.ListPlayerSkills.Count;
        // The add button's parent is hidden once the owned page count reaches the list size.
        ButtonAddPage.transform.parent.gameObject.SetActive(pageCount < skillPageList.Count);
    }

    public void SetPageState(int id, bool isActive)
    {
        int index = isActive ? 1 : 0;
        skillPageList[id - 1].TextPageID.color = stateColors[index];
    }
}
