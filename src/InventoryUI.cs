/*
 * Runs the chip inventory screen. It builds one ChipUI card for each common, rare and epic config
 * record, then unlocks the chips the player owns at their saved level and flags the chips equipped
 * on any car. Cards move between ListChipItem (shown) and ListFilteredChipItem (hidden by the
 * class dropdown or the hide-locked toggle). LoadChipData first returns every filtered card to
 * ListChipItem, so rebuilds and reuse see all cards. Selecting a chip fills the upgrade panel, and
 * action strings from buttons lead to upgrade, break, equip or direct-purchase flows. Server
 * replies update the scrap and coin labels and the chip state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using RALNEREX.SFS2X.Network;
using UnityEngine;
using UnityEngine.UI;

public class InventoryUI : MonoBehaviour
{
    public static System.Action<int> CheckChipEquipable;
    /// <summary>
    /// Raised at the end of CheckAnyEquippableChipByClass with the car id and the same bool that
    /// method returns.
    /// </summary>
    public static System.Action<int, bool> CheckAnyEquippableChipByClassResult;
    /// <summary>
    /// Raised at the end of CheckAnyEquippableChipByType with the car id, the chip type and the
    /// bool result.
    /// </summary>
    public static System.Action<int, int, bool> CheckAnyEquippableChipByTypeResult;

    private const int MAX_LEVEL_CHIP = 10;
    /// <summary>
    /// Assigned in Awake, so other scripts can reach the live screen through this static field.
    /// </summary>
    public static InventoryUI Instance;
    /// <summary>
    /// True only while this component is enabled. OnSelectedChip opens the upgrade panel only while
    /// it is set.
    /// </summary>
    [HideInInspector] public static bool isInventory = true;

    /// <summary>
    /// Type of the last selected chip, read by the "EquipChip" action. It starts at 2, so before
    /// any selection the weapon info button is the one invoked.
    /// </summary>
    private int selectedChipType = 2;

    [Header("List Data")]
    public Color[] ChipNameRarityColors;
    /// <summary>
    /// These arrays are also indexed by ChipRarity and need the same length guarantee.
    /// </summary>
    public Color[] ChipBorderColors, ChipBackgroundColor, ChipLightRay;
    public Sprite[] ChipFlare, WeaponChipIcons, BodyChipIcons, SpecialChipIcons;

    [Header("Text")]
    public Text TextNotiKubik;
    public Text lbScrapValue;

    [Header("GameObject")]
    public GameObject NotiUpgradeObj;
    public GameObject NotiSideUpgradeObj;
    public GameObject prefabObj, contentChipsParent, popupBreakChip;

    [Header("Button")]
    public Button buttonUpgradePopUp, buttonWeaponChipInfo, buttonBodyChipInfo, buttonSpecialChipInfo;

    [Header("Others")]
    public ChipListUI chipListUI;
    public UpgradeUI upgradeUI;
    public BreakChipUI breakChipUI;
    public Dropdown chipClassDropDown;
    public Toggle toggleHideLockedChip;

    /// <summary>
    /// Holds the shown cards and is also the reuse pool. A card is in either this list or
    /// ListFilteredChipItem, never both.
    /// </summary>
    private List<ChipUI> ListChipItem = new List<ChipUI>();
    private List<ChipUI> ListFilteredChipItem = new List<ChipUI>();
    /// <summary>
    /// Cards equipped on any car. LoadCarChip rebuilds it from the player's car chip data.
    /// </summary>
    private List<ChipUI> ListEquippedChip = new List<ChipUI>();

    void Awake()
    {
        Instance = GetComponent<InventoryUI>();
    }

    void OnEnable()
    {
        // PlayerMe can be null, for example before player data exists. The scrap label and box
        // badge are then left unchanged.
        if (SGPlayersManager.Instance.PlayerMe != null)
        {
            lbScrapValue.text = SGPlayersManager.Instance.PlayerMe.Property.Scrap + "";
            OnBoxCountChanged();
        }
        isInventory = true;
        LoadChipData();
        // Value 0 means "all classes" in FilterChip.
        chipClassDropDown.value = 0;
    }

    void OnDisable()
    {
        isInventory = false;
    }

    void Start()
    {
        // Removing first keeps a handler from being subscribed twice. Removing an unsubscribed
        // delegate does nothing.
        RemoveListeners();
        AddListeners();
        if (SGPlayersManager.Instance.PlayerMe != null)
        {
            OnBoxCountChanged();
        }
    }

    void OnDestroy()
    {
        // ChipUI's events are static, so without this they would keep calling into a destroyed
        // object.
        RemoveListeners();
    }

    /// <summary>
    /// The count argument is ignored. It exists only to match the loot-change event signature. The
    /// badge's parent is hidden when no boxes remain.
    /// </summary>
    void OnBoxCountChanged(int count = 0)
    {
        TextNotiKubik.transform.parent.gameObject.SetActive(SGPlayersManager.Instance.PlayerMe.GetAllBoxRemain() > 0);
        TextNotiKubik.text = SGPlayersManager.Instance.PlayerMe.GetAllBoxRemain() + "";
    }

    /// <summary>
    /// The upgrade panel is filled from ChipListUI.selectedChipUI, not from the chipUI argument.
    /// Only the chip type is taken from the argument.
    /// </summary>
    void OnSelectedChip(ChipUI chipUI, bool showSelector)
    {
        selectedChipType = chipUI.ChipType;
        if (isInventory)
        {
            buttonUpgradePopUp.interactable = true;
            buttonUpgradePopUp.transform.GetChild(0).GetComponent<Text>().text = "Upgrade";
            OnShowInforUpgradeChip(ChipListUI.selectedChipUI);
            upgradeUI.gameObject.SetActive(true);
        }
    }

    void OnDeSelectedChip()
    {
    }

    /// <summary>
    /// Colours come from the rarity arrays. Costs, attributes and button wiring are delegated to
    /// upgradeUI.
    /// </summary>
    void OnShowInforUpgradeChip(ChipUI tempChipUI)
    {
        upgradeUI.chipIcon.sprite = tempChipUI.ImgChipIcon.sprite;
        upgradeUI.chipName.text = tempChipUI.ChipName;
        upgradeUI.chipName.color = ChipNameRarityColors[tempChipUI.ChipRarity];
        upgradeUI.headerImage.color = ChipBorderColors[tempChipUI.ChipRarity];
        upgradeUI.footerImage.color = ChipBorderColors[tempChipUI.ChipRarity];
        upgradeUI.chipLightray.color = ChipLightRay[tempChipUI.ChipRarity];
        upgradeUI.chipLightray2.color = ChipLightRay[tempChipUI.ChipRarity];
        upgradeUI.RequiredLevel = tempChipUI.ChipRequireLevel;
        upgradeUI.ChipLevel = tempChipUI.ChipLevel;
        upgradeUI.coinIcon.SetActive(true);
        upgradeUI.scrapIcon.SetActive(true);
        upgradeUI.ShowClassOfChip(tempChipUI);
        upgradeUI.GetAttributeUpgradeDetail(tempChipUI);
        upgradeUI.GetValueChipByRarity(tempChipUI);
        upgradeUI.GetScrapChipValueByRarity(tempChipUI);
        upgradeUI.SetUpButtonAction(tempChipUI);
    }

    void OnShowInforBreakChip(ChipUI tempChipUI)
    {
        breakChipUI.chipIcon.sprite = tempChipUI.ImgChipIcon.sprite;
        breakChipUI.chipName.text = tempChipUI.ChipName;
        breakChipUI.chipName.color = ChipNameRarityColors[tempChipUI.ChipRarity];
        breakChipUI.chipBorder.color = ChipNameRarityColors[tempChipUI.ChipRarity];
        breakChipUI.chipFlare1.sprite = ChipFlare[tempChipUI.ChipRarity];
        breakChipUI.chipFlare2.sprite = ChipFlare[tempChipUI.ChipRarity];
        breakChipUI.chipLightray.color = ChipLightRay[tempChipUI.ChipRarity];
        breakChipUI.ChipLevel = tempChipUI.ChipLevel;
        breakChipUI.GetAttributDetail(tempChipUI);
        breakChipUI.GetScrapChipValueByRarity(tempChipUI);
    }

    /// <summary>
    /// On success it shows the server's scrap total, closes the upgrade panel and resets the
    /// selected card through OnRemoveAfterConvertChip. On any other outcome nothing happens.
    /// </summary>
    void OnBreakChipRequest(int chipID)
    {
        OverloadSFS.Instance.Request(new BreakChipRequest(chipID), (BreakChipResponse res, SGSFRequestUnit.State state, SGSFRequestUnit unit) =>
        {
            if (state == SGSFRequestUnit.State.Completed && res.ErrorCode == SGSFErrorCode.OK)
            {
                chipListUI.UpdateScrap();
                lbScrapValue.text = res.userScrap + "";
                upgradeUI.gameObject.SetActive(false);
                OnRemoveAfterConvertChip(ChipListUI.selectedChipUI);
            }
        });
    }

    /// <summary>
    /// On OK it plays the pooled upgrade effect, applies the server's chip level and coin total,
    /// and starts UpdateChipInfo to refresh the panel. The two shortage codes show a message box.
    /// </summary>
    void OnUpgradeRequest(int chipID)
    {
        OverloadSFS.Instance.Request(new UpgradeChipRequest(chipID), (UpgradeChipResponse res, SGSFRequestUnit.State state, SGSFRequestUnit unit) =>
        {
            if (state == SGSFRequestUnit.State.Completed)
            {
                if (res.ErrorCode == SGSFErrorCode.OK)
                {
                    // Resets the prefab's transform before spawning. The spawned instance is then
                    // placed at a fixed local offset inside upgradeUI.
                    upgradeUI.effectUpgradePrefab.transform.localPosition = Vector3.zero;
                    upgradeUI.effectUpgradePrefab.transform.localScale = Vector3.one;
                    var effectUpgrade = PoolManager.Pools[DefinedPoolName.EFFECTS].Spawn(upgradeUI.effectUpgradePrefab, upgradeUI.transform);
                    effectUpgrade.transform.localPosition = new Vector3(-620f, 62f, 0);
                    effectUpgrade.transform.localScale = Vector3.one;
                    effectUpgrade.GetComponent<ParticleSystem>().Play();
                    ChipListUI.selectedChipUI.ChipLevel = res.chipLevel;
                    // Scrap is read from the local player property here, while coin is taken from
                    // the response.
                    lbScrapValue.text = SGPlayersManager.Instance.PlayerMe.Property.Scrap + "";
                    GarageSceneController.Instance.playerPropComp.lbCoin.text = res.userCoin + "";
                    StartCoroutine(UpdateChipInfo());
                }
                else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_SCRAP)
                {
                    UIManager.ShowMessage("Not Enough Scrap", "Error");
                }
                else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_COIN)
                {
                    UIManager.ShowMessage("Not Enough Coin", "Error");
                }
            }
        });
    }

    /// <summary>
    /// Only sets IsEquipped to true. LoadChipData clears every card's flag before calling this, so
    /// chips that are no longer equipped lose the icon there.
    /// </summary>
    public void ShowIconEquippedChips()
    {
        LoadCarChip();
        for (int i = 0; i < ListEquippedChip.Count; i++)
        {
            for (int j = 0; j < ListChipItem.Count; j++)
            {
                if (ListEquippedChip[i].ChipID == ListChipItem[j].ChipID)
                {
                    ListChipItem[j].IsEquipped = true;
                }
            }
        }
    }

    /// <summary>
    /// actionName comes from UI button bindings. A string that matches no case does nothing.
    /// </summary>
    public void OnActionButton(string actionName)
    {
        switch (actionName)
        {
            case "Upgrade":
                buttonUpgradePopUp.interactable = true;
                buttonUpgradePopUp.transform.GetChild(0).GetComponent<Text>().text = "Upgrade";
                OnShowInforUpgradeChip(ChipListUI.selectedChipUI);
                break;
            case "BreakChip":
                OnShowInforBreakChip(ChipListUI.selectedChipUI);
                break;
            case "ConfirmUpgrade":
                // Coin is checked before scrap, so one click offers at most one purchase. The
                // required amounts are parsed from label text, so those labels must hold plain
                // integers, or int.Parse throws.
                if (SGPlayersManager.Instance.PlayerMe.Property.Coin < int.Parse(upgradeUI.coinRequired.text))
                {
                    PurchaseCoinDirectly(int.Parse(upgradeUI.coinRequired.text));
                }
                else if (SGPlayersManager.Instance.PlayerMe.Property.Scrap < int.Parse(upgradeUI.scrapRequired.text))
                {
                    PurchaseScrapDirectly(int.Parse(upgradeUI.scrapRequired.text));
                }
                else
                {
                    // Disabled so the upgrade cannot be sent again until UpdateChipInfo re-enables
                    // it.
                    upgradeUI.upgradeBtn.interactable = false;
                    OnUpgradeRequest(ChipListUI.selectedChipUI.ChipID);
                }
                break;
            case "ConfirmBreakChip":
                {
                    UIManager.ShowMessage("Destroy this Chip and Convert it into " + upgradeUI.lbScrapValue.text + " Scrap?", string.Empty, MessageBox.Buttons.YesNo, delegate (MessageBox.DialogResult call)
                    {
                        if (call == MessageBox.DialogResult.Yes)
                        {
                            OnBreakChipRequest(ChipListUI.selectedChipUI.ChipID);
                        }

                        return true;
                    });
                    break;
                }
            case "EquipChip":
                Debug.Log("selectedChipType " + selectedChipType + " OnEquipChip");
                // 1 opens the body chip info, 3 the special chip info, and any other type the
                // weapon chip info.
                switch (selectedChipType)
                {
                    case 1:
                        buttonBodyChipInfo.onClick.Invoke();
                        break;
                    case 3:
                        buttonSpecialChipInfo.onClick.Invoke();
                        break;
                    default:
                        buttonWeaponChipInfo.onClick.Invoke();
                        break;
                }
                chipListUI.UpdateChipMenuUI();
                break;
        }
    }

    /// <summary>
    /// Marks the broken chip's card as locked at level 1 in both lists. It removes the chip from
    /// every slot dictionary of the car at chipListUI.tempCarID, then rebuilds all cards.
    /// LoadChipData does not reapply the dropdown or the toggle, so every card becomes visible
    /// again.
    /// </summary>
    public void OnRemoveAfterConvertChip(ChipUI selectedChipUI)
    {
        for (int i = 0; i < ListChipItem.Count; i++)
        {
            if (ListChipItem[i].ChipID == selectedChipUI.ChipID)
            {
                ListChipItem[i].IsLocked = true;
                ListChipItem[i].ChipLevel = 1;
            }
        }
        for (int l = 0; l < ListFilteredChipItem.Count; l++)
        {
            if (ListFilteredChipItem[l].ChipID == selectedChipUI.ChipID)
            {
                ListFilteredChipItem[l].IsLocked = true;
                ListFilteredChipItem[l].ChipLevel = 1;
            }
        }

        if (SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip[chipListUI.tempCarID] != null)
        {
            if (SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip[chipListUI.tempCarID].dictSpecificChip.ContainsKey(selectedChipUI.ChipID))
            {
                SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip[chipListUI.tempCarID].dictSpecificChip.Remove(selectedChipUI.ChipID);
            }
            if (SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip[chipListUI.tempCarID].dictBodyChip.ContainsKey(selectedChipUI.ChipID))
            {
                SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip[chipListUI.tempCarID].dictBodyChip.Remove(selectedChipUI.ChipID);
            }
            if (SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip[chipListUI.tempCarID].dictWeaponChip.ContainsKey(selectedChipUI.ChipID))
            {
                SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip[chipListUI.tempCarID].dictWeaponChip.Remove(selectedChipUI.ChipID);
            }
        }

        LoadChipData();
    }

    public void OnHideLockedChip()
    {
        FilterAllChips();
    }

    /// <summary>
    /// Scans every card without stopping early and is true if any one qualifies. Only ListChipItem
    /// is searched, so filtered-out cards count only when no filter is active, as right after
    /// LoadChipData.
    /// </summary>
    public bool CheckAnyEquippableChipByClass(int carId, int carClass = 1)
    {
        bool canEquip = false;

        for (int i = 0; i < ListChipItem.Count; i++)
        {
            if (ListChipItem[i].CheckChipCanEquipByClass(carId, carClass))
            {
                canEquip = true;
            }
        }

        CheckAnyEquippableChipByClassResult?.Invoke(carId, canEquip);
        return canEquip;
    }

    /// <summary>
    /// Same scan as the class check, but per chip type. LoadChipData calls it for types 1, 2 and 3.
    /// </summary>
    public bool CheckAnyEquippableChipByType(int carId, int chipType = 1)
    {
        bool canEquip = false;

        for (int i = 0; i < ListChipItem.Count; i++)
        {
            if (ListChipItem[i].CheckChipCanEquipByType(carId, chipType))
            {
                canEquip = true;
            }
        }

        CheckAnyEquippableChipByTypeResult?.Invoke(carId, chipType, canEquip);
        return canEquip;
    }

    /// <summary>
    /// The unit argument is ignored and only matches the scrapChanged/coinChanged signature. Any
    /// upgradeable card in ListChipItem turns on both badges.
    /// </summary>
    public void CheckUpgradeableChip(int unit = 0)
    {
        bool haveUpgradeableChip = false;

        for (int i = 0; i < ListChipItem.Count; i++)
        {
            if (ListChipItem[i].isUpgradeable)
            {
                haveUpgradeableChip = true;
            }
        }

        CheckChipCanUpgrade(haveUpgradeableChip);
    }

    #region Methods

    /// <summary>
    /// Player property events are hooked only if PlayerMe exists when Start runs. If it is null
    /// then, coin and scrap changes never refresh the upgrade badges.
    /// </summary>
    private void AddListeners()
    {
        ChipUI.OnChipItemSelected += OnSelectedChip;
        ChipUI.OnChipDeselected += OnDeSelectedChip;
        if (SGPlayersManager.Instance.PlayerMe != null)
        {
            SGPlayersManager.Instance.PlayerMe.Property.lootCommonChanged += OnBoxCountChanged;
            SGPlayersManager.Instance.PlayerMe.Property.lootRareChanged += OnBoxCountChanged;
            SGPlayersManager.Instance.PlayerMe.Property.lootLevelUpChanged += OnBoxCountChanged;
            SGPlayersManager.Instance.PlayerMe.Property.scrapChanged += CheckUpgradeableChip;
            SGPlayersManager.Instance.PlayerMe.Property.coinChanged += CheckUpgradeableChip;
        }
    }

    private void RemoveListeners()
    {
        ChipUI.OnChipItemSelected -= OnSelectedChip;
        ChipUI.OnChipDeselected -= OnDeSelectedChip;
        if (SGPlayersManager.Instance.PlayerMe != null)
        {
            SGPlayersManager.Instance.PlayerMe.Property.lootCommonChanged -= OnBoxCountChanged;
            SGPlayersManager.Instance.PlayerMe.Property.lootRareChanged -= OnBoxCountChanged;
            SGPlayersManager.Instance.PlayerMe.Property.lootLevelUpChanged -= OnBoxCountChanged;
            SGPlayersManager.Instance.PlayerMe.Property.scrapChanged -= CheckUpgradeableChip;
            SGPlayersManager.Instance.PlayerMe.Property.coinChanged -= CheckUpgradeableChip;
        }
    }

    /// <summary>
    /// Every record gets a card, either a reactivated inactive one or a new instance. Each card
    /// starts locked at level 1 and is styled by rarity. The Contains check stops a reused card
    /// from being added to ListChipItem a second time.
    /// </summary>
    private void LoadChipDataFromConfig(List<ConfigChipRecord> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            ChipUI chipItem = GetOrCreateNewChipItem();
            chipItem.ChipData = new ConfigChipRecord().GetChipRecordByID(list[i].id);
            chipItem.ChipLevel = 1;

            chipItem.TextChipName.color = ChipNameRarityColors[chipItem.ChipRarity];
            chipItem.HeaderBorder.color = ChipBorderColors[chipItem.ChipRarity];
            chipItem.FooterBorder.color = ChipBorderColors[chipItem.ChipRarity];
            chipItem.Border.color = ChipBorderColors[chipItem.ChipRarity];

            chipItem.transform.SetParent(contentChipsParent.transform);
            chipItem.transform.localScale = Vector3.one;
            chipItem.IsLocked = true;

            if (!ListChipItem.Contains(chipItem))
            {
                ListChipItem.Add(chipItem);
            }
        }
    }

    /// <summary>
    /// Each badge is null-checked, so either one may be left unassigned.
    /// </summary>
    private void CheckChipCanUpgrade(bool haveUpgradeableChip = false)
    {
        if (NotiUpgradeObj) NotiUpgradeObj.SetActive(haveUpgradeableChip);
        if (NotiSideUpgradeObj) NotiSideUpgradeObj.SetActive(haveUpgradeableChip);
    }

    /// <summary>
    /// The order matters. Filtered cards are restored first so that every card is in ListChipItem.
    /// All cards are then deactivated, which lets GetOrCreateNewChipItem reuse them in list order.
    /// After that the cards are reloaded, sorted, unlocked and flagged. Filters are not reapplied
    /// here; FilterAllChips does that.
    /// </summary>
    public void LoadChipData()
    {
        contentChipsParent.GetComponent<GridLayoutGroup>().enabled = true;

        // Iterates backwards because MoveToShowList removes the item from ListFilteredChipItem.
        for (var i = ListFilteredChipItem.Count - 1; i >= 0; i--)
        {
            MoveToShowList(ListFilteredChipItem[i]);
        }

        for (var i = 0; i < ListChipItem.Count; i++)
        {
            ListChipItem[i].gameObject.SetActive(false);
            ListChipItem[i].IsEquipped = false;
        }

        ConfigChip common = SGConfigManager.configChipCommon;
        LoadChipDataFromConfig(common.Records);

        ConfigChip rare = SGConfigManager.configChipRare;
        LoadChipDataFromConfig(rare.Records);

        ConfigChip epic = SGConfigManager.configChipEpic;
        LoadChipDataFromConfig(epic.Records);

        // Uses ChipUI's own comparison. The loop below moves cards from last to first, so the
        // sibling order ends up matching the sorted list.
        ListChipItem.Sort();

        for (int a = ListChipItem.Count - 1; a >= 0; a--)
        {
            ListChipItem[a].transform.SetAsFirstSibling();
        }

        if (SGPlayersManager.Instance.PlayerMe != null && SGPlayersManager.Instance.PlayerMe.InventoryChip.listChips.Count > 0)
        {
            InventoryChipModel data = SGPlayersManager.Instance.PlayerMe.InventoryChip;
            
            // listChips maps chip ID to level. Each owned card is moved to the top, so owned chips
            // come before locked ones, and the last one enumerated ends up first.
            foreach (KeyValuePair<int, int> record in data.listChips)
            {
                for (int i = 0; i < ListChipItem.Count; i++)
                {
                    if (record.Key == ListChipItem[i].ChipID)
                    {
                        ListChipItem[i].ChipLevel = record.Value;
                        ListChipItem[i].IsLocked = false;
                        ListChipItem[i].transform.SetAsFirstSibling();
                    }
                }
            }
        }

        CheckUpgradeableChip();
        ShowIconEquippedChips();

        // Equippability is reported only for the car currently selected in the car list. If none
        // is found, no result events are raised.
        CarItemComp carItemComp = CarListComp.Instance.GetCarItemByID(CarListComp.selectedIdxCar);
        if (carItemComp)
        {
            CheckAnyEquippableChipByClass(carItemComp.idxCar, carItemComp.carClass);
            CheckAnyEquippableChipByType(carItemComp.idxCar, 1);
            CheckAnyEquippableChipByType(carItemComp.idxCar, 2);
            CheckAnyEquippableChipByType(carItemComp.idxCar, 3);
        }
    }

    /// <summary>
    /// Character record indices 0..Count-1 are used as car keys in listCarChip, and cars with no
    /// entry are skipped. With no player the old list is kept.
    /// </summary>
    void LoadCarChip()
    {
        if (SGPlayersManager.Instance.PlayerMe == null)
            return;

        ListEquippedChip.Clear();

        List<ConfigCharacterRecord> getRecords = SGConfigManager.configCharacter.GetAllChars();
        for (int i = 0; i < getRecords.Count; i++)
        {
            if (SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip.ContainsKey(i))
            {
                CarChipDetail chipDetail = SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip[i];
                LoadChipFromDictionary(chipDetail.GetEquippedChips());
            }
        }
    }

    /// <summary>
    /// Keys are chip IDs. The Contains check keeps a chip equipped on several cars from being
    /// listed twice.
    /// </summary>
    private void LoadChipFromDictionary(Dictionary<int, int> listChip)
    {
        foreach (KeyValuePair<int, int> record in listChip)
        {
            for (int i = 0; i < ListChipItem.Count; i++)
            {
                if (ListChipItem[i].ChipID == record.Key)
                {
                    if (!ListEquippedChip.Contains(ListChipItem[i]))
                    {
                        ListEquippedChip.Add(ListChipItem[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Price record 1 converts coins to gems. Example: the upgrade needs 500 coins and the player
    /// has 295, so 205 are needed. With gemCost 10 per 100 coins, 205 × 10 / 100 = 20.5, which
    /// rounds up to 21 gems. Float math keeps the fraction so the rounding always goes up.
    /// </summary>
    void PurchaseCoinDirectly(int _totalCoinRequired)
    {
        ConfigPurchaseDirectlyRecord record = SGConfigManager.configPurchaseDirectly.GetPurchaseDirectlyPrice(1);

        int coinNeeded = _totalCoinRequired - SGPlayersManager.Instance.PlayerMe.Property.Coin;
        float gemCost = record.gemCost;
        float coinOfPurchase = record.coin;
        int totalGemCost = Mathf.CeilToInt((coinNeeded * gemCost) / coinOfPurchase);
        UIManager.ShowMessage("Not Enough Coin! Buy " + coinNeeded + " Coin with " + totalGemCost + " Gems?", string.Empty, MessageBox.Buttons.YesNo, delegate (MessageBox.DialogResult callback)
        {
            if (callback == MessageBox.DialogResult.Yes)
            {
                if (SGPlayersManager.Instance.PlayerMe.Property.Gem < totalGemCost)
                {
                    // Too few gems opens the gem panel instead of buying.
                    UserInfoController.Instance.OnClickedActionButton("ToggleGem");
                }
                else
                {
                    PurchaseDirectlyRequest(coinNeeded, 0, 0);
                }
            }

            return true;
        });
    }

    /// <summary>
    /// Same conversion as PurchaseCoinDirectly, using the scrap amount of price record 1. For
    /// example, 30 scrap at 10 gems per 100 gives 3 gems.
    /// </summary>
    void PurchaseScrapDirectly(int _totalScrapRequired)
    {
        ConfigPurchaseDirectlyRecord record = SGConfigManager.configPurchaseDirectly.GetPurchaseDirectlyPrice(1);

        int scrapNeeded = _totalScrapRequired - SGPlayersManager.Instance.PlayerMe.Property.Scrap;
        float gemCost = record.gemCost;
        float scrapOfPurchase = record.scrap;
        int totalGemCost = Mathf.CeilToInt((scrapNeeded * gemCost) / scrapOfPurchase);
        UIManager.ShowMessage("Not Enough Scrap! Buy " + scrapNeeded + " Scrap with " + totalGemCost + " Gems?", string.Empty, MessageBox.Buttons.YesNo, delegate (MessageBox.DialogResult callback)
        {
            if (callback == MessageBox.DialogResult.Yes)
            {
                if (SGPlayersManager.Instance.PlayerMe.Property.Gem < totalGemCost)
                {
                    UserInfoController.Instance.OnClickedActionButton("ToggleGem");
                }
                else
                {
                    PurchaseDirectlyRequest(0, scrapNeeded, 0);
                }
            }

            return true;
        });
    }

    /// <summary>
    /// On success it only refreshes the upgrade panel. The player must press confirm again to
    /// upgrade.
    /// </summary>
    void PurchaseDirectlyRequest(int coinNeeded, int scrapNeeded, int skinShardNeeded)
    {
        OverloadSFS.Instance.Request(new PurchaseDirectlyRequest(coinNeeded, scrapNeeded, skinShardNeeded), (PurchaseDirectlyResponse res, SGSFRequestUnit.State state, SGSFRequestUnit unit) =>
        {
            if (state == SGSFRequestUnit.State.Completed && res.ErrorCode == SGSFErrorCode.OK)
            {
                upgradeUI.GetValueChipByRarity(ChipListUI.selectedChipUI);
                OnShowInforUpgradeChip(ChipListUI.selectedChipUI);
            }
        });
    }

    /// <summary>
    /// This helper and MoveToShowList keep each card in exactly one list, with its active state
    /// matching the list.
    /// </summary>
    void MoveToFilteredList(ChipUI chip)
    {
        chip.gameObject.SetActive(false);
        ListFilteredChipItem.Add(chip);
        ListChipItem.Remove(chip);
    }

    void MoveToShowList(ChipUI chip)
    {
        chip.gameObject.SetActive(true);
        ListChipItem.Add(chip);
        ListFilteredChipItem.Remove(chip);
    }

    /// <summary>
    /// Moving a card removes it from ListChipItem, so callers must walk index i downwards. Locked
    /// cards go when the toggle is on. Otherwise a class mismatch hides the card unless the
    /// dropdown is 0, which means all classes.
    /// </summary>
    void FilterChip(int i)
    {
        int _type = chipClassDropDown.value;

        // Activated first so that cards passing both filters stay visible.
        ListChipItem[i].gameObject.SetActive(true);
        if (ListChipItem[i].IsLocked && toggleHideLockedChip.isOn)
        {
            MoveToFilteredList(ListChipItem[i]);
        }
        else if (ListChipItem[i].ChipClass != _type && _type != 0)
        {
            MoveToFilteredList(ListChipItem[i]);
        }
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Returns the first inactive card from ListChipItem, reactivated. Otherwise it returns a new,
    /// unparented instance that the caller must add to the list and parent.
    /// </summary>
    ChipUI GetOrCreateNewChipItem()
    {
        for (int i = 0; i < ListChipItem.Count; i++)
        {
            if (!ListChipItem[i].gameObject.activeSelf)
            {
                ListChipItem[i].gameObject.SetActive(true);
                return ListChipItem[i];
            }
        }

        GameObject prefab = Instantiate(prefabObj);
        prefab.SetActive(true);

        return prefab.GetComponent<ChipUI>();
    }

    /// <summary>
    /// Waits 1.1 seconds before re-enabling the upgrade button and redrawing the panel for the
    /// selected chip.
    /// </summary>
    IEnumerator UpdateChipInfo()
    {
        yield return new WaitForSeconds(1.1f);
        upgradeUI.upgradeBtn.interactable = true;
        OnShowInforUpgradeChip(ChipListUI.selectedChipUI);
    }

    /// <summary>
    /// Restores every card first and only then filters, so each change starts from the full set.
    /// Both loops run backwards because each move removes items from the list being walked.
    /// </summary>
    public void FilterAllChips()
    {
        int _type = chipClassDropDown.value;

        for (int i = ListFilteredChipItem.Count - 1; i >= 0; i--)
        {
            MoveToShowList(ListFilteredChipItem[i]);
        }

        for (int i = ListChipItem.Count - 1; i >= 0; i--)
        {
            FilterChip(i);
        }
    }

    #endregion
}
