/*
 * Drives one shop entry: it shows a package's contents, checks whether a one-time package is
 * already owned, and starts real-money or gem purchases. Store purchases first check the server
 * connection, optionally log an add-to-cart event to Facebook, then pass productID to Purchaser.
 * Gem purchases compare the player's gems with the number shown in lbPrice, ask for confirmation,
 * and send a server request; for boost items the response raises the local boost values and
 * refreshes the countdown timer and garage icons. LoadInfo fills the labels and id from the
 * special-purchase config, and CheckLimit then compares that id with the player's bought list.
 */
using Pathfinding.ClipperLib;
using Sfs2X.Entities;
using RALNEREX.SFS2X.Network;
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class PurchaseItem : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake and never replaced or cleared here, so later items in the
    /// same shop do not take it over.
    /// </summary>
    public static PurchaseItem Instance;

    [Header("Text")]
    public Text lbTitle;
    public Text lbAmountItem;
    public Text lbPrice;
    public Text lbBonus;
    public Text lbExpiredItem;
    public Text lbMatchItem;
    public Text lbPopular;
    public Text TextAmountGem;
    public Text TextAmountCoin;
    public Text TextAmountShard;
    public Text TextAmountScrap;
    public Text TextAmountBoost;
    public Text TextGemRewardDaily;
    public Text TextScrapRewardDaily;

    [Header("Others")]
    public TypeBuy typeBuy;
    public Button ButtonPurchase;
    public Image ImgIcon;
    public Image ImageBorder;

    [Header("Color")]
    public Color[] packageColor;
    public Color[] namePackageColor;

    private string pathIcon;
    /// <summary>
    /// For packages, LoadInfo fills this from the config's stt as a string, and CheckLimit looks it
    /// up in the player's bought-package list, so LoadInfo has to run before CheckLimit for the two
    /// to match.
    /// </summary>
    public string id;
    public string productID;
    public int coinPackID;
    public int boostItemID;

    /// <summary>
    /// Setting the path also loads the sprite and resizes the icon to the sprite's native size, so
    /// assigning a path is enough to update the image.
    /// </summary>
    public string PathIcon
    {
        get
        {
            return this.pathIcon;
        }
        set
        {
            this.pathIcon = value;
            this.ImgIcon.sprite = SpriteRepository.GetUISprite(this.pathIcon);
            this.ImgIcon.SetNativeSize();
        }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Hides the label when the amount is zero or negative. Otherwise it shows "x" plus the amount,
    /// e.g. 100 gives "x100", or, for time, the amount plus "h", e.g. 48 gives "48h".
    /// </summary>
    private void SetTextAmount(Text text, int amount, bool isTime = false)
    {
        text.gameObject.SetActive(amount > 0);
        text.text = !isTime ? "x" + amount : amount + "h";
    }

    /// <summary>
    /// Only package entries can be marked as owned; other buy types and a missing player or bought
    /// list leave the entry unchanged.
    /// </summary>
    public void CheckLimit()
    {
        if (this.typeBuy == TypeBuy.Package)
        {
            if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
            {
                if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IDSpecialPurchaseWasBought != null
                && Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IDSpecialPurchaseWasBought.Contains(this.id))
                {
                    ButtonPurchase.gameObject.SetActive(false);
                    lbAmountItem.text = "OWNED";
                    lbPrice.text = "PURCHASED";
                }
            }
        }
    }

    /// <summary>
    /// Forces the owned state without any check, for callers that already know this package was
    /// bought.
    /// </summary>
    public void UpdateCheckLimit()
    {
        ButtonPurchase.gameObject.SetActive(false);
        lbAmountItem.text = "OWNED";
        lbPrice.text = "PURCHASED";
    }

    public void OnClickedPurchaseMembership()
    {
        // Refuses a new membership purchase while one is active, before any connection check or
        // store call.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IsMembership)
        {
            UIManager.ShowMessage("Your Membership Is Still Active");
            return;
        }

        if (OverloadSFS.Instance.SFS.IsConnected == false)
        {
            OverloadSFS.Instance.ShowNetworkError("Disconnected from server! Please Re-login");
            return;
        }

        if (FB.IsInitialized)
        {
            ConfigMemberShipRecord config = SGConfigManager.configMembership.GetConfigByProductID(productID);
            // Logs the add-to-cart event with the config's gem amount as its value; the lookup is
            // by productID, and only when the Facebook SDK is initialized.
            FB.LogAppEvent("fb_mobile_add_to_cart", config.gem, null);
        }

        // The purchase callback is empty, so nothing here reacts to the result of the store
        // purchase.
        if (Purchaser.instance != null) Purchaser.instance.BuyProductID(productID, (PurchaseUnit cb) => { });
    }

    public void OnClickedSpecialPurchase()
    {
        if (OverloadSFS.Instance.SFS.IsConnected == false)
        {
            OverloadSFS.Instance.ShowNetworkError("Disconnected from server! Please Re-login");
            return;
        }

        if (FB.IsInitialized)
        {
            // Same logging as the other store purchases, but the value comes from the
            // special-purchase config.
            ConfigSpecialPurchaseRecord config = SGConfigManager.configSpecialPurchase.GetConfigByProductID(productID);
            FB.LogAppEvent("fb_mobile_add_to_cart", config.gemPurchase, null);
        }

        if (Purchaser.instance != null) Purchaser.instance.BuyProductID(productID, (PurchaseUnit cb) => { });
    }

    public void OnClickedPurchaseRentCar()
    {
        if (OverloadSFS.Instance.SFS.IsConnected == false)
        {
            OverloadSFS.Instance.ShowNetworkError("Disconnected from server! Please Re-login");
            return;
        }

        // Unlike the other store purchases, no analytics event is logged for a car rental, only
        // the connection check and the store call.
        if (Purchaser.instance != null) Purchaser.instance.BuyProductID(productID, (PurchaseUnit cb) => { });
    }

    public void OnClickedPurchaseSkinPackage()
    {
        if (OverloadSFS.Instance.SFS.IsConnected == false)
        {
            OverloadSFS.Instance.ShowNetworkError("Disconnected from server! Please Re-login");
            return;
        }

        if (Purchaser.instance != null) Purchaser.instance.BuyProductID(productID, (PurchaseUnit cb) => { });
    }

    public void OnClickedPurchase()
    {
        if (OverloadSFS.Instance.SFS.IsConnected == false)
        {
            OverloadSFS.Instance.ShowNetworkError("Disconnected from server! Please Re-login");
            return;
        }

        if (FB.IsInitialized)
        {
            ConfigPurchaseRecord config = SGConfigManager.configPurchase.GetConfigByProductID(productID);
            FB.LogAppEvent("fb_mobile_add_to_cart", config.gemPurchase, null);
        }

        if (Purchaser.instance != null) Purchaser.instance.BuyProductID(productID, (PurchaseUnit cb) => { });
    }

    public void OnClickedBuyCoin()
    {
        // The price is read back from the label, so lbPrice must hold a plain integer for gem
        // purchases; the server still repeats the gem check and can answer NOT_ENOUGH_GEM.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem < int.Parse(lbPrice.text))
        {
            UIManager.ShowMessage("Not Enough Gem! Do you want to buy more?", string.Empty, MessageBox.Buttons.YesNo, call =>
            {
                if (call == MessageBox.DialogResult.Yes)
                {
                    // Choosing Yes opens the gem shop through the same action as the news popup's
                    // OpenGemShop.
                    UserInfoController.Instance.OnClickedActionButton("ToggleGem");
                }
                return true;
            });
        }
        else
        {
            UIManager.ShowMessage("Are you sure to buy this pack?", string.Empty, MessageBox.Buttons.YesNo, callback =>
            {
                if (callback == MessageBox.DialogResult.Yes)
                {
                    OverloadSFS.Instance.Request<BuyCoinResponse>(
                    new BuyCoinRequest(coinPackID),
                    (res, state, unit) =>
                    {
                        // Only completed requests show feedback; other request states end
                        // silently.
                        if (state == SGSFRequestUnit.State.Completed)
                        {
                            if (res.ErrorCode == SGSFErrorCode.NO_ERROR)
                            {
                                UIManager.ShowMessage("Purchase Successful");
                            }
                            else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_GEM)
                            {
                                UIManager.ShowMessage("Not Enough gem", "Error");
                            }
                            else
                            {
                                UIManager.ShowMessage("Network error! Error code: " + res.ErrorCode);
                            }
                        }
                    }, null, 15);
                }
                return true;
            });
        }
    }

    public void OnClickedBuyBoostExpItem()
    {
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem < int.Parse(lbPrice.text))
        {
            UIManager.ShowMessage("Not Enough Gem! Do you want to buy more?", string.Empty, MessageBox.Buttons.YesNo, call =>
            {
                if (call == MessageBox.DialogResult.Yes)
                {
                    UserInfoController.Instance.OnClickedActionButton("ToggleGem");
                }
                return true;
            });
        }
        else
        {
            UIManager.ShowMessage("Buy this pack for " + lbPrice.text + " gems?", "Confirm", MessageBox.Buttons.YesNo, callback =>
            {
                if (callback == MessageBox.DialogResult.Yes)
                {
                    OverloadSFS.Instance.Request<BuyBoostExpItemResponse>(
                   new BuyBoostExpItemRequest(boostItemID),
                   (res, state, unit) =>
                   {
                       if (state == SGSFRequestUnit.State.Completed)
                       {
                           if (res.ErrorCode == SGSFErrorCode.NO_ERROR)
                           {
                               // Local boost values are raised only when the server sends a larger
                               // one, so a stale response cannot shorten an active boost.
                               if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch < res.userBoostExpMatch)
                               {
                                   Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch = res.userBoostExpMatch;

                                   CountDownExpiredItemUI.instance.lbExpiredExpBoostItem.text = "EXP Boost Expries In";
                                   CountDownExpiredItemUI.instance.lbExpiredExpBoostItem.text += " - " + res.userBoostExpMatch + " Matches";
                               }

                               if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredExp < res.userBoostExpriedExp)
                               {
                                   Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredExp = res.userBoostExpriedExp;

                                   // Remaining boost time is the expiry minus the purchase time,
                                   // e.g. 7200 and 3600 give 3600. It is passed as the EXP
                                   // argument while the coin boost keeps its current remainder
                                   // from GlobalTimer.
                                   long secExpiriedTime = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredExp - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuyBoostItemAt;
                                   GlobalTimer.Instance.SetCountDownBoostItemByHour(secExpiriedTime, GlobalTimer.Instance.SecRemainBoostCoinByHour);
                                   CountDownExpiredItemUI.instance.UpdateExpriedExpTime();
                               }

                               // The EXP boost icon and label are shown when any matches remain or
                               // the expiry lies after the purchase time; nothing here hides them.
                               if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch > 0 || (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredExp - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuyBoostItemAt) > 0)
                               {
                                   ManualSingletonMono<GarageSceneController>.Instance.boostExpIcon.gameObject.SetActive(true);
                                   CountDownExpiredItemUI.instance.lbExpiredExpBoostItem.gameObject.SetActive(true);
                               }

                               UIManager.ShowMessage("Purchase Successful");
                           }
                           else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_GEM)
                           {
                               UIManager.ShowMessage("Not Enough Gem", "ERROR");
                           }
                           else
                           {
                               UIManager.ShowMessage("Network Error! Error Code: " + res.ErrorCode);
                           }
                       }
                   }, null, 15);
                }
                return true;
            });
        }
    }

    public void OnClickedBuyBoostCoinItem()
    {
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem < int.Parse(lbPrice.text))
        {
            UIManager.ShowMessage("Not Enough Gem! Do you want to buy more?", string.Empty, MessageBox.Buttons.YesNo, call =>
            {
                if (call == MessageBox.DialogResult.Yes)
                {
                    UserInfoController.Instance.OnClickedActionButton("ToggleGem");
                }
                return true;
            });
        }
        else
        {
            UIManager.ShowMessage("Buy this pack for " + lbPrice.text + " gems?", "Confirm", MessageBox.Buttons.YesNo, callback =>
            {
                if (callback == MessageBox.DialogResult.Yes)
                {
                    OverloadSFS.Instance.Request<BuyBoostCoinItemResponse>(
                    new BuyBoostCoinItemRequest(boostItemID),
                    (res, state, unit) =>
                    {
                        if (state == SGSFRequestUnit.State.Completed)
                        {
                            if (res.ErrorCode == SGSFErrorCode.NO_ERROR)
                            {
                                // Mirrors the EXP boost handler for coins: match count and expiry
                                // only grow, and the label text is rebuilt from the server's match
                                // count.
                                if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch < res.userBoostCoinMatch)
                                {
                                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch = res.userBoostCoinMatch;

                                    CountDownExpiredItemUI.instance.lbExpiredCoinBoostItem.text = "Coin Boost Expries In";
                                    CountDownExpiredItemUI.instance.lbExpiredCoinBoostItem.text += " - " + res.userBoostCoinMatch + " Matches";
                                }

                                if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredCoin < res.userBoostExpriedCoin)
                                {
                                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredCoin = res.userBoostExpriedCoin;

                                    long secExpiriedTime = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredCoin - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuyBoostItemAt;
                                    // Argument order is EXP first and coin second, so here the EXP
                                    // remainder is kept and only the coin countdown changes.
                                    GlobalTimer.Instance.SetCountDownBoostItemByHour(GlobalTimer.Instance.SecRemainBoostExpByHour, secExpiriedTime);
                                    CountDownExpiredItemUI.instance.UpdateExpriedCoinTime();
                                }

                                // The coin boost icon and label are shown when any coin matches
                                // remain or the coin expiry lies after the purchase time.
                                if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch > 0 || (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredCoin - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuyBoostItemAt) > 0)
                                {
                                    ManualSingletonMono<GarageSceneController>.Instance.boostCoinIcon.gameObject.SetActive(true);
                                    CountDownExpiredItemUI.instance.lbExpiredCoinBoostItem.gameObject.SetActive(true);
                                }

                                UIManager.ShowMessage("Purchase Successful");
                            }
                            else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_GEM)
                            {
                                UIManager.ShowMessage("Not Enough Gem", "ERROR");
                            }
                            else
                            {
                                UIManager.ShowMessage("Network Error! Error Code: " + res.ErrorCode);
                            }
                        }
                    }, null, 15);
                }
                return true;
            });
        }
    }

    public void LoadInfo()
    {
        // Only package entries are filled; other buy types keep whatever the scene already shows.
        switch (typeBuy)
        {
            case TypeBuy.Package:
                ConfigSpecialPurchaseRecord config = SGConfigManager.configSpecialPurchase.GetConfigByProductID(productID);
                if (config != null)
                {
                    id = config.stt.ToString();

                    // Icon
                    PathIcon = config.icon;

                    // Title
                    lbTitle.text = config.title;
                    // Colors and content amounts are applied only to packages with stt of 3 or
                    // less, and typePackage indexes namePackageColor, so it must stay within that
                    // array.
                    if (config.stt <= 3)
                    {
                        lbTitle.color = namePackageColor[config.typePackage];

                        SetTextAmount(this.TextAmountGem, config.gemPurchase);
                        SetTextAmount(this.TextAmountCoin, config.coinPurchase);
                        SetTextAmount(this.TextAmountShard, config.skinShardPurchase);
                        SetTextAmount(this.TextAmountScrap, config.scrapPurchase);
                        // Boost days are shown in hours, e.g. 2 days gives "48h"; zero days hides
                        // the label.
                        SetTextAmount(this.TextAmountBoost, config.dayExpBoost * 24, true);
                    }
                }
                break;
        }
    }
}
