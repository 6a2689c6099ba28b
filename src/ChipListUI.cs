/*
 * Runs a garage screen where the player views chips, equips them to one car and upgrades them.
 * LoadChipData builds a pool of ChipUI items from the player's chip inventory, one item per chip
 * ID. LoadCarChip then matches the chosen car's saved chips against that pool and places them into
 * the slot UIs. Selecting, equipping and removing chips changes only local lists until Apply sends
 * the three per-type ID lists to the server. The tab toggle sets TabType, which decides which
 * chips stay visible and which slot Equip and Remove act on.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using RALNEREX.SFS2X;
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using System;
using UnityEngine.UI;
using ChipType = TypeChip;


public class ChipListUI : MonoBehaviour
{

    /// <summary>
    /// The rarity color arrays are indexed by ChipRarity, so they need an entry for every rarity
    /// value a chip can carry.
    /// </summary>
    [Header("Data")]
    public Color[] ChipNameRarityColors;
    public Color[] BorderChipColor;

    /// <summary>
    /// Each icon array is indexed by rarity. GetIconListByType picks which array is used.
    /// </summary>
    public Sprite[] WeaponChipIcons;
    public Sprite[] BodyChipIcons;
    public Sprite[] SpecialChipIcons;

    [Header("Chip List")]
    public GameObject prefabObj;

    public Transform selector;
    public ChipDetailUI detailUI;

    /// <summary>
    /// A pool of chip items under contentChipsParent. LoadChipData keeps at most one item per chip
    /// ID in it, and GetOrCreateNewChipItem reuses its inactive entries.
    /// </summary>
    public List<ChipUI> ListChipItem;
    /// <summary>
    /// Chips equipped on tempCarID, including local Equip and Remove changes not yet applied.
    /// </summary>
    public List<ChipUI> ListEquippedChip = new List<ChipUI>();

    [Header("Chip Menu UI")]
	public UpgradeUI upgradeUI;

    /// <summary>
    /// Slot UIs are looked up by chip type value. The loops that sweep all slots start at index 1,
    /// so entry 0 is left out of them.
    /// </summary>
    public SlotChipUI[] EquipSlots;
    public ToggleGroup toggleChipSelect;
    public ToggleGroup toggleTabEquipment;
    public Transform contentChipsParent;

    [Header("Chip Menu Buttons")]
    public Button ButtonRemove;
    public Button ButtonUpgrade;
    public Button ButtonEquip;
    public Button ButtonApply;
	public Button ButtonUpgradePopup;

    [Header("Car Info")]
    public Image carAvatar;
    public Image carInfo;
    public Text carName;
    /// <summary>
    /// Index of the car shown. LoadNextCarInfo wraps it within 0 to 9.
    /// </summary>
    public int tempCarID;
	public Text lbScrapValue;
	public static Action OnEquipChip;

	/// <summary>
	/// Static, so every instance shares the last chip chosen. Equip and the upgrade paths act on
	/// it.
	/// </summary>
	public static ChipUI selectedChipUI;

    private string TabName;
    private int TabType;

    /// <summary>
    /// SaveCarChipToList rebuilds these from ListEquippedChip. Apply sends them as the request
    /// payload.
    /// </summary>
    private List<int> listArmorChipID = new List<int>();
    private List<int> listWeaponChipID = new List<int>();
    private List<int> listSpecialChipID = new List<int>();
	private CarChipDetail carChipDetail;

    /// <summary>
    /// Running the tab handler here makes the visible chips and TabType match whichever tab toggle
    /// is active when the screen opens.
    /// </summary>
    void OnEnable() {
        UpdateScrap();
        InventoryUI.isInventory = false;
        OnClickedToggleEquipment();
    }

    void Start()
    {
		// The handler is removed before it is added, so the static event holds at most one
		// subscription of it from this instance.
		ChipUI.OnChipItemSelected -= OnChipSelect;
		ChipUI.OnChipItemSelected += OnChipSelect;
	}

    void OnDestroy()
    {
        ChipUI.OnChipItemSelected -= OnChipSelect;
    }

    /// <summary>
    /// Reloads only the car picture and equipped chips. ListChipItem is not rebuilt, so it works on
    /// items an earlier LoadChipData already created.
    /// </summary>
    public void InitData()
    {
        LoadCarInfo();
        LoadCarChip();
        // The null check avoids invoking a delegate nobody has subscribed to.
        if (TotalBonusUI.OnChipChanged != null)
        {
            TotalBonusUI.OnChipChanged.Invoke();
        }
        HideChipsByType();
        DisableAllButtons();
    }
    
    /// <summary>
    /// LoadChipData has to run before LoadCarChip, because LoadCarChip finds equipped chips by
    /// searching ListChipItem.
    /// </summary>
    public void UpdateChipMenuUI()
    {
		UpdateScrap();
		LoadChipData();
        LoadCarChip();
        if (TotalBonusUI.OnChipChanged != null)
        {
            TotalBonusUI.OnChipChanged.Invoke();
        }
        HideChipsByType();
        DisableAllButtons();
    }

    public void UpdateScrap()
    {
		if (SGPlayersManager.Instance.PlayerMe != null)
		{
			lbScrapValue.text = SGPlayersManager.Instance.PlayerMe.Property.Scrap + string.Empty;
		}
    }

    #region Chips list

    /// <summary>
    /// Rebuilds the pool from the inventory map of chip ID to level, reusing inactive items before
    /// instantiating new ones.
    /// </summary>
    public void LoadChipData()
    {
        if (SGPlayersManager.Instance.PlayerMe != null)
        {
            // Deactivating every item first lets GetOrCreateNewChipItem reuse them. Any still
            // inactive after the loop are pruned below.
            for (int i = 0; i < ListChipItem.Count; i++)
            {
                ListChipItem[i].gameObject.SetActive(false);
            }

			if (SGPlayersManager.Instance.PlayerMe.InventoryChip.listChips.Count > 0) {
				InventoryChipModel inventoryChip = SGPlayersManager.Instance.PlayerMe.InventoryChip;
				foreach (KeyValuePair<int,int> chip in inventoryChip.listChips) {
					ChipUI chipItem = GetOrCreateNewChipItem ();
					chipItem.ChipData = new ConfigChipRecord ().GetChipRecordByID (chip.Key);
					chipItem.ChipLevel = chip.Value;
					chipItem.IsLocked = false;

					// An out-of-range rarity throws here, since it indexes the color arrays
					// directly.
					chipItem.TextChipName.color = ChipNameRarityColors [chipItem.ChipRarity];

					chipItem.HeaderBorder.color = BorderChipColor [chipItem.ChipRarity];
					chipItem.FooterBorder.color = BorderChipColor [chipItem.ChipRarity];
					chipItem.Border.color = BorderChipColor [chipItem.ChipRarity];

					chipItem.transform.SetParent (contentChipsParent);
					chipItem.transform.localScale = Vector3.one;

					//Keep the newest chip information if it exits 
					for (int i = ListChipItem.Count - 1; i >= 0; i--) {
						if (ListChipItem[i].ChipID == chipItem.ChipID) {
							ListChipItem.RemoveAt(i);
						}
					}
					// A reused item now carries the new ChipID, so the loop above also removes
					// that item's own entry. Adding it here at the end leaves exactly one entry
					// per ID.
					ListChipItem.Add(chipItem);
				}
			}
			// Items left inactive were not reused for any owned chip and are dropped from the list.
			for (int i = ListChipItem.Count - 1; i >= 0; i--) {
				if (!ListChipItem[i].gameObject.activeSelf) {
					Destroy(ListChipItem[i].gameObject);
					ListChipItem.RemoveAt(i);
				}
			}
        }
    }


    /// <summary>
    /// Empties slots 1 and up, then refills them from the saved setup of tempCarID. A car with no
    /// saved entry returns with empty slots.
    /// </summary>
    public void LoadCarChip()
    {
        ListEquippedChip.Clear();
        int i;
        for (i = 1; i < EquipSlots.Length; i++)
        {
            EquipSlots[i].RemoveAllSlot();
        }
		if (!SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip.ContainsKey(tempCarID)) {
			return;
		}
		CarChipDetail carChipDetail = SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip[tempCarID];
		ListEquippedChip = LoadChipFromDictionary(carChipDetail.GetEquippedChips());
		for	(int i1 = 0; i1 < ListEquippedChip.Count; i1++)
		{
			// Each chip is passed to every slot UI from index 1 on. EquipChipToEmptySlot decides
			// which slot takes it.
			for (int i2 = 1; i2 < EquipSlots.Length; i2++)
			{
				EquipSlots[i2].EquipChipToEmptySlot(ListEquippedChip[i1]);
			}
			// Equipped chips are hidden from the pool list while they sit in slots.
			ListEquippedChip[i1].gameObject.SetActive(false);
		}
        SaveCarChipToList();
    }


	/// <summary>
	/// Returns the live list, so callers share ListEquippedChip.
	/// </summary>
	public List<ChipUI> tempCarChip()
	{
		return ListEquippedChip;
	}
    /// <summary>
    /// Sorts equipped chip IDs by type into the three request lists. Chips of any other type are
    /// left out of all three.
    /// </summary>
    public void SaveCarChipToList()
    {
        listArmorChipID.Clear();
        listWeaponChipID.Clear();
        listSpecialChipID.Clear();
        for (int i = 0; i < ListEquippedChip.Count; i++)
        {
            int chipId = ListEquippedChip[i].ChipData.id;
            if (ListEquippedChip[i].ChipData.type == (int)ChipType.ArmorChip)
            {
                listArmorChipID.Add(chipId);
            }
            if (ListEquippedChip[i].ChipData.type == (int)ChipType.WeaponChip)
            {
                listWeaponChipID.Add(chipId);
            }
            if (ListEquippedChip[i].ChipData.type == (int)ChipType.SpecialChip)
            {
                listSpecialChipID.Add(chipId);
            }
        }
    }
    #endregion

    #region  Car Info
    /// <summary>
    /// Finds the car record by id and sets the two sprites from icon-name suffixes. If no record
    /// matches, the previous car's images and name stay.
    /// </summary>
    private void LoadCarInfo()
    {
        List<ConfigCharacterRecord> allCar = SGConfigManager.configCharacter.GetAllChars();
        for (int i = 0; i < allCar.Count; i++)
        {
            if (allCar[i].id == tempCarID)
            {
                carAvatar.sprite = SpriteRepository.GetCharacterSprite ( allCar[i].characterIcon+"_ranking");
                carInfo.sprite = SpriteRepository.GetCharacterSprite(allCar[i].characterIcon + "_info");
                carName.text = allCar[i].characterName;
                return;
            }
        }
    }
    #endregion

    #region Utilities

    /// <summary>
    /// Only the keys, which are chip IDs, are used; the level values are ignored. IDs with no item
    /// in ListChipItem are skipped, and the Contains check stops one item from being added twice.
    /// </summary>
    public List<ChipUI> LoadChipFromDictionary(Dictionary<int, int> listChip)
    {
        List<ChipUI> list = new List<ChipUI>();
        foreach (KeyValuePair<int, int> pair in listChip)
        {
            for (int i2 = 0; i2 < ListChipItem.Count; i2++)
            {
                if (ListChipItem[i2].ChipID == pair.Key && !list.Contains(ListChipItem[i2]))
                {
                    list.Add(ListChipItem[i2]);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Clears the toggles, then selects the first pool item with this ID. With no match,
    /// selectedChipUI keeps its old value.
    /// </summary>
    public void SetSelectChip(int chipID)
    {
        toggleChipSelect.SetAllTogglesOff();
        for (int i = 0; i < ListChipItem.Count; i++)
        {
            var chip = ListChipItem[i];

            if (chip.ChipID == chipID)
            {
                selectedChipUI = chip;
                return;
            }
        }
    }

    /// <summary>
    /// Also clears the detail panel and switches off every slot toggle from index 1 on.
    /// </summary>
    public void DisableAllButtons()
    {
        toggleChipSelect.SetAllTogglesOff();
        ButtonEquip.interactable = false;
        ButtonUpgrade.interactable = false;
        ButtonApply.interactable = false;
        ButtonRemove.gameObject.SetActive(false);

        detailUI.ShowChipDetail(string.Empty, string.Empty, false);
        for (int i = 1; i < EquipSlots.Length; i++)
        {
            for (int j = 0; j < EquipSlots[i].ToggleSlots.Length; j++)
            {
                EquipSlots[i].ToggleSlots[j].isOn = false;
            }
        }
    }

    /// <summary>
    /// Parenting the selector to the item makes it follow the item as the list scrolls.
    /// </summary>
    public void OnChipSelect(ChipUI chip, bool showSelector)
    {
        if (showSelector)
        {
            selector.position=chip.transform.position;
            selector.SetParent(chip.transform);
            selector.gameObject.SetActive(true);
        }


        selectedChipUI = chip;
		bool playerCanEquip = (chip.ChipRequireLevel <= SGPlayersManager.Instance.PlayerMe.Property.Level);
		// Equip needs the level requirement met and a free slot for the chip's own type, which may
		// differ from TabType.
		ButtonEquip.interactable = playerCanEquip && EquipSlots[chip.ChipType].hasEmptySlot();
		// With 5 upgrade records, levels 1 to 5 can upgrade and level 6 is the maximum. This
		// matches the Count + 1 check in RequestUpgrade.
		ButtonUpgrade.interactable = chip.ChipLevel <= SGConfigManager.configUpgradeChip.Records.Count;
        ButtonRemove.gameObject.SetActive(false);

        if (EquipSlots[TabType].isChipEquipped(chip))
        {
            ButtonRemove.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the first inactive pool item after activating it. If none is free, it creates a new
    /// instance that is neither parented nor added to ListChipItem, so the caller must do both, as
    /// LoadChipData does.
    /// </summary>
    public ChipUI GetOrCreateNewChipItem()
    {
        for (int i = 0; i < ListChipItem.Count; i++)
        {
            if (!ListChipItem[i].gameObject.activeSelf)
            {
                ListChipItem[i].gameObject.SetActive(true);
                return ListChipItem[i];
            }
        }
        GameObject newObj = Instantiate<GameObject>(prefabObj);
        newObj.SetActive(true);
        return newObj.GetComponent<ChipUI>();
    }


    /// <summary>
    /// Armor and any unknown type both fall back to the body icons.
    /// </summary>
    public Sprite[] GetIconListByType(int chip_type)
    {
        switch (chip_type)
        {
            case (int)ChipType.WeaponChip:
                return WeaponChipIcons;
            case (int)ChipType.SpecialChip:
                return SpecialChipIcons;
            default:
                return BodyChipIcons;
        }
    }

    public Sprite GetIconByTypeAndRarity(int chip_type, int rarity)
    {
        Sprite[] iconList = GetIconListByType(chip_type);
        return iconList[rarity];
    }

    #endregion

    #region ButtonActions

    /// <summary>
    /// The tab is chosen by the active toggle's GameObject name. A name outside the three cases
    /// leaves TabType unchanged.
    /// </summary>
    public void OnClickedToggleEquipment()
    {
        selector.gameObject.SetActive(false);
        TabName =toggleTabEquipment.ActiveToggles().FirstOrDefault().name;
        switch (TabName)
        {
            case "Body":
                TabType = (int)ChipType.ArmorChip;
                break;
            case "Weapon":
                TabType = (int)ChipType.WeaponChip;
                break;
            case "Special":
                TabType = (int)ChipType.SpecialChip;
                break;
        }
        HideChipsByType();
		// DisableAllButtons switches Apply off. Restoring it keeps a pending unapplied change
		// flagged across tab switches.
		bool savedButtonState = ButtonApply.interactable;
        DisableAllButtons();
		ButtonApply.interactable = savedButtonState;
    }

    /// <summary>
    /// Apply being interactable marks unsaved changes. Answering No still moves on, and InitData
    /// then reloads the next car from player data, which drops the local edits. On Yes, the Apply
    /// request reads tempCarID before LoadNextCarInfo changes it, so the current car is the one
    /// sent.
    /// </summary>
    public void OnClickedViewNextCarInfo(int _num)
    {
        if (ButtonApply.interactable)
        {
			UIManager.ShowMessage( "Do you want to save ?","Confirm", MessageBox.Buttons.YesNo,(MessageBox.DialogResult call)=>{
				if (call == MessageBox.DialogResult.Yes) {
					OnClickedActionButton ("Apply");
				}
				LoadNextCarInfo(_num);
				return true;
			});
        }
        else
        {
            LoadNextCarInfo(_num);
        }
    }

	/// <summary>
	/// Example: 9 + 1 gives 10, which wraps to 0, and 0 - 1 gives -1, which wraps to 9. A step of
	/// more than one does not keep the remainder: 8 + 3 gives 11, which becomes 0.
	/// </summary>
	public void LoadNextCarInfo(int _num){
		tempCarID += _num;
		if (tempCarID > 9)
		{
			tempCarID = 0;
		}
		else if (tempCarID < 0)
		{
			tempCarID = 9;
		}
		InitData();
	}

    /// <summary>
    /// Hides the selector, then dispatches on the button name. Names outside the listed cases do
    /// nothing.
    /// </summary>
    public void OnClickedActionButton(string buttonName)
    {
        selector.gameObject.SetActive(false);

        switch (buttonName)
        {
            case "Apply"://Server
                RequestEquipChip(tempCarID, listArmorChipID, listWeaponChipID, listSpecialChipID);
                break;
            case "Equip":
                EquipChip();
                // Equip and Remove change only local state. Enabling Apply lets the player send
                // the result to the server.
                ShowBonusBeforeApply();
                ButtonApply.interactable = true;
                break;
            case "Remove":
                RemoveChip();
                ShowBonusBeforeApply();
                ButtonApply.interactable = true;
                break;
            case "Upgrade":
                OnShowInforUpgradeChip(selectedChipUI);
                ButtonUpgradePopup.interactable = true;
				// Resets the popup label, which RequestUpgrade may have set to MAX for an earlier
				// chip.
				ButtonUpgradePopup.transform.GetChild (0).GetComponent<Text> ().text = "UPGRADE";
                break;
            case "ConfirmUpgrade":
                RequestUpgrade(selectedChipUI.ChipData.id);
                break;
        }
    }

    /// <summary>
    /// Builds a preview map of chip ID to level for the bonus panel. Dictionary.Add depends on
    /// there being one item per chip ID, which LoadChipData keeps.
    /// </summary>
    private void ShowBonusBeforeApply()
    {
        Dictionary<int, int> tempTotalBonus = new Dictionary<int, int>();
        for (int i = 0; i < ListEquippedChip.Count; i++)
        {
            tempTotalBonus.Add(ListEquippedChip[i].ChipID, ListEquippedChip[i].ChipLevel);
        }
        if (TotalBonusUI.OnChipEquip != null)
        {
            TotalBonusUI.OnChipEquip.Invoke(tempTotalBonus);
        }
    }

    /// <summary>
    /// Puts the selected chip into the slot of the current tab. The chip list only shows chips of
    /// that tab's type, so the two normally agree.
    /// </summary>
    private void EquipChip()
    {
        selectedChipUI.gameObject.SetActive(false);

        EquipSlots[TabType].EquipChipToEmptySlot(selectedChipUI);

        if (!ListEquippedChip.Contains(selectedChipUI))
        {
            ListEquippedChip.Add(selectedChipUI);
        }
        SaveCarChipToList();
		
        ButtonEquip.interactable = false;
        ButtonRemove.gameObject.SetActive(false);
        ButtonUpgrade.interactable = false;
    }

    /// <summary>
    /// Takes the chip selected in the current tab's slot and drops the first equipped entry with
    /// the same ID. HideChipsByType then shows that item in the list again, because it is no longer
    /// equipped.
    /// </summary>
    void RemoveChip()
    {
        ChipUI tempChip = EquipSlots[TabType].GetSelectedChip();
        for (int i = 0; i < ListEquippedChip.Count; i++)
        {
            if (ListEquippedChip[i].ChipID == tempChip.ChipID)
            {
                ListEquippedChip.RemoveAt(i);
                break;
            }
        }

        EquipSlots[TabType].RemoveChip();
        SaveCarChipToList();
        HideChipsByType();
        ButtonEquip.interactable = false;
        ButtonUpgrade.interactable = false;
        ButtonRemove.gameObject.SetActive(false);
    }

    private void ShowAllChips()
    {
        for (int i = 0; i < contentChipsParent.childCount; i++)
        {
            contentChipsParent.GetChild(i).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Resets the scroll content to its start. An item stays visible only if it matches the tab's
    /// type, is not in that tab's slot and is equippable.
    /// </summary>
    private void HideChipsByType()
    {
        contentChipsParent.localPosition = Vector3.zero;

        for (int i = 0; i < ListChipItem.Count; i++)
        {
            ListChipItem[i].gameObject.SetActive(ListChipItem[i].ChipType == TabType  && !EquipSlots[TabType].isChipEquipped(ListChipItem[i]) && ListChipItem[i].isEquippable);
        }
    }
    #endregion

    #region Server Request
    /// <summary>
    /// Only the Completed state is handled. On success the buttons reset and the inventory screen
    /// and bonus totals refresh. Any error code reloads the car through InitData.
    /// </summary>
    private void RequestEquipChip(int _carID, List<int> _listBodyChips, List<int> _listWeaponChips, List<int> _listSpecificChips)
    {
        UIManager.ShowLoading();
        OverloadSFS.Instance.Request<EquipChipResponse>(new EquipChipRequest(_carID, _listBodyChips, _listWeaponChips, _listSpecificChips), (res, state, unit) =>
            {
                if (state == SGSFRequestUnit.State.Completed)
                {
                    UIManager.HideLoading();
                    if ((int)res.ErrorCode == 0)
                    {
						DisableAllButtons();
						ButtonApply.interactable = false;
						InventoryUI.Instance.LoadChipData ();

						if (TotalBonusUI.OnChipChanged != null)
						{
							TotalBonusUI.OnChipChanged.Invoke();
						}
                    }
                    else
                    {
						UIManager.ShowMessage("Network error! Error code: " + res.ErrorCode);
                        // When the server refuses, the shown car is reloaded from its last saved
                        // setup.
                        InitData();
                    }
                }
            }, null, 15);
    }

    /// <summary>
    /// On success the server's level, scrap and coin values replace the local ones. The upgrade
    /// popup and detail panel are then redrawn for the selected chip.
    /// </summary>
    private void RequestUpgrade(int chipID)
    {
        UIManager.ShowLoading();
		OverloadSFS.Instance.Request<UpgradeChipResponse>(new UpgradeChipRequest(chipID), (res, state, unit) =>
            {
                if (state == SGSFRequestUnit.State.Completed)
                {
                    UIManager.HideLoading();
                    if ((int)res.ErrorCode == 0)
                    {
                        selectedChipUI.ChipLevel = res.chipLevel;
						lbScrapValue.text = res.userScrap+string.Empty;
						GarageSceneController.Instance.playerPropComp.lbCoin.text = res.userCoin+string.Empty;
                        OnShowInforUpgradeChip(selectedChipUI);
                        detailUI.ShowChipDetail(selectedChipUI.ChipName,selectedChipUI.GetAttributeDetail(), true);

						if (TotalBonusUI.OnChipChanged != null)
						{
							TotalBonusUI.OnChipChanged.Invoke();
						}

						// Reaching Count + 1 means the maximum level. With 5 records, level 6
						// disables both upgrade buttons and labels the popup MAX.
						if (selectedChipUI.ChipLevel == SGConfigManager.configUpgradeChip.Records.Count + 1)
						{
							ButtonUpgrade.interactable = false; 
							ButtonUpgradePopup.interactable = false;
							ButtonUpgradePopup.transform.GetChild (0).GetComponent<Text> ().text = "MAX";
						}

						// Copies the new level onto the pool item with the same ID, stopping at
						// the first match.
						for (int i = 0; i < ListChipItem.Count; i++)
						{
							if (ListChipItem [i].ChipID == selectedChipUI.ChipID) {
								ListChipItem [i].ChipLevel = selectedChipUI.ChipLevel;
								break;
							}
						}
                    }
					else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_SCRAP)
					{
						UIManager.ShowMessage("Not Enough Scrap");
					}
                    else
                    {
						UIManager.ShowMessage("Network error! Error code: " + res.ErrorCode);
                    }
                }
            }, null, 15);
    }
    #endregion

    #region
	/// <summary>
	/// Fills the upgrade popup with the chip's icon, name, rarity color and current level, then
	/// lets UpgradeUI work out the values.
	/// </summary>
	void OnShowInforUpgradeChip(ChipUI tempChipUI)
	{
		upgradeUI.chipIcon.sprite = tempChipUI.ImgChipIcon.sprite;
		upgradeUI.chipName.text = tempChipUI.ChipName;
		upgradeUI.chipName.color = ChipNameRarityColors [tempChipUI.ChipRarity];

		upgradeUI.ChipLevel = tempChipUI.ChipLevel;
		upgradeUI.GetValueChipByRarity(tempChipUI);

	}

	private string GetAttributeDetail(ChipUI chipUI)
	{
		string attributeDetail = string.Empty;
		int tempChipLevel = 0;

		ConfigChipAttributeRecord tempChipAttribute;

		string[] attributes = chipUI.ChipData.idAttribute.Split(new char[] { ';' });
        string[] values = chipUI.ChipData.GetChipValueByLevel(chipUI.ChipLevel).Split(new char[] { ';' });
        if (chipUI.ChipLevel <= SGConfigManager.configUpgradeChip.Records.Count)
        {
            tempChipLevel = chipUI.ChipLevel;
            tempChipLevel++;
        }

        string[] newValues = chipUI.ChipData.GetChipValueByLevel(tempChipLevel).Split(new char[] { ';' });
        for (int i = 0; i < attributes.Length; i++)
		{
			tempChipAttribute = GetChipAttributeByID(int.Parse(attributes[i]));
			float tempValue;
            float newValue = float.Parse(newValues[i]);

            if (float.TryParse(values[i], out tempValue))
			{
                if (chipUI.ChipLevel <= SGConfigManager.configUpgradeChip.Records.Count)
                {
                    if (tempValue > 0)
                    {
                        attributeDetail += "<color=#00FF01FF>" + string.Format(tempChipAttribute.pros, tempValue) + 
                            " =></color><color=#DFE104FF> (" + newValue + ")</color>\n";
                    }
                    else
                    {
                        attributeDetail += "<color=#FF0000FF>" + string.Format(tempChipAttribute.cons, tempValue) +
                            "=></color><color=#DFE104FF> (" + newValue + ")</color>\n";
                    }
                }
                else
                {
                    if (tempValue > 0)
                    {
                        attributeDetail += "<color=#00FF01FF>" + string.Format(tempChipAttribute.pros, tempValue) + "</color>\n";
                    }
                    else
                    {
                        attributeDetail += "<color=#FF0000FF>" + string.Format(tempChipAttribute.cons, tempValue) + "</color>\n";
                    }
                }
			}
		}
		return attributeDetail;
	}

	ConfigChipAttributeRecord GetChipAttributeByID(int id)
	{
		return SGConfigManager.configChipAttribute.GetChipByID(id);
	}
	#endregion
}
