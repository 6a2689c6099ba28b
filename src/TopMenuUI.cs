/*
 * Top menu bar. It shows a badge with the player's remaining loot boxes and markers for a free
 * box. Menu changes raised through its static MenuChanged are forwarded to
 * CustomButtonToggleUI.MenuChanged, but first it checks whether the chip or skill screen has
 * unapplied changes and asks whether to save them. Listeners are attached in Start when a player
 * exists and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopMenuUI : MonoBehaviour
{
    /// <summary>
    /// This is a static event shared by every instance, so each instance removes its own handler
    /// when destroyed.
    /// </summary>
    public static System.Action<int> MenuChanged;
    public ChipListUI chipMenuUI;
    public SkillTreeUI skillUI;

    [Header("Noti")]
    public Text TextNotiKubik;
    public GameObject objNotiFreeKubikInShop;
    public GameObject objNotiFreeKubikOnTopMenu;

    private void Start()
    {
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            // Removing before adding attaches this object's handlers only once.
            RemoveListeners();
            AddListeners();
            OnBoxCountChanged();
        }
    }

    private void OnEnable()
    {
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            OnBoxCountChanged();
            OnHaveFreeBox();
        }
    }

    private void OnHaveFreeBox()
    {
        // The free-box markers show when the free-box reset time is earlier than the stored login
        // time.
        objNotiFreeKubikInShop.SetActive(Singleton<SGPlayersManager>.Instance.PlayerMe.Property.TimeResetFreeLootBox < Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurrentLoginAtForBoostItem);
        objNotiFreeKubikOnTopMenu.SetActive(Singleton<SGPlayersManager>.Instance.PlayerMe.Property.TimeResetFreeLootBox < Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurrentLoginAtForBoostItem);
    }

    private void OnDestroy()
    {
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            RemoveListeners();
        }

        // Unsubscribed again outside the player check, because MenuChanged does not depend on a
        // loaded player.
        MenuChanged -= OnMenuChanged;
    }

    private void AddListeners()
    {
        MenuChanged += OnMenuChanged;
        Singleton<SGPlayersManager>.Instance.PlayerMe.Property.lootCommonChanged += OnBoxCountChanged;
        Singleton<SGPlayersManager>.Instance.PlayerMe.Property.lootRareChanged += OnBoxCountChanged;
        Singleton<SGPlayersManager>.Instance.PlayerMe.Property.lootLevelUpChanged += OnBoxCountChanged;
    }

    private void RemoveListeners()
    {
        MenuChanged -= OnMenuChanged;
        Singleton<SGPlayersManager>.Instance.PlayerMe.Property.lootCommonChanged -= OnBoxCountChanged;
        Singleton<SGPlayersManager>.Instance.PlayerMe.Property.lootRareChanged -= OnBoxCountChanged;
        Singleton<SGPlayersManager>.Instance.PlayerMe.Property.lootLevelUpChanged -= OnBoxCountChanged;
    }

    /// <summary>
    /// The default parameter lets the same method handle the int-carrying loot events and direct
    /// calls. The count argument is ignored, the total is read from the player, and the badge
    /// parent hides at zero.
    /// </summary>
    private void OnBoxCountChanged(int count = 0)
    {
        TextNotiKubik.transform.parent.gameObject.SetActive(Singleton<SGPlayersManager>.Instance.PlayerMe.GetAllBoxRemain() > 0);
        TextNotiKubik.text = Singleton<SGPlayersManager>.Instance.PlayerMe.GetAllBoxRemain() + "";
    }

    public void OnMenuChanged(int menuIndex)
    {
        // dang o ui chip va click vao nut khac
        if (chipMenuUI.gameObject.activeSelf && chipMenuUI.ButtonApply.interactable)
        {
            UIManager.ShowMessage("Do you want to save your changes?", "Equip Chip", MessageBox.Buttons.YesNo, callback =>
            {
                if (callback == MessageBox.DialogResult.Yes)
                {
                    chipMenuUI.OnClickedActionButton("Apply");
                }

                // The menu switches after either answer. On No, the chip screen's edits are left
                // as they are.
                CustomButtonToggleUI.MenuChanged.Invoke(menuIndex);
                return true;
            });
        }
        else if (skillUI.gameObject.activeInHierarchy && skillUI.ButtonApply.interactable)
        {
            UIManager.ShowMessage("Do you want to save your changes?", "Skill", MessageBox.Buttons.YesNo, callback =>
            {
                if (callback == MessageBox.DialogResult.Yes)
                {
                    skillUI.OnButtonApplyClicked();
                }

                // Answering No reloads the learned skills for the current table and disables Apply
                // and Add, so the discarded edits are no longer offered.
                if (callback == MessageBox.DialogResult.No)
                {
                    skillUI.GetLearnedSkillData(skillUI.PageList.tableID);
                    skillUI.ButtonApply.interactable = false;
                    skillUI.ButtonAdd.interactable = false;
                }
                CustomButtonToggleUI.MenuChanged.Invoke(menuIndex);
                return true;
            });
        }
        else
        {
            CustomButtonToggleUI.MenuChanged.Invoke(menuIndex);
        }
    }
}
