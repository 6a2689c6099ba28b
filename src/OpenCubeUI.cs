/*
 * Runs the cube-opening screen. It shows a cube model, asks the server to open loot boxes and
 * turns each reward into a CubeItemUI card. It then offers continue, close or buy buttons based on
 * how many boxes of that type remain. Other screens start an opening through the static OpenCube
 * or CheckLevelUp actions, and OpenCubeEvents.OnCubeOpened calls ShowItem to reveal the prepared
 * cards. itemCount, hasEpic and currentOpenBoxType are written while the cards are built and read
 * when they are shown. If a card is epic, the remaining-box check waits until
 * CubeItemUI.EpicCardOpened reports that no covered card is left.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using RALNEREX.SFS2X.Network;

public class OpenCubeUI : MonoBehaviour
{
    /// <summary>
    /// Static hooks let other screens start an opening or a level-up check. AddListeners binds them
    /// to this instance.
    /// </summary>
    public static Action<LootBoxType, int> OpenCube;
    public static Action CheckLevelUp;
    /// <summary>
    /// Reset to true on every Awake, and cleared there once the saved tutorial step is 4 or more.
    /// </summary>
    public static bool isTutorial = true;
    /// <summary>
    /// Makes Awake offer pending gift cubes. The dialog in CheckOpenLevelUpCube clears it once the
    /// player confirms.
    /// </summary>
    public static bool isFromLoginScene = false;

    private const int CoinIcon = 0;
    private const int ScrapIcon = 1;
    private const int CraftIcon = 2;

    public ChipListUI ChipInfos;
    public GameObject CubeItemPrefab;
    public GameObject ContentObj;
    public GameObject Tutorial_EquipChip;

    [Header("Buttons")]
    public Button ButtonClose;
    public Button ButtonContinue;

    public Button ButtonBuyClassic;
    public Button ButtonBuyClassic5;
    public Button ButtonBuyPremium;
    public Button ButtonBuyPremium5;
    public Button ButtonBuyRare;
    public Button ButtonBuyRare5;

    [Header("Texts")]
    public Text TextOpenMore;
    public Text TextRemain;

    public Text textBuyClassic;
    public Text textBuyClasssic5;
    public Text textBuyPremium;
    public Text textBuyPremium5;
    public Text textBuyRare;
    public Text textBuyRare5;

    [Header("Lists")]
    public CubeUI[] ListCubeModel;
    /// <summary>
    /// Cards are reused between openings. GetCubeItem adds prefab instances when a box yields more
    /// rewards than the list holds.
    /// </summary>
    public List<CubeItemUI> ListCubeItem;
    public Sprite[] ItemIcons;

    /// <summary>
    /// itemCount is how many cards ShowItem reveals. hasEpic decides whether ShowItem checks
    /// remaining boxes at once or leaves that check to OnEpicCardOpened.
    /// </summary>
    private int itemCount = 0;
    private bool hasEpic = false;
    private LootBoxType currentOpenBoxType;
    public float flipCardTime = 0.25f;
    private ConfigShopRecord shop;

    /// <summary>
    /// With no player loaded, only the shop config is read and nothing is subscribed. Listeners are
    /// removed before they are added, so the static actions never hold this instance twice.
    /// Tutorial step 1 wins over a login check, which wins over the step-2 hint.
    /// </summary>
    private void Awake ()
    {
        isTutorial = true;
        shop = SGConfigManager.configShop.GetConfigByID (1);
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null) {
            Init ();
            RemoveListeners ();
            AddListeners ();

            Debug.Log ("Tutorial Step: " + Singleton<SGPlayersManager>.Instance.PlayerMe.Property.StepTutorial);
            if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.StepTutorial >= 4) {
                isTutorial = false;
            }

            if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.StepTutorial == 1) {
                CheckOpenTutorialCube ();
            } else if (isFromLoginScene) {
                CheckOpenLevelUpCube ();
            } else if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.StepTutorial == 2) {
                Tutorial_EquipChip.SetActive (true);
            }
        }
    }

    /// <summary>
    /// Returns the screen to idle: every cube model and card is hidden, each card is reset, all
    /// buttons are hidden and the prices are refreshed.
    /// </summary>
    public void Init ()
    {
        for (int i = 0; i < ListCubeModel.Length; i++) {
            if (ListCubeModel [i].gameObject) {
                ListCubeModel [i].gameObject.SetActive (false);
            }
        }

        for (int i = 0; i < ListCubeItem.Count; i++) {
            if (ListCubeItem [i].gameObject) {
                ListCubeItem [i].InitState ();
                ListCubeItem [i].gameObject.SetActive (false);
            }
        }

        HideAllBuyButtons ();
        ButtonClose.gameObject.SetActive (false);
        ButtonContinue.gameObject.SetActive (false);
        TextRemain.text = string.Empty;
        SetTextOpenMore ();

        shop = SGConfigManager.configShop.GetConfigByID (1);
        textBuyClassic.text = string.Empty + shop.costBuyLootCommon;
        // Five-pack labels show the Max cost minus a tenth, using integer division. Example: a Max
        // of 255 gives 255 / 10 = 25, so the label reads 230.
        int price5 = shop.costBuyLootCommonMax / 10;
        textBuyClasssic5.text = string.Empty + (shop.costBuyLootCommonMax - price5);
        textBuyPremium.text = string.Empty + shop.costBuyLootRare;
        price5 = shop.costBuyLootRareMax / 10;
        textBuyPremium5.text = string.Empty + (shop.costBuyLootRareMax - price5);
        textBuyRare.text = string.Empty + shop.costBuyLootLevel;
        price5 = shop.costBuyLootLevelMax / 10;
        textBuyRare5.text = string.Empty + (shop.costBuyLootLevelMax - price5);
    }

    /// <summary>
    /// Cards are hidden on disable, so ShowCubeItem turns them on again on the next opening.
    /// </summary>
    public void OnDisable ()
    {
        for (int i = 0; i < ListCubeItem.Count; i++) {
            ListCubeItem [i].gameObject.SetActive (false);
        }
    }

    /// <summary>
    /// The static actions would otherwise keep references to this destroyed instance.
    /// </summary>
    public void OnDestroy ()
    {
        RemoveListeners ();
    }

    /// <summary>
    /// Opens one gift cube only when at least one remains. It then hides the garage menu by
    /// deactivating the grandparent of mainGarageUI's transform.
    /// </summary>
    public void OnCheckLevelUp ()
    {
        Debug.Log("OnCheckLevelUp");
        if (GetCurrentOpenBoxTypeRemain (LootBoxType.LEVEL_UP) > 0) {
            OnOpenCube (LootBoxType.LEVEL_UP, 1);
            ManualSingletonMono<GarageSceneController>.Instance.OnClickedMenuButtons ();
            ManualSingletonMono<GarageSceneController>.Instance.mainGarageUI.transform.parent.parent.gameObject.SetActive (false);
        }
    }

    /// <summary>
    /// Checks remaining boxes only once no card still has isEpic set. With two epic cards, the
    /// buttons appear after the second reveal, not the first.
    /// </summary>
    public void OnEpicCardOpened ()
    {
        bool finding = true;
        for (int i = 0; i < ListCubeItem.Count; i++) {
            if (ListCubeItem [i].isEpic) {
                finding = false;
                break;
            }
        }

        if (finding) {
            CheckRemainBox ();
        }
    }

    /// <summary>
    /// Init runs first to hide the last opening's cards and buttons. The enum value indexes
    /// ListCubeModel, so the array order must match LootBoxType.
    /// </summary>
    public void OnOpenCube (LootBoxType type, int amount)
    {
        Init ();
        currentOpenBoxType = type;
        ListCubeModel [(int)type].ActivateCube ();
        StartCoroutine (OpenLootBox (type, amount));
    }

    /// <summary>
    /// The PlayerMe subscription needs a loaded player, which Awake checks before calling this.
    /// </summary>
    private void AddListeners ()
    {
        OpenCube += OnOpenCube;
        OpenCubeEvents.OnCubeOpened += ShowItem;
        CubeItemUI.EpicCardOpened += OnEpicCardOpened;
        CheckLevelUp += OnCheckLevelUp;
        Singleton<SGPlayersManager>.Instance.PlayerMe.Property.remainStackEpicChanged += SetTextOpenMore;
    }

    private void RemoveListeners ()
    {
        OpenCube -= OnOpenCube;
        OpenCubeEvents.OnCubeOpened -= ShowItem;
        CubeItemUI.EpicCardOpened -= OnEpicCardOpened;
        CheckLevelUp -= OnCheckLevelUp;
        // Lets OnDestroy run even when no player was loaded.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null) {
            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.remainStackEpicChanged -= SetTextOpenMore;
        }
    }

    /// <summary>
    /// The count shown is read from the player's RemainStackEpic, not from the argument passed by
    /// the change event.
    /// </summary>
    public void SetTextOpenMore (int epicStack = 0)
    {
        TextOpenMore.text = "1 <color=#C62182FF>Epic Chip</color> Every 5 Kubiks" +
            "\n(" + Singleton<SGPlayersManager>.Instance.PlayerMe.Property.RemainStackEpic + " more to go)";
    }

    /// <summary>
    /// Sends the tutorial step to the server. The response is only logged.
    /// </summary>
    public void SaveStepTutorial (int _step)
    {
        OverloadSFS.Instance.Request<SaveStepTutorialResponse>(new SaveStepTutorialRequest(_step),
                (res, state, unit) => {
                    if (state == SGSFRequestUnit.State.Completed){
                        Debug.Log(res.ErrorCode);
                        if (res.ErrorCode == 0){
                                Debug.Log("Update Sucessful Step tutorial = " + res.stepTutorial);
                        }
                    }
                }
       );
    }

    /// <summary>
    /// The message pluralizes by count: 1 gives "Kubik" and 2 gives "Kubiks". With none pending,
    /// players below tutorial step 4 get the hint object instead.
    /// </summary>
    public void CheckOpenLevelUpCube ()
    {
        int remain = GetCurrentOpenBoxTypeRemain (LootBoxType.LEVEL_UP);
        if (remain > 0) {
            // The OK handler clears isFromLoginScene so a later Awake skips this offer, then opens
            // one cube through OnCheckLevelUp.
            UIManager.ShowMessage ("You got " + remain + " Gift Kubik" + (remain <= 1 ? string.Empty : "s") + ". Open now!", string.Empty, MessageBox.Buttons.OK, delegate (MessageBox.DialogResult call)
            {
                isFromLoginScene = false;
                OnCheckLevelUp();
                return true;
            });
        } else {
            if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.StepTutorial < 4) {
                Tutorial_EquipChip.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Runs only while Tutorial_Routine_Garage.PlayTutorial is set. Confirming shows the LEVEL_UP
    /// model and fills cards from the local tutorial reward list, with no open request sent.
    /// </summary>
    public void CheckOpenTutorialCube ()
    {
        if (Tutorial_Routine_Garage.PlayTutorial) {
            UIManager.ShowMessage ("You got 1 Gift Kubik. Open now!", string.Empty, MessageBox.Buttons.OK, delegate (MessageBox.DialogResult call) {
                ListCubeModel [(int)LootBoxType.LEVEL_UP].ActivateCube ();
                ManualSingletonMono<GarageSceneController>.Instance.OnClickedMenuButtons ();
                ManualSingletonMono<GarageSceneController>.Instance.mainGarageUI.transform.parent.parent.gameObject.SetActive (false);
                StartCoroutine (OpenTutorialBox ());
                return true;
            });

        }
    }

    /// <summary>
    /// Hides the card panel through the grandparent of the prefab's transform. It then shows the
    /// hint at tutorial step 2, or at step 3 once the player is level 2 or higher.
    /// </summary>
    public void OnCloseButtonClicked ()
    {
        CubeItemPrefab.transform.parent.parent.gameObject.SetActive (false);
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.StepTutorial == 2) {
            Debug.Log("Chip step: " + Singleton<SGPlayersManager>.Instance.PlayerMe.Property.StepTutorial);
            Tutorial_EquipChip.SetActive(true);
        } else if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.StepTutorial == 3 && Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level >= 2) {
            Debug.Log ("Skill step: " + Singleton<SGPlayersManager>.Instance.PlayerMe.Property.StepTutorial);
            Tutorial_EquipChip.SetActive (true);
        }
    }

    /// <summary>
    /// The epic progress text shows only for RARE boxes. Cards appear 0.05 s apart, so the fourth
    /// card (i = 3) waits 0.15 s.
    /// </summary>
    public void ShowItem ()
    {
        Transform parentT = ListCubeItem [0].transform.parent;
        TextOpenMore.gameObject.SetActive (currentOpenBoxType == LootBoxType.RARE);
        for (int i = 0; i < itemCount; i++) {
            StartCoroutine (ShowCubeItem (i * 0.05f, i));
        }

        // With an epic card present, OnEpicCardOpened runs this check after the reveal.
        if (!hasEpic) {
            CheckRemainBox ();
        }
    }

    /// <summary>
    /// Example: 3 COMMON left gives "3 Classic Kubiks left" and shows Continue, and Close is hidden
    /// only for LEVEL_UP. At 0 the text clears and Close plus the buy pair for that type appear.
    /// LEVEL_UP offers the Rare buttons, which Init prices with the Level costs.
    /// </summary>
    public void CheckRemainBox ()
    {
        int remain = GetCurrentOpenBoxTypeRemain (currentOpenBoxType);
        TextRemain.text = remain.ToString () + " " + GetBoxTypeName (currentOpenBoxType) + " Kubik" + (remain <= 1 ? string.Empty : "s") + " left";
        ButtonClose.gameObject.SetActive (currentOpenBoxType != LootBoxType.LEVEL_UP);
        if (remain > 0) {
            HideAllBuyButtons ();
            ButtonContinue.gameObject.SetActive (true);
        } else {
            TextRemain.text = string.Empty;
            ButtonClose.gameObject.SetActive (true);
            ButtonContinue.gameObject.SetActive (false);
            if (currentOpenBoxType == LootBoxType.RARE) {
                ButtonBuyPremium.gameObject.SetActive (true);
                ButtonBuyPremium5.gameObject.SetActive (true);
            } else if (currentOpenBoxType == LootBoxType.COMMON) {
                ButtonBuyClassic.gameObject.SetActive (true);
                ButtonBuyClassic5.gameObject.SetActive (true);
            } else if (currentOpenBoxType == LootBoxType.LEVEL_UP) {
                ButtonBuyRare.gameObject.SetActive (true);
                ButtonBuyRare5.gameObject.SetActive (true);
            }
        }
    }

    /// <summary>
    /// Opens at most five: with 7 left it asks for 5, and with 2 left it asks for 2.
    /// </summary>
    public void ContinueOpenCube ()
    {
        OnOpenCube (currentOpenBoxType, Mathf.Min (GetCurrentOpenBoxTypeRemain (currentOpenBoxType), 5));
    }

    /// <summary>
    /// Any other type, TUTORIAL included, is named Gift.
    /// </summary>
    public string GetBoxTypeName (LootBoxType type)
    {
        switch (type) {
            case LootBoxType.COMMON:
                return "Classic";
            case LootBoxType.RARE:
                return "Premium";
            default:
                return "Gift";
        }
    }

    /// <summary>
    /// Any type other than COMMON or RARE reads the level-up count.
    /// </summary>
    public int GetCurrentOpenBoxTypeRemain (LootBoxType type)
    {
        switch (type) {
            case LootBoxType.COMMON:
                return Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootCommon;
            case LootBoxType.RARE:
                return Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootRare;
            default:
                return Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootLevelUp;
        }
    }

    private void HideAllBuyButtons ()
    {
        ButtonBuyClassic.gameObject.SetActive (false);
        ButtonBuyClassic5.gameObject.SetActive (false);
        ButtonBuyPremium.gameObject.SetActive (false);
        ButtonBuyPremium5.gameObject.SetActive (false);
        ButtonBuyRare.gameObject.SetActive (false);
        ButtonBuyRare5.gameObject.SetActive (false);
    }

    private IEnumerator ShowCubeItem (float delay, int i)
    {
        yield return new WaitForSeconds (delay);
        ListCubeItem [i].gameObject.SetActive (true);
    }

    /// <summary>
    /// hasEpic is forced true so that ShowItem leaves the remaining-box check to OnEpicCardOpened.
    /// The itemCount of 3 matches the three rewards filled below.
    /// </summary>
    private IEnumerator OpenTutorialBox ()
    {
        currentOpenBoxType = LootBoxType.TUTORIAL;
        TextOpenMore.gameObject.SetActive (false);

        yield return new WaitForSeconds (0.5f);
        CubeItemPrefab.transform.parent.parent.gameObject.SetActive (true);

        hasEpic = true;
        itemCount = 3;

        List<ConfigRewardTutorialRecord> listReward = SGConfigManager.configRewardTutorial.Records;

        // Called only to grow the list to at least three cards. The cards it returns are not used
        // here.
        for (int i = 0; i < 3; i++) {
            GetCubeItem (i);
        }

        ListCubeItem [0].InitState ();
        // Reward 0 is shown as coins. Rewards 1 and 2 hold chip IDs resolved through the chip
        // config, so the reward list needs three records.
        ListCubeItem [0].SetInfo (listReward [0].name, string.Empty + listReward [0].rewardValue, ItemIcons [CoinIcon]);
        ListCubeItem [0].SetRarityColor (listReward [0].rarity, 1);

        ListCubeItem [1].InitState ();
        ConfigChipRecord chip = new ConfigChipRecord ().GetChipRecordByID (listReward [1].rewardValue);
        ListCubeItem [1].SetInfo (listReward [1].name, chip.name, ChipInfos.GetIconByTypeAndRarity (chip.type, chip.rarity));
        ListCubeItem [1].SetRarityColor (chip.rarity);

        ListCubeItem [2].InitState ();
        chip = new ConfigChipRecord ().GetChipRecordByID (listReward [2].rewardValue);
        ListCubeItem [2].SetInfo (listReward [2].name, chip.name, ChipInfos.GetIconByTypeAndRarity (chip.type, chip.rarity));
        ListCubeItem [2].SetRarityColor (chip.rarity);
        CustomMusicController.instance.PlaySFX("Audio/UI_sfx/sfx_overload_open_cube", 0.5f, CustomMusicController.VOLUME_SFX);

        // The LEVEL_UP model is animated even though currentOpenBoxType is TUTORIAL, because
        // CheckOpenTutorialCube activated that model.
        ListCubeModel [(int)LootBoxType.LEVEL_UP].OpenedAnim ();
        SaveStepTutorial (2);
        if (Facebook.Unity.FB.IsInitialized) {
            Facebook.Unity.FB.LogAppEvent ("fb_mobile_tutorial_completion_kubik", 2f, null);
        }
    }

    /// <summary>
    /// Shows the card panel, waits half a second, then requests amount boxes of this type. Cards
    /// are filled in the callback, and a non-zero error code only shows a message.
    /// </summary>
    private IEnumerator OpenLootBox (LootBoxType lootBoxType, int amount)
    {
        CubeItemPrefab.transform.parent.parent.gameObject.SetActive (true);
        TextOpenMore.gameObject.SetActive (false);

        yield return new WaitForSeconds (0.5f);
        OverloadSFS.Instance.Request<OpenLootBoxResponse> (new OpenLootBoxRequest (lootBoxType, amount),
            (res, state, unit) => {
                if (state == SGSFRequestUnit.State.Completed) {
                    if (res.ErrorCode == 0) {
                        
                        hasEpic = false;
                        itemCount = res.arrReward.Size ();
                        for (int i = 0; i < res.arrReward.Size (); i++) {
                            Sfs2X.Entities.Data.ISFSObject reward = res.arrReward.GetSFSObject (i);
                            // The first matching key decides the card, checked in order: coin,
                            // newChip, scrapConverted, craftSkin.
                            if (reward.ContainsKey ("coin")) {
                                // Pack rarity is shifted up by one, so a server value of 2 becomes
                                // card rarity 3 and an epic card. Without the key the rarity stays
                                // 0.
                                int coinRarity = 0;
                                if (reward.ContainsKey ("rarityCoinPack")) {
                                    coinRarity = reward.GetInt ("rarityCoinPack") + 1;
                                }

                                var coinItem = GetCubeItem (i);
                                coinItem.InitState ();
                                coinItem.SetInfo ("Coins", string.Empty + reward.GetInt ("coin"), ItemIcons [CoinIcon]);
                                coinItem.SetRarityColor (coinRarity, 1);

                                // Once any card reaches rarity 3, hasEpic stays true.
                                if (!hasEpic) {
                                    hasEpic = coinRarity == 3;
                                }
                            } else if (reward.ContainsKey ("newChip")) {

                                var chipItem = GetCubeItem (i);
                                chipItem.InitState ();
                                ConfigChipRecord chip = new ConfigChipRecord ().GetChipRecordByID (reward.GetInt ("newChip"));
                                chipItem.SetInfo ("Chip", chip.name, ChipInfos.GetIconByTypeAndRarity (chip.type, chip.rarity));
                                chipItem.SetRarityColor (chip.rarity);

                                if (!hasEpic) {
                                    hasEpic = chip.rarity == 3;
                                }
                            } else if (reward.ContainsKey ("scrapConverted")) {

                                // A converted duplicate shows the chip it would have been, plus
                                // the scrapReward amount passed to SetConverted.
                                Sfs2X.Entities.Data.ISFSObject scrapConverted = reward.GetSFSObject ("scrapConverted");
                                int chipConverted = scrapConverted.GetInt ("chipConverted");
                                int scrapIcon = scrapConverted.GetInt ("scrapReward");

                                var scrapItem = GetCubeItem (i);
                                scrapItem.InitState ();
                                ConfigChipRecord chip = new ConfigChipRecord ().GetChipRecordByID (chipConverted);
                                scrapItem.SetInfo ("Chip", chip.name, ChipInfos.GetIconByTypeAndRarity (chip.type, chip.rarity));
                                scrapItem.SetRarityColor (chip.rarity);
                                scrapItem.SetConverted (scrapIcon);

                                if (!hasEpic) {
                                    hasEpic = chip.rarity == 3;
                                }
                            } else if (reward.ContainsKey ("craftSkin")) {
                                int skinRarity = 0;
                                if (reward.ContainsKey ("raritySkinPack")) {
                                    skinRarity = reward.GetInt ("raritySkinPack") + 1;
                                }

                                var skinItem = GetCubeItem (i);
                                skinItem.InitState ();
                                skinItem.SetInfo (SGLocalizationManager.GetString ("unit_Skin"), string.Empty + reward.GetInt ("craftSkin"), ItemIcons [CraftIcon]);
                                // item_type 2 lights a shard icon in SetRarityColor.
                                skinItem.SetRarityColor (skinRarity, 2);

                                if (!hasEpic) {
                                    hasEpic = skinRarity == 3;
                                }
                            }
                        }

                        // The sound and animation start only after every card is prepared.
                        // ShowItem reveals the cards later, when OnCubeOpened fires.
                        CustomMusicController.instance.PlaySFX("Audio/UI_sfx/sfx_overload_open_cube", 0.5f, CustomMusicController.VOLUME_SFX);
                        ListCubeModel [(int)lootBoxType].OpenedAnim ();
                    } else {
                        UIManager.ShowMessage ("Network error! Error code: " + res.ErrorCode);
                    }
                }
            });
    }

    /// <summary>
    /// Callers ask for indices in increasing order from 0. A missing index is therefore always the
    /// next one, and one created card fills it.
    /// </summary>
    public CubeItemUI GetCubeItem (int i)
    {
        if (i < ListCubeItem.Count) {
            return ListCubeItem [i];
        } else {
            return CreateCubeItem ();
        }
    }

    /// <summary>
    /// A new card goes under ContentObj at the local origin with the prefab's scale, starts hidden
    /// and joins the list.
    /// </summary>
    public CubeItemUI CreateCubeItem ()
    {
        GameObject cubeObj = Instantiate (CubeItemPrefab);
        CubeItemUI cubeItem = cubeObj.GetComponent<CubeItemUI> ();
        cubeItem.transform.SetParent (ContentObj.transform);
        cubeItem.transform.localScale = CubeItemPrefab.transform.localScale;
        cubeItem.transform.localPosition = Vector3.zero;
        cubeItem.gameObject.SetActive (false);
        ListCubeItem.Add (cubeItem);
        return cubeItem;
    }
}
