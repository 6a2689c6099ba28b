/*
 * Builds and runs the garage's car list. Init makes one CarItemComp per configured character,
 * places its garage model, sets lock badges and stamina colours, and highlights the car whose id
 * is in the static selectedIdxCar. The arrow keys and CameraOrbit.OnNextItem step through
 * listCarItems in a circle and hand the choice to the item's OnItemClick. Each car's skin choice
 * lives in the static listSkin, which uses car ids as indexes and is stored in PlayerPrefs; Init
 * calls LoadSkin before anything reads it. The purchase methods check level and currency, ask for
 * confirmation, then send a server request; on success the lock badge is hidden and the unlock
 * menu is shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using RALNEREX.SFS2X.Network;
using RALNEREX.UI;
using UnityEngine;
using UnityEngine.UI;

public class CarListComp : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key that SaveSkin writes the skin string under and LoadSkin reads back.
    /// </summary>
    private const string CAR_SKIN = "CarSkin";
    /// <summary>
    /// Awake assigns this component, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static CarListComp Instance;
    public GameObject content;
    public GameObject carItemPrefab;
    public InfoUIController refInfoUI;
    public PrepareBattleUI prepareBattleUI;
    /// <summary>
    /// Holds one entry per item Init created, in config order; MoveToNextCar cycles through these
    /// positions and GetCarIndexByID returns them.
    /// </summary>
    private List<CarItemComp> listCarItems = new List<CarItemComp>();

    public List<CarItemComp> GetListCar
    {
        get
        {
            return listCarItems;
        }
    }
    /// <summary>
    /// Skin chosen per car, read and written with a car id as the index (listSkin[selectedIdxCar]);
    /// LoadSkin fills it with one zero per configured car.
    /// </summary>
    public static List<int> listSkin = new List<int>();
    /// <summary>
    /// Holds the selected car's id, compared with CarItemComp.idxCar, rather than a position in
    /// listCarItems.
    /// </summary>
    public static int selectedIdxCar = 2;
    /// <summary>
    /// HideCarItems sets this, and MoveToNextCar returns early while it is true, so the arrow keys
    /// and orbit events cannot change cars while skins are shown.
    /// </summary>
    public static bool isShowSkin;
    public CameraOrbit camOrbit;
    public Transform PositionHideItem;
    public Transform PositionShowItem;

    private void Awake()
    {
        Instance = GetComponent<CarListComp>();
    }

    // Use this for initialization
    void Start()
    {
        AddListeners();
    }

    void OnDestroy()
    {
        RemoveListeners();
    }

    void AddListeners()
    {
        // Removing before adding keeps a repeated call from subscribing OnNextItem twice; removing
        // a handler that is not subscribed does nothing.
        RemoveListeners();
        CameraOrbit.OnNextItem += OnNextItem;


    }

    void RemoveListeners()
    {
        CameraOrbit.OnNextItem -= OnNextItem;
    }

    void OnEnable()
    {
        // An empty list returns here, because listCarItems[0] below would throw on it.
        if (listCarItems.Count < 1)
        {
            return;
        }
        CarItemComp carItemComp = listCarItems[0];
        for (int i = 0; i < listCarItems.Count; i++)
        {
            if (listCarItems[i].idxCar == selectedIdxCar)
            {
                carItemComp = listCarItems[i];
            }
        }
    }

    /// <summary>
    /// listCarItems is not cleared here, so any items from an earlier call stay in the list.
    /// LoadSkin runs before the loop because listSkin[selectedIdxCar] is read for every car that
    /// gets a model.
    /// </summary>
    public void Init()
    {
        SGConfigManager.configSkin.RebuildSkinGroupID();
        var allCars = SGConfigManager.configCharacter.GetAllChars();
        LoadSkin();
        for (int i = 0; i < allCars.Count; i++)
        {
            // An instance whose prefab has no CarItemComp is neither added to the list nor
            // activated.
            var c = SGGameObjectUtils.LoadGameObject(content.transform, carItemPrefab);
            var item = c.GetComponent<CarItemComp>();
            if (item != null)
            {
                listCarItems.Add(item);
                item.idxCar = allCars[i].id;
                item.avatar.sprite = SpriteRepository.GetCharacterSprite(allCars[i].characterIcon);
                item.lbCharName.text = allCars[i].characterName;
                item.carName = allCars[i].carName;
                item.groupSkinID = allCars[i].groupSkinID;
                item.className = allCars[i].charClass;

                if (!GarageSceneController.Instance.isOfflineMode)
                {
                    // A null StrCarID becomes empty so the Contains calls below can run on it.
                    if (SGPlayersManager.Instance.PlayerMe.StrCarID == null)
                    {
                        SGPlayersManager.Instance.PlayerMe.StrCarID = string.Empty;
                    }
                    ConfigPurchaseCarRecord activeCarConfig = SGConfigManager.configPurchaseCar.GetConfigPurchaseCarByID(allCars[i].id);
                    // Lock handling runs only when the player is not renting a car and the car's
                    // id, as text, is not found in StrCarID.
                    if (SGPlayersManager.Instance.PlayerMe != null && 
                        !SGPlayersManager.Instance.PlayerMe.Property.IsRentCar && 
                        !SGPlayersManager.Instance.PlayerMe.StrCarID.Contains(allCars[i].id.ToString())
                    )
                    {
                        // The car shows as locked when the player's level is below levelUnlock or
                        // the purchase config says it is not owned. For example, with levelUnlock
                        // 5 at player level 3 the badge reads "Level 5". item.levelUnlock is
                        // stored here for the level checks in the purchase methods.
                        if (SGPlayersManager.Instance.PlayerMe.Property.Level < allCars[i].levelUnlock || !activeCarConfig.isOwned)
                        {
                            // in Garage -> locked
                            item.lbLevelUnlock.text = "Level " + allCars[i].levelUnlock;
                            item.lbLevelUnlock.transform.parent.gameObject.SetActive(true);
                            item.levelUnlock = allCars[i].levelUnlock;
                        }
                        if (SGPlayersManager.Instance.PlayerMe.Property.Level >= allCars[i].levelUnlock)
                        {
                            // in Garage -> unlocked
                            item.lbLevelUnlock.color = Color.white;
                            if (SGPlayersManager.Instance.PlayerMe.StrCarID.Contains(allCars[i].id.ToString()))
                            {
                                item.lbLevelUnlock.transform.parent.gameObject.SetActive(false);
                            }
                        }
                    }
                }

                // The model comes from Resources under Prefabs/CarsGarage/ plus the prefab name.
                // If loading fails, car is null and position, stamina and selection styling are
                // skipped, but the item is still activated at the end.
                var car = Instantiate(Resources.Load("Prefabs/CarsGarage/" + allCars[i].carGaragePrefab)) as GameObject;
                if (car != null)
                {
                    item.carModel = car;
                    // carPosition is written as "x;y;z", so "1.5;0;-2" places the model at (1.5,
                    // 0, -2). Any other number of parts logs an error and leaves the model at its
                    // prefab position.
                    var pos = allCars[i].carPosition.Split(';');
                    if (pos.Length == 3)
                    {
                        // float.Parse uses the invariant culture, so the values read the same in
                        // every locale.
                        car.transform.position = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), float.Parse(pos[2], CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        Debug.LogError("CarPos Invalid! Index = " + i);
                    }


                    // Every car with a model sets this to the same value, the stored skin of the
                    // selected car.
                    SkinListComp.selectedIdxSkin = listSkin[selectedIdxCar];
                    long staminaTimeStamp = 0;
                    int stamina = 0;

                    if (!GarageSceneController.Instance.isOfflineMode)
                    {
                        // listCarTimeStamina is indexed by car id. Stamina is worked out from that
                        // timestamp and the player's level.
                        staminaTimeStamp = SGPlayersManager.Instance.PlayerMe.CarChip.listCarTimeStamina[item.idxCar];
                        stamina = CarChipModel.GetMineStaminaByTime(staminaTimeStamp, SGPlayersManager.Instance.PlayerMe.Property.Level);
                    }
                    else
                    {
                        // In offline mode the whole stamina bar, two parents above the fill image,
                        // is hidden.
                        item.refInfoUI.fillStamina.transform.parent.parent.gameObject.SetActive(false);
                    }

                    // A car that is not selected has its model hidden, its avatar dimmed to mid
                    // grey and its item scaled to 80 percent.
                    if (item.idxCar != selectedIdxCar)
                    {
                        car.SetActive(false);
                        item.avatar.color = new Color(0.5f, 0.5f, 0.5f, 1f);
                        item.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                    }
                    else
                    {
                        car.SetActive(true);
                        item.selectBorder.SetActive(true);
                        item.ButtonSkin.gameObject.SetActive(true);
                        item.lbClassName.text = item.className;
                        item.iconClass.sprite = SpriteRepository.GetCharacterSprite(item.className);
                        // The class label gets a rich-text colour tag and the icon a matching
                        // Color: blue for Tanker, yellow for Fighter, red for Assassin. Other
                        // classes keep the default colours.
                        if (item.className == "Tanker")
                        {
                            item.lbClassName.text = "<color=#2991FFFF>" + item.className + "</color>";
                            item.iconClass.color = new Color(0x29 / 255f, 0x91 / 255f, 1f, 1f);
                        }
                        else if (item.className == "Fighter")
                        {
                            item.lbClassName.text = "<color=#FFCE31FF>" + item.className + "</color>";
                            item.iconClass.color = new Color(255f / 255f, 0xCE / 255f, 0x31 / 255f, 1f);
                        }
                        else if (item.className == "Assassin")
                        {
                            item.lbClassName.text = "<color=#FD2929FF>" + item.className + "</color>";
                            item.iconClass.color = new Color(0xFD / 255f, 0x29 / 255f, 0x29 / 255f, 1f);
                        }

                        // The selected item is already in listCarItems at this point, so the
                        // GetCarItemByID calls inside succeed. The call also writes
                        // SkinListComp.selectedIdxSkin, set above, back into listSkin and saves
                        // it.
                        LoadSkinCarModel();

                        if (!GarageSceneController.Instance.isOfflineMode)
                        {
                            // Stamina is read on a 0 to 100 scale. For example, 45 gives a fill of
                            // 0.45, which is yellow because it lies between 0.3 and 0.8.
                            item.refInfoUI.fillStamina.fillAmount = stamina / 100f;

                            if (item.refInfoUI.fillStamina.fillAmount < 0.3f)
                            {
                                item.refInfoUI.fillStamina.color = ColorUtils.ColorRegenRed;
                            }
                            else if (item.refInfoUI.fillStamina.fillAmount < 0.8f)
                            {
                                item.refInfoUI.fillStamina.color = ColorUtils.ColorRegenYellow;
                            }
                            else
                            {
                                item.refInfoUI.fillStamina.color = ColorUtils.ColorRegenGreen;
                            }
                            item.refInfoUI.btnCarStamina.gameObject.SetActive(true);
                        }
                    }

                    // The item background uses the same thresholds on raw stamina (30 and 80) and
                    // applies to every car, not only the selected one.
                    if (!GarageSceneController.Instance.isOfflineMode)
                    {
                        if (stamina < 30)
                        {
                            item.bgFillStamina.color = ColorUtils.ColorRegenRed;
                        }
                        else if (stamina < 80)
                        {
                            item.bgFillStamina.color = ColorUtils.ColorRegenYellow;
                        }
                        else
                        {
                            item.bgFillStamina.color = ColorUtils.ColorRegenGreen;
                        }
                    }
                }
                c.SetActive(true);
            }
        }

        if (!GarageSceneController.Instance.isOfflineMode)
        {
            // This expects an item with the selectedIdxCar id, since GetCarItemByID returns null
            // when none matches.
            GetCarItemByID(selectedIdxCar).LoadOwnedSkin();

            InventoryUI.Instance.LoadChipData();
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Down arrow moves to the next item and up arrow to the previous one, both through the
        // same wrap-around step.
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            MoveToNextCar(1);
        }
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            MoveToNextCar(-1);
        }
    }

    /// <summary>
    /// valueType is 1 when called from PurchaseCarByGem and 2 from PurchaseCarByCoin. On success
    /// the badge is hidden on the car selected when the response arrives, found through
    /// selectedIdxCar rather than carID. Any other outcome changes nothing.
    /// </summary>
    private void OnPurchaseCarRequest(int carID, int valueType, string strCarID)
    {
        OverloadSFS.Instance.Request<PurchaseCarResponse>(new PurchaseCarRequest(carID, valueType, strCarID),
            (res, state, UnityEditor) =>
            {
                if (state == SGSFRequestUnit.State.Completed && res.ErrorCode == SGSFErrorCode.SUCCESS)
                {
                    var activeCarIndex = GetCarIndexByID(selectedIdxCar);
                    listCarItems[activeCarIndex].lbLevelUnlock.transform.parent.gameObject.SetActive(false);
                    GetCarItemByID(selectedIdxCar).ShowUnlockCarMenu();
                    GarageSceneController.Instance.btnPlay.SetActive(true);
                }
            }, null, 15);
    }

    /// <summary>
    /// Worked example: a price of 1000 coins with 400 held gives coinNeeded 600; a record of 10
    /// gems per 100 coins gives 600 * 10 / 100 = 60 gems. CeilToInt rounds any fraction up, so 61.2
    /// becomes 62.
    /// </summary>
    private void PurchaseCoinDirectly(int _totalCoinRequired)
    {
        ConfigPurchaseDirectlyRecord configPurchaseDirectly = SGConfigManager.configPurchaseDirectly.GetPurchaseDirectlyPrice(1);

        var coinNeeded = _totalCoinRequired - SGPlayersManager.Instance.PlayerMe.Property.Coin;

        float gemCostPerUnit = configPurchaseDirectly.gemCost;
        float coinPerUnit = configPurchaseDirectly.coin;
        var totalGemCost = Mathf.CeilToInt(coinNeeded * gemCostPerUnit / coinPerUnit);
        UIManager.ShowMessage("Not Enough Coin! Buy " + coinNeeded + " Coin with " + totalGemCost + " Gems?", string.Empty, MessageBox.Buttons.YesNo, callback =>
        {
            if (callback == MessageBox.DialogResult.Yes)
            {
                // Without enough gems, the gem panel opens through "ToggleGem" and no request is
                // sent.
                if (SGPlayersManager.Instance.PlayerMe.Property.Gem < totalGemCost)
                {
                    UserInfoController.Instance.OnClickedActionButton("ToggleGem");
                }
                else
                {
                    // Only coins are requested here, with scrap and skin shards set to 0. The
                    // response callback does nothing.
                    PurchaseDirectlyRequest(coinNeeded, 0, 0);
                }
            }
            return true;
        });
    }

    private void PurchaseDirectlyRequest(int coinNeeded, int scrapNeeded, int skinShardNeeded)
    {
        OverloadSFS.Instance.Request<PurchaseDirectlyResponse>(new PurchaseDirectlyRequest(coinNeeded, scrapNeeded, skinShardNeeded),
            (res, state, unit) =>
            {
            }, null, 15);
    }

    /// <summary>
    /// Built the first time it is needed, then reused for every later "not enough gem" dialog.
    /// </summary>
    private static MessageBox.Callback onPurchaseCallback;

    public void PurchaseCarByGem()
    {
        var levelPlayer = SGPlayersManager.Instance.PlayerMe.Property.Level;
        // levelUnlock on the item is set only by Init or UpdateRentCar, and only for cars they
        // found locked.
        var levelUnlock = this.listCarItems[this.GetCarIndexByID(selectedIdxCar)].levelUnlock;
        if (levelPlayer < levelUnlock)
        {
            UIManager.ShowMessage("You Need To Reach Level " + levelUnlock + " To Buy");
            return;
        }

        ConfigPurchaseCarRecord configPurchaseCar = SGConfigManager.configPurchaseCar.GetConfigPurchaseCarByID(selectedIdxCar);

        if (SGPlayersManager.Instance.PlayerMe.Property.Gem < configPurchaseCar.gemCost)
        {
            string msg = "Not Enough Gem! Do you want to buy more?";
            string note = string.Empty;
            MessageBox.Buttons buttonType = MessageBox.Buttons.YesNo;
            if (onPurchaseCallback == null)
            {
                onPurchaseCallback = (call) =>
                    {
                        if (call == MessageBox.DialogResult.Yes)
                        {
                            UserInfoController.Instance.OnClickedActionButton("ToggleGem");
                        }

                        return true;
                    };
            }
            UIManager.ShowMessage(msg, note, buttonType, onPurchaseCallback);
        }
        else
        {
            // StrCarID is read when the dialog opens, and that value is sent even if the player
            // confirms later.
            var strCarID = SGPlayersManager.Instance.PlayerMe.StrCarID;
            UIManager.ShowMessage("Do you want to buy this for " + configPurchaseCar.gemCost + " Gem?", string.Empty, MessageBox.Buttons.YesNo, call =>
            {
                if (call == MessageBox.DialogResult.Yes)
                {
                    OnPurchaseCarRequest(selectedIdxCar, 1, strCarID);
                }
                return true;
            });
        }
    }

    public void PurchaseCarByCoin()
    {
        var levelPlayer = SGPlayersManager.Instance.PlayerMe.Property.Level;
        var levelUnlock = this.listCarItems[this.GetCarIndexByID(selectedIdxCar)].levelUnlock;
        if (levelPlayer < levelUnlock)
        {
            UIManager.ShowMessage("You Need To Reach Level " + levelUnlock + " To Buy");
            return;
        }

        ConfigPurchaseCarRecord configPurchaseCar = SGConfigManager.configPurchaseCar.GetConfigPurchaseCarByID(selectedIdxCar);
        if (SGPlayersManager.Instance.PlayerMe.Property.Coin < configPurchaseCar.coinCost)
        {
            PurchaseCoinDirectly(configPurchaseCar.coinCost);
        }
        else
        {
            var strCarID = SGPlayersManager.Instance.PlayerMe.StrCarID;
            UIManager.ShowMessage("Do you want to buy this for " + configPurchaseCar.coinCost + " Coin?", string.Empty, MessageBox.Buttons.YesNo, call =>
            {
                if (call == MessageBox.DialogResult.Yes)
                {
                    OnPurchaseCarRequest(selectedIdxCar, 2, strCarID);
                }
                return true;
            });
        }
    }

    public void OnNextItem(bool isNext)
    {
        MoveToNextCar(isNext ? 1 : -1);
    }

    /// <summary>
    /// index is added to the selected car's position: +1 moves forward, -1 moves back. If the
    /// selected id is not in the list, nothing happens.
    /// </summary>
    public void MoveToNextCar(int index)
    {
        if (isShowSkin)
        {
            return;
        }
        var realIdx = GetCarIndexByID(selectedIdxCar);
        if (realIdx >= 0)
        {
            // using circular buffer to get an index, ensure the index is from 0 to listCarItem.Count - 1
            realIdx += listCarItems.Count + index;
            // With 5 items, position 0 and index -1: 0 + 5 - 1 = 4, and 4 % 5 = 4, so it wraps to
            // the last item. Adding Count first keeps the sum from going negative, since C# %
            // keeps the sign of the left operand.
            realIdx %= listCarItems.Count;
            listCarItems[realIdx].OnItemClick();
        }
    }

    /// <summary>
    /// Linear search that returns the first matching position, or -1 when the id is absent.
    /// </summary>
    public int GetCarIndexByID(int carId)
    {
        for (int i = 0; i < listCarItems.Count; i++)
        {
            if (listCarItems[i].idxCar == carId)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns null when no item has the id; ButtonShowSkinList and LoadSkinCarModel use the result
    /// without checking for null.
    /// </summary>
    public CarItemComp GetCarItemByID(int carId)
    {
        for (int i = 0; i < listCarItems.Count; i++)
        {
            if (listCarItems[i].idxCar == carId)
            {
                return listCarItems[i];
            }
        }
        return null;
    }

    public void ButtonShowSkinList()
    {
        GetCarItemByID(selectedIdxCar).ShowSkinList();
    }
    /// <summary>
    /// The model is first loaded with the stored skin. After that the stored entry is replaced with
    /// SkinListComp.selectedIdxSkin and saved, so the saved choice applies on the next load.
    /// </summary>
    public void LoadSkinCarModel()
    {
        if (selectedIdxCar >= 0)
        {
            GetCarItemByID(selectedIdxCar).LoadSkinCarModel(listSkin[selectedIdxCar]);
            GetCarItemByID(selectedIdxCar).ShowUnlockCarMenu();
            listSkin[selectedIdxCar] = SkinListComp.selectedIdxSkin;
            SaveSkin();
        }
    }

    /// <summary>
    /// Writes "index,skin" pairs joined by semicolons; listSkin [0, 2, 1] becomes "0,0;1,2;2,1".
    /// </summary>
    public static void SaveSkin()
    {
        var strSkin = string.Empty;
        for (int i = 0; i < listSkin.Count; i++)
        {
            strSkin += i + "," + listSkin[i];
            if (i < listSkin.Count - 1)
            {
                strSkin += ";";
            }
        }
        PlayerPrefs.SetString(CAR_SKIN, strSkin);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Every car starts at skin 0, then saved pairs overwrite it; a saved index beyond the car
    /// count is skipped, and a bad pair throws.
    /// </summary>
    public static void LoadSkin()
    {
        listSkin.Clear();
        var allCars = SGConfigManager.configCharacter.GetAllChars();
        for (int i = 0; i < allCars.Count; i++)
        {
            listSkin.Add(0);
        }
        if (PlayerPrefs.HasKey(CAR_SKIN))
        {
            var strSkin = PlayerPrefs.GetString(CAR_SKIN);
            var arrStrSkin = strSkin.Split(';');
            foreach (var s in arrStrSkin)
            {
                var arr = s.Split(',');
                var idxCar = int.Parse(arr[0]);
                var skin = int.Parse(arr[1]);
                if (idxCar < listSkin.Count)
                {
                    listSkin[idxCar] = skin;
                }
            }
        }
        // Saving straight away rewrites the key in full form, one pair per configured car, so
        // pairs skipped above are dropped from storage.
        SaveSkin();
    }
    public void HideCarItems()
    {
        // Only the horizontal target comes from PositionHideItem, because y is replaced below with
        // the panel's current height.
        Vector3 posTarget = PositionHideItem.position;
        for (int i = 0; i < listCarItems.Count; i++)
        {
            // If an item lacks a Button or setting it throws, the stack trace is logged and the
            // loop goes on to the other items.
            try
            {
                listCarItems[i].GetComponent<Button>().interactable = false;
            }
            catch (Exception ex)
            {
                Debug.Log(ex.StackTrace);
            }
        }

        posTarget.y = content.transform.position.y;

        // The flag is set before the tween starts, so car switching stops right away rather than
        // when the slide ends.
        isShowSkin = true;
        iTween.MoveTo(content, iTween.Hash
        (
            "position", posTarget,
            "easetype", iTween.EaseType.linear,
            "time", 0.25f
        ));
    }

    public void ShowCarItems()
    {
        Vector3 posTarget = PositionShowItem.position;
        for (int i = 0; i < listCarItems.Count; i++)
        {
            try
            {
                listCarItems[i].GetComponent<Button>().interactable = true;
            }
            catch (Exception ex)
            {
                Debug.Log(ex.StackTrace);
            }
        }

        posTarget.y = content.transform.position.y;
        iTween.MoveTo(content, iTween.Hash
        (
            "position", posTarget,
            "easetype", iTween.EaseType.linear,
            "time", 0.25f
        ));

        // Once the slide starts, the current skin choice is applied to the selected model and
        // saved.
        LoadSkinCarModel();
    }

    /// <summary>
    /// Each item whose lock badge is active is hidden. If the selected car is one of them, the
    /// first item is clicked before hiding so the selection moves there.
    /// </summary>
    public void HideCarItemsByLevelUnlock()
    {
        for (int i = 0; i < listCarItems.Count; i++)
        {
            if (listCarItems[i].lbLevelUnlock.transform.parent.gameObject.activeSelf)
            {
                if (listCarItems[i].idxCar == selectedIdxCar)
                {
                    listCarItems[0].OnItemClick();
                }
                listCarItems[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Every item is shown again, locked or not.
    /// </summary>
    public void ShowCarItemsByLevelUnlock()
    {
        for (int i = 0; i < listCarItems.Count; i++)
        {
            listCarItems[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Every item with a matching id has its lock badge hidden.
    /// </summary>
    public void UpdateUnlockCarForBuySpecialPurchase(int _carID)
    {
        for (int i = 0; i < GetListCar.Count; i++)
        {
            if (GetListCar[i].idxCar == _carID)
            {
                GetListCar[i].lbLevelUnlock.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// When isLocked is true, badges are recomputed as in Init, using the same index i for
    /// GetListCar and allCars, so it relies on the list keeping config order. The lock test differs
    /// from Init's: below the unlock level, or the id not in StrCarID and the car not owned.
    /// </summary>
    public void UpdateRentCar(bool isLocked)
    {
        if (isLocked)
        {
            var allCars = SGConfigManager.configCharacter.GetAllChars();

            for (int i = 0; i < GetListCar.Count; i++)
            {
                if (!GarageSceneController.Instance.isOfflineMode)
                {
                    if (SGPlayersManager.Instance.PlayerMe.StrCarID == null)
                    {
                        SGPlayersManager.Instance.PlayerMe.StrCarID = string.Empty;
                    }
                    ConfigPurchaseCarRecord activeCarConfig = SGConfigManager.configPurchaseCar.GetConfigPurchaseCarByID(allCars[i].id);
                    if (SGPlayersManager.Instance.PlayerMe != null && 
                        !SGPlayersManager.Instance.PlayerMe.Property.IsRentCar
                        )
                    {
                        if (SGPlayersManager.Instance.PlayerMe.Property.Level < allCars[i].levelUnlock || (
                            !SGPlayersManager.Instance.PlayerMe.StrCarID.Contains(allCars[i].id.ToString()) &&
                            !activeCarConfig.isOwned)
                        )
                        {
                            // in Garage -> locked
                            GetListCar[i].lbLevelUnlock.text = "Level " + allCars[i].levelUnlock;
                            GetListCar[i].lbLevelUnlock.transform.parent.gameObject.SetActive(true);
                            GetListCar[i].levelUnlock = allCars[i].levelUnlock;
                        }
                        if (SGPlayersManager.Instance.PlayerMe.Property.Level >= allCars[i].levelUnlock)
                        {
                            // in Garage -> unlocked
                            GetListCar[i].lbLevelUnlock.color = Color.white;
                            if (SGPlayersManager.Instance.PlayerMe.StrCarID.Contains(allCars[i].id.ToString()))
                            {
                                GetListCar[i].lbLevelUnlock.transform.parent.gameObject.SetActive(false);

                            }
                        }
                    }
                }
            }
        }
        else
        {
            // When unlocking, every badge is hidden whatever the level or ownership.
            for (int i = 0; i < GetListCar.Count; i++)
            {
                GetListCar[i].lbLevelUnlock.transform.parent.gameObject.SetActive(false);
            }
        }
    }
}
