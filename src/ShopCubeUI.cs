/*
 * Drives a shop panel that sells three kinds of cube, bought singly or in bulk, plus a free
 * classic cube that comes back on a timer. Start fills the price labels from shop config record 1.
 * It also decides whether the free button or the paid classic buttons show. While the free cube is
 * not ready, a repeating one-second countdown polls GlobalTimer until it reaches zero, then brings
 * the free button back. Each Buy method checks the player's coin or gem balance locally and offers
 * the top-up screen when it is short. Otherwise it hands off to BuyLootBox, which sends the server
 * request and, on success, opens the cube through OpenCubeUI.OpenCube.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RALNEREX.SFS2X.Network;

public class ShopCubeUI : MonoBehaviour
{
    [Header("Texts")]
    public Text TextOpenMore;
    public Text TextClasscicCubePrice1;
    public Text TextClasscicCubePrice5;
    public Text TextRareCubePrice1;
    public Text TextRareCubePrice5;
    public Text TextPremiumCubePrice1;
    public Text TextPremiumCubePrice5;
    public Text lbCountDownNextFree;

    [Header("Buttons")]
    public Button classicCubeBtn1;
    public Button classicCubeBtn5;
    public Button classicCubeBtnFree;

    [Header("GameObjects")]
    public GameObject notiFreeKubik;
    public GameObject notiFreeKubikTopMenu;

    [Header("Others")]
    public UserInfoController userInfoController;
    public OpenCubeUI openCubeUI;
    /// <summary>
    /// Shop config record 1, loaded in Start. BuyPremiumCube and BuyRareCube load it themselves
    /// when it is still null, so they also work before Start has run.
    /// </summary>
    private ConfigShopRecord shop;
    void Start()
    {
        shop = SGConfigManager.configShop.GetConfigByID(1);

        TextClasscicCubePrice1.text = string.Empty + shop.costBuyLootCommon;
        // The bulk price is the configured bulk cost minus a tenth, truncated to an int. A bulk
        // cost of 500 gives a percent of 50 and a shown price of 450. The Buy methods repeat this
        // arithmetic, so the label and the balance check agree.
        int percent = (int)(shop.costBuyLootCommonMax / 10);
        TextClasscicCubePrice5.text = string.Empty + (shop.costBuyLootCommonMax - percent);

        // Rare cube labels read the costBuyLootLevel fields and Premium labels read the
        // costBuyLootRare fields, matching the fields that BuyRareCube and BuyPremiumCube check.
        TextRareCubePrice1.text = string.Empty + shop.costBuyLootLevel;
        percent = (int)(shop.costBuyLootLevelMax / 10);
        TextRareCubePrice5.text = string.Empty + (shop.costBuyLootLevelMax - percent);

        TextPremiumCubePrice1.text = string.Empty + shop.costBuyLootRare;
        percent = (int)(shop.costBuyLootRareMax / 10);
        TextPremiumCubePrice5.text = string.Empty + (shop.costBuyLootRareMax - percent);


        // The free cube counts as available when its reset time is earlier than the login time
        // stored for boost items; then the paid classic buttons hide and no countdown runs.
        // Otherwise the paid buttons show, and CountDownForFreeLootBox runs every second, starting
        // one second from now.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.TimeResetFreeLootBox < Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurrentLoginAtForBoostItem)
        {
            classicCubeBtn1.gameObject.SetActive(false);
            classicCubeBtn5.gameObject.SetActive(false);
            classicCubeBtnFree.gameObject.SetActive(true);
            lbCountDownNextFree.text = string.Empty;
        }
        else
        {
            classicCubeBtn1.gameObject.SetActive(true);
            classicCubeBtn5.gameObject.SetActive(true);
            classicCubeBtnFree.gameObject.SetActive(false);
            InvokeRepeating("CountDownForFreeLootBox", 1, 1);
        }


        // SetTextOpenMore ignores its argument and reads RemainStackEpic directly, so passing 0
        // here just fills the label once. Removing the handler before adding it keeps it from
        // being registered twice on the same event.
        SetTextOpenMore(0);
        Singleton<SGPlayersManager>.Instance.PlayerMe.Property.remainStackEpicChanged -= SetTextOpenMore;
        Singleton<SGPlayersManager>.Instance.PlayerMe.Property.remainStackEpicChanged += SetTextOpenMore;
    }

    void OnDestroy()
    {
        // Unsubscribing on destroy stops the player's event from calling into a destroyed
        // component. The null check covers the case where the player object is already gone.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.remainStackEpicChanged -= SetTextOpenMore;
        }
    }

    /// <summary>
    /// The signature matches the Action&lt;int&gt; shape of remainStackEpicChanged. The passed
    /// count is not used; the label always shows the current RemainStackEpic value.
    /// </summary>
    public void SetTextOpenMore(int epicStack = 0)
    {
        TextOpenMore.text = "1 <color=#C62182FF>Epic Chip</color> Every 5 Kubiks\n("
            + Singleton<SGPlayersManager>.Instance.PlayerMe.Property.RemainStackEpic
            + " more to go)";
    }
    /// <summary>
    /// Classic Cube functions action
    /// </summary>
    public void BuyClassicCube(bool isMax)
    {

        // costMax uses the same minus-a-tenth rule as the bulk label set in Start.
        int percent = (int)(shop.costBuyLootCommonMax / 10);
        int costMax = shop.costBuyLootCommonMax - percent;

        // This first check compares the balance with the single price, even for a bulk purchase. A
        // player who fails it gets the top-up offer; choosing Yes opens the coin panel,
        // reactivates the garage UI and reinitialises openCubeUI.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin < shop.costBuyLootCommon)
        {
            UIManager.ShowMessage("Not Enough Coin! Do you want to buy more?", string.Empty, MessageBox.Buttons.YesNo,
            (call) =>
            {
                if (call == MessageBox.DialogResult.Yes)
                {
                    userInfoController.OnClickedActionButton("ToggleCoin");
                    ManualSingletonMono<GarageSceneController>.Instance.SetActiveGarageUI(true);
                    openCubeUI.Init();
                }
                return true;
            });
        }
        else
        {
            int amount = 1;
            // For a bulk purchase the amount becomes buyLootCommonMax, and the balance must also
            // cover the discounted bulk price. If it does not, the same top-up dialog shows and no
            // request is sent.
            if (isMax)
            {
                amount = shop.buyLootCommonMax;
                if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin < shop.costBuyLootCommon
                    || Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin < costMax)
                {
                    UIManager.ShowMessage("Not Enough Coin! Do you want to buy more?", string.Empty, MessageBox.Buttons.YesNo,
                    (call) =>
                    {
                        if (call == MessageBox.DialogResult.Yes)
                        {
                            userInfoController.OnClickedActionButton("ToggleCoin");
                            ManualSingletonMono<GarageSceneController>.Instance.SetActiveGarageUI(true);
                            openCubeUI.Init();
                        }
                        return true;
                    });

                    return;

                }
            }
            // Only reached when the local checks pass; the response can still carry
            // NOT_ENOUGH_COIN.
            BuyLootBox(LootBoxType.COMMON, amount);
        }
    }

    /// <summary>
    /// Premium Cube function action
    /// </summary>
    public void BuyPremiumCube(bool isMax)
    {
        if (shop == null)
        {
            shop = SGConfigManager.configShop.GetConfigByID(1);
        }
        // Same flow as BuyClassicCube, but paid in gems against the costBuyLootRare fields and
        // buying LootBoxType.RARE. The top-up dialog opens the gem panel.
        int percent = (int)(shop.costBuyLootRareMax / 10);
        int costMax = shop.costBuyLootRareMax - percent;
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem < shop.costBuyLootRare)
        {
            UIManager.ShowMessage("Not Enough Gem! Do you want to buy more?", string.Empty, MessageBox.Buttons.YesNo,
            (call) =>
            {
                if (call == MessageBox.DialogResult.Yes)
                {
                    userInfoController.OnClickedActionButton("ToggleGem");
                    ManualSingletonMono<GarageSceneController>.Instance.SetActiveGarageUI(true);
                    openCubeUI.Init();
                }
                return true;
            });
        }
        else
        {
            int amount = 1;
            if (isMax)
            {
                amount = shop.buyLootRareMax;
                if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem < shop.costBuyLootRare
                    || Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem < costMax)
                {
                    UIManager.ShowMessage("Not Enough Gem! Do you want to buy more?", string.Empty, MessageBox.Buttons.YesNo,
                    (call) =>
                    {
                        if (call == MessageBox.DialogResult.Yes)
                        {
                            userInfoController.OnClickedActionButton("ToggleGem");
                            ManualSingletonMono<GarageSceneController>.Instance.SetActiveGarageUI(true);
                            openCubeUI.Init();
                        }
                        return true;
                    });
                    return;
                }
            }
            BuyLootBox(LootBoxType.RARE, amount);
        }
    }
    /// <summary>
    /// Rare Cube Action
    /// </summary>
    public void BuyRareCube(bool isMax)
    {
        if (shop == null)
        {
            shop = SGConfigManager.configShop.GetConfigByID(1);
        }
        // Paid in gems like BuyPremiumCube, but checked against the costBuyLootLevel fields, and
        // it requests LootBoxType.LEVEL_UP.
        int percent = (int)(shop.costBuyLootLevelMax / 10);
        int costMax = shop.costBuyLootLevelMax - percent;
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem < shop.costBuyLootLevel)
        {
            UIManager.ShowMessage("Not Enough Gem! Do you want to buy more?", string.Empty, MessageBox.Buttons.YesNo,
            (call) =>
            {
                if (call == MessageBox.DialogResult.Yes)
                {
                    userInfoController.OnClickedActionButton("ToggleGem");
                    ManualSingletonMono<GarageSceneController>.Instance.SetActiveGarageUI(true);
                    openCubeUI.Init();
                }
                return true;
            });
        }
        else
        {
            int amount = 1;
            if (isMax)
            {
                amount = shop.buyLootLevelMax;
                if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem < shop.costBuyLootLevel
                    || Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem < costMax)
                {
                    UIManager.ShowMessage("Not Enough Gem! Do you want to buy more?", string.Empty, MessageBox.Buttons.YesNo,
                    (call) =>
                    {
                        if (call == MessageBox.DialogResult.Yes)
                        {
                            userInfoController.OnClickedActionButton("ToggleGem");
                            ManualSingletonMono<GarageSceneController>.Instance.SetActiveGarageUI(true);
                            openCubeUI.Init();
                        }
                        return true;
                    });
                    return;
                }
            }
            BuyLootBox(LootBoxType.LEVEL_UP, amount);
        }
    }

    /// <summary>
    /// action for button free Cube
    /// </summary>
    public void OnClickedFreeLootBox()
    {
        // There is no balance check here. Claiming relies on the free button only being active
        // when Start or the countdown has turned it on.
        int amount = 1;
        BuyLootBox(LootBoxType.FREE, amount);
    }

    /// <summary>
    /// function buy loot box
    /// </summary>
    /// <param name="lootBoxType">by cube type</param>
    /// <param name="amount">amount to buy</param>
    private void BuyLootBox(LootBoxType lootBoxType, int amount)
    {
        Debug.Log("LootBoxType " + lootBoxType);
        // The callback acts only when the request state is Completed; any other state leaves the
        // UI unchanged. On NO_ERR it hides the garage UI before opening the cube.
        OverloadSFS.Instance.Request<BuyLootBoxResponse>(new BuyLootBoxRequest(lootBoxType, amount), (res, state, unit) =>
        {
            if (state == SGSFRequestUnit.State.Completed)
            {
                if (res.ErrorCode == SGSFErrorCode.NO_ERR)
                {
                    ManualSingletonMono<GarageSceneController>.Instance.SetActiveGarageUI(false);
                    // A successful free claim hides both free-cube notifications and restarts the
                    // global countdown from BuyBoostItemAt and TimeResetFreeLootBox. It then swaps
                    // back to the paid classic buttons and restarts the per-second countdown.
                    if (lootBoxType == LootBoxType.FREE)
                    {
                        notiFreeKubik.gameObject.SetActive(false);
                        notiFreeKubikTopMenu.gameObject.SetActive(false);
                        // The captured type is rewritten to COMMON, so OpenCube below plays a
                        // classic cube rather than a FREE one.
                        lootBoxType = LootBoxType.COMMON;
                        GlobalTimer.Instance.SetCountDownForResetFreeLootBox(Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuyBoostItemAt, Singleton<SGPlayersManager>.Instance.PlayerMe.Property.TimeResetFreeLootBox);


                        classicCubeBtn1.gameObject.SetActive(true);
                        classicCubeBtn5.gameObject.SetActive(true);
                        classicCubeBtnFree.gameObject.SetActive(false);
                        InvokeRepeating("CountDownForFreeLootBox", 1, 1);
                    }

                    // OpenCube is a static delegate that may have no subscriber, hence the null
                    // check.
                    if (OpenCubeUI.OpenCube != null)
                        OpenCubeUI.OpenCube(lootBoxType, amount);
                }
                else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_GEM)
                {
                    UIManager.ShowMessage("Not Enough Gem");
                }
                else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_COIN)
                {
                    UIManager.ShowMessage("Not Enough Coin ");
                }
                else
                {
                    // Error codes other than the two balance codes are only logged, and the player
                    // sees no message.
                    Debug.Log(res.ErrorCode);
                }
            }
        });
    }


    /// <summary>
    /// count down to open free loot box
    /// </summary>
    private void CountDownForFreeLootBox()
    {
        // Reads the remaining time from the shared GlobalTimer on each tick instead of counting
        // locally. At zero or below it stops repeating, brings back the free button and both
        // notifications, and clears the label.
        long sec = GlobalTimer.Instance.SecRemainToResetFreeLootBox;
        lbCountDownNextFree.text = ParseTime(sec);
        if (sec <= 0)
        {
            CancelInvoke("CountDownForFreeLootBox");
            classicCubeBtn1.gameObject.SetActive(false);
            classicCubeBtn5.gameObject.SetActive(false);
            classicCubeBtnFree.gameObject.SetActive(true);

            notiFreeKubik.gameObject.SetActive(true);
            notiFreeKubikTopMenu.gameObject.SetActive(true);
            lbCountDownNextFree.text = string.Empty;
        }
    }
    /// <summary>
    /// parse from milis to string
    /// </summary>
    private string ParseTime(long _milis)
    {
        // Treats its argument as milliseconds and takes whole hours, then minutes and seconds from
        // the remainders, each formatted with two digits. For 5,025,000 this gives 1 hour, then
        // 1,425,000 left for 23 minutes and 45,000 for 45 seconds, so the text is NEXT FREE IN 01
        // : 23 : 45.
        string ret = "NEXT FREE IN ";
        // The divisions run on longs, so the fractions are dropped before the values become
        // doubles.
        double hours = _milis / (1000 * 3600);
        double mins = (_milis % (1000 * 3600)) / (1000 * 60);
        double sec = (_milis % (1000 * 3600)) % (1000 * 60) / 1000;
        ret += hours.ToString("00") + " : " + mins.ToString("00") + " : " + sec.ToString("00");
        return ret;
    }

}
