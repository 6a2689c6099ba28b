/*
 * Fills a shop panel with purchase entries chosen by typeBuy: gem packs, coin packs, coin or EXP
 * boosts, special packages followed by car rentals, or memberships. Start clears the content
 * container and creates one PurchaseItem per record of the matching static SGConfigManager table,
 * writing IDs, labels and prices into it. Store-backed entries take the localized price from
 * Purchaser's store controller when that controller exists and otherwise show the config price
 * string. OnEnable runs on every show and toggles the boost countdown labels on the shared
 * CountDownExpiredItemUI. UpdateCheckLimitSpecialPurchase later refreshes package entries the
 * player has already bought.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseUI : MonoBehaviour
{
    public TypeBuy typeBuy;
    /// <summary>
    /// Parent for the spawned entries; Start deletes its existing children before filling it, and
    /// UpdateCheckLimitSpecialPurchase expects every child to carry a PurchaseItem.
    /// </summary>
    public GameObject content;
    /// <summary>
    /// Template for most entry types; rentCarPrefab is used only for car rentals, and
    /// skinPackagePrefab only for packages whose stt is above 3.
    /// </summary>
    public PurchaseItem itemPrefab;
    public PurchaseItem rentCarPrefab;
    public PurchaseItem skinPackagePrefab;

    public Text lbExpiredExpBoostItem;
    public Text lbExpiredCoinBoostItem;

    /// <summary>
    /// Static accessor to the shared panel; Start assigns it only while it is empty, so the first
    /// PurchaseUI to start keeps it.
    /// </summary>
    public static PurchaseUI Instance
    {
        get
        {
            return instance;
        }
        set
        {
            instance = value;
        }
    }

    public string lbCoinMatchItem { get; set; }

    public string lbExpMatchItem { get; set; }

    static PurchaseUI instance;

    [HideInInspector]
    public IEnumerator coroutine;

    /// <summary>
    /// Runs each time the panel is shown, so label visibility follows the current boost state
    /// rather than the state at Start; nothing happens until the local player exists.
    /// </summary>
    void OnEnable()
    {
        if (SGPlayersManager.Instance.PlayerMe != null)
        {
            if (typeBuy == TypeBuy.BoostCoin)
            {
                // The coin countdown label is hidden only when the timed boost has run out
                // (coinMilis at or below 0) and no per-match coin boosts remain; either one alone
                // keeps it visible.
                if (CountDownExpiredItemUI.instance.coinMilis <= 0 && SGPlayersManager.Instance.PlayerMe.Property.BoostCoinMatch == 0)
                {
                    CountDownExpiredItemUI.instance.lbExpiredCoinBoostItem.gameObject.SetActive(false);
                }
                else
                {
                    CountDownExpiredItemUI.instance.lbExpiredCoinBoostItem.gameObject.SetActive(true);
                }
            }
            else if (typeBuy == TypeBuy.BoostExp)
            {
                // The same rule applies to EXP: expMilis at or below 0 together with a
                // BoostExpMatch of 0 hides the label.
                if (CountDownExpiredItemUI.instance.expMilis <= 0 && SGPlayersManager.Instance.PlayerMe.Property.BoostExpMatch == 0)
                {
                    CountDownExpiredItemUI.instance.lbExpiredExpBoostItem.gameObject.SetActive(false);
                }
                else
                {
                    CountDownExpiredItemUI.instance.lbExpiredExpBoostItem.gameObject.SetActive(true);
                }
            }
            // Gem shop views are reported to Facebook as a ViewedContent event with value 0, but
            // only once the SDK is initialized.
            if (typeBuy == TypeBuy.BuyGem && Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.LogAppEvent(Facebook.Unity.AppEventName.ViewedContent, 0f);
            }
        }
    }

    private void Start()
    {
        if (!instance)
        {
            instance = this;
        }
        // Removes existing children so the container holds only the entries built below.
        SGGameObjectUtils.ClearAllChild(content);

        if (typeBuy == TypeBuy.BuyGem)
        {
            // One gem entry is built per configPurchase record, in table order.
            for (int i = 0; i < SGConfigManager.configPurchase.Records.Count; i++)
            {
                PurchaseItem purchaseItem = SGGameObjectUtils.LoadGameObject(content.transform, itemPrefab.gameObject).GetComponent<PurchaseItem>();
                ConfigPurchaseRecord config = SGConfigManager.configPurchase.Records[i];
                purchaseItem.productID = config.productID;
                purchaseItem.lbTitle.text = config.title;
                purchaseItem.PathIcon = config.icon;
                // bonus is a fraction: 0.25 with gemPurchase 100 shows "+ 25%" and "100 + 25",
                // with the bonus part tinted yellow; the int casts truncate, so 0.333 on 100 gives
                // 33.
                if (config.bonus > 0)
                {
                    purchaseItem.lbBonus.text = string.Format("+ {0}%", (int)(config.bonus * 100));
                    purchaseItem.lbAmountItem.text = string.Format("{0} <color=#FFFF00C8>+ {1}</color>", config.gemPurchase,
                        (int)(config.gemPurchase * config.bonus));
                }
                else
                {
                    // With no bonus, the bonus badge's parent object is hidden and only the base
                    // amount is shown.
                    purchaseItem.lbBonus.transform.parent.gameObject.SetActive(false);
                    purchaseItem.lbAmountItem.text = string.Format(config.gemPurchase.ToString());
                }
                // A live store price is used when the store controller exists; otherwise the
                // config price string is shown unchanged.
                if (Purchaser.m_StoreController != null)
                    purchaseItem.lbPrice.text = Purchaser.m_StoreController.products.WithID(config.productID).metadata.localizedPriceString;
                else
                    purchaseItem.lbPrice.text = config.price;

                // Badges depend on case-sensitive substrings of the title. "Large" is tested
                // first, so a title containing both words gets "Most Popular", and a title with
                // neither leaves the badge as the prefab has it.
                if (config.title.Contains("Large"))
                {
                    purchaseItem.lbPopular.text = "Most Popular";
                    purchaseItem.lbPopular.transform.parent.gameObject.SetActive(true);
                }
                else if (config.title.Contains("Mega"))
                {
                    purchaseItem.lbPopular.text = "Best Value";
                    purchaseItem.lbPopular.transform.parent.gameObject.SetActive(true);
                }

                purchaseItem.gameObject.SetActive(true);
            }
        }
        else if (typeBuy == TypeBuy.Coin)
        {
            // Coin packs use the same bonus arithmetic as gems but always show the config price,
            // with no store lookup.
            for (int i = 0; i < SGConfigManager.configBuyCoin.Records.Count; i++)
            {
                PurchaseItem purchaseItem = SGGameObjectUtils.LoadGameObject(content.transform, itemPrefab.gameObject).GetComponent<PurchaseItem>();
                ConfigBuyCoinRecord config = SGConfigManager.configBuyCoin.Records[i];
                purchaseItem.coinPackID = config.id;
                purchaseItem.lbTitle.text = config.title;
                if (config.bonus > 0)
                {
                    purchaseItem.lbBonus.text = string.Format("+ {0}%", (int)(config.bonus * 100));
                    purchaseItem.lbAmountItem.text = string.Format("{0} <color=#FFFF00C8>+ {1}</color>", config.coin,
                        (int)(config.coin * config.bonus));
                }
                else
                {
                    purchaseItem.lbBonus.transform.parent.gameObject.SetActive(false);
                    purchaseItem.lbAmountItem.text = string.Format(config.coin.ToString());
                }
                purchaseItem.lbPrice.text = config.price.ToString();
                purchaseItem.gameObject.SetActive(true);
            }
        }

        else if (typeBuy == TypeBuy.BoostCoin)
        {
            // An entry is instantiated for every record, but IDs, labels and activation are
            // applied only when isSell is set.
            for (int i = 0; i < SGConfigManager.configBuyBoostCoinItem.Records.Count; i++)
            {
                PurchaseItem purchaseItem = SGGameObjectUtils.LoadGameObject(content.transform, itemPrefab.gameObject).GetComponent<PurchaseItem>();
                ConfigBuyBoostCoinItemRecord config = SGConfigManager.configBuyBoostCoinItem.Records[i];
                if (config.isSell)
                {
                    purchaseItem.boostItemID = config.id;
                    purchaseItem.lbTitle.text = config.note;
                    // A rate of 2 gives "X2 COIN".
                    purchaseItem.lbAmountItem.text = "X" + config.rate + " COIN";
                    purchaseItem.lbPrice.text = config.price.ToString();
                    purchaseItem.gameObject.SetActive(true);
                }
            }
        }
        else if (typeBuy == TypeBuy.BoostExp)
        {
            for (int i = 0; i < SGConfigManager.configBuyBoostExpItem.Records.Count; i++)
            {
                PurchaseItem purchaseItem = SGGameObjectUtils.LoadGameObject(content.transform, itemPrefab.gameObject).GetComponent<PurchaseItem>();
                ConfigBuyBoostExpItemRecord config = SGConfigManager.configBuyBoostExpItem.Records[i];
                if (config.isSell)
                {
                    purchaseItem.boostItemID = config.id;
                    purchaseItem.lbTitle.text = config.note;
                    purchaseItem.lbAmountItem.text = "X" + config.rate + " EXP";
                    purchaseItem.lbPrice.text = config.price.ToString();
                    purchaseItem.gameObject.SetActive(true);
                }
            }
        }
        else if (typeBuy == TypeBuy.Package)
        {
            for (int i = 0; i < SGConfigManager.configSpecialPurchase.Records.Count; i++)
            {
                ConfigSpecialPurchaseRecord config = SGConfigManager.configSpecialPurchase.Records[i];
                // An stt above 3 selects the skin package template; entries at 3 or below use the
                // standard template with a colored border.
                if (config.stt > 3)
                {
                    PurchaseItem purchaseItem = SGGameObjectUtils.LoadGameObject(content.transform, skinPackagePrefab.gameObject).GetComponent<PurchaseItem>();
                    // typeBuy is copied onto the entry so that UpdateCheckLimitSpecialPurchase can
                    // later recognise it as a package.
                    purchaseItem.typeBuy = this.typeBuy;
                    purchaseItem.productID = config.productID;
                    purchaseItem.LoadInfo();

                    // This uses the same store-or-config price choice as gem packs, followed by
                    // CheckLimit.
                    if (Purchaser.m_StoreController != null)
                        purchaseItem.lbPrice.text = Purchaser.m_StoreController.products.WithID(config.productID).metadata.localizedPriceString;
                    else
                        purchaseItem.lbPrice.text = config.price;
                    purchaseItem.CheckLimit();
                    purchaseItem.gameObject.SetActive(true);
                }
                else
                {
                    PurchaseItem purchaseItem = SGGameObjectUtils.LoadGameObject(content.transform, itemPrefab.gameObject).GetComponent<PurchaseItem>();
                    purchaseItem.typeBuy = this.typeBuy;
                    purchaseItem.productID = config.productID;
                    // typePackage indexes packageColor, so it must be within that array's bounds;
                    // the discount is shown with a percent sign, so 30 becomes "30%".
                    purchaseItem.ImageBorder.color = purchaseItem.packageColor[config.typePackage];
                    purchaseItem.lbBonus.text = config.discount + "%";
                    purchaseItem.LoadInfo();

                    if (Purchaser.m_StoreController != null)
                        purchaseItem.lbPrice.text = Purchaser.m_StoreController.products.WithID(config.productID).metadata.localizedPriceString;
                    else
                        purchaseItem.lbPrice.text = config.price;
                    purchaseItem.CheckLimit();
                    purchaseItem.gameObject.SetActive(true);
                }
            }

            // Car rentals are appended after all packages in the same container and tagged
            // RentCarPackage, so the package refresh below skips them.
            for (int i = 0; i < SGConfigManager.configCarRental.Records.Count; i++)
            {
                PurchaseItem purchaseItem = SGGameObjectUtils.LoadGameObject(content.transform, rentCarPrefab.gameObject).GetComponent<PurchaseItem>();
                ConfigCarRentalRecord config = SGConfigManager.configCarRental.Records[i];
                purchaseItem.productID = config.productID;
                purchaseItem.typeBuy = TypeBuy.RentCarPackage;
                purchaseItem.lbTitle.text = config.title;
                purchaseItem.PathIcon = config.icon;
                // A rentalTime of 7 gives "7 Days".
                purchaseItem.lbAmountItem.text = config.rentalTime + " Days";

                if (Purchaser.m_StoreController != null)
                    purchaseItem.lbPrice.text = Purchaser.m_StoreController.products.WithID(config.productID).metadata.localizedPriceString;
                else
                    purchaseItem.lbPrice.text = config.price;
                purchaseItem.gameObject.SetActive(true);
            }
        }
        else if (typeBuy == TypeBuy.Membership)
        {
            for (int i = 0; i < SGConfigManager.configMembership.Records.Count; i++)
            {
                PurchaseItem purchaseItem = SGGameObjectUtils.LoadGameObject(content.transform, itemPrefab.gameObject).GetComponent<PurchaseItem>();
                ConfigMemberShipRecord config = SGConfigManager.configMembership.Records[i];
                // The daily-login table is read with the same index, so it needs at least as many
                // records as configMembership.
                ConfigMemberShipDailyLoginRecord config_daily_login = SGConfigManager.configMembershipDailyLogin.Records[i];
                purchaseItem.typeBuy = TypeBuy.Membership;
                purchaseItem.lbAmountItem.text = config.description;
                purchaseItem.productID = config.productID;
                purchaseItem.PathIcon = config.icon;
                purchaseItem.TextAmountGem.text = config.gem + "";
                purchaseItem.TextAmountCoin.text = config.coin + "";
                purchaseItem.TextAmountShard.text = config.skinShard + "";
                purchaseItem.TextAmountScrap.text = config.scrap + "";
                // Prepends the boost percentage to the prefab's existing text: a dayExpBoost of 10
                // over a label reading "EXP" yields "+10% EXP".
                purchaseItem.TextAmountBoost.text = "+" + config.dayExpBoost + "% " + purchaseItem.TextAmountBoost.text;
                purchaseItem.TextGemRewardDaily.text = config_daily_login.gem + "";
                purchaseItem.TextScrapRewardDaily.text = config_daily_login.scrap + "";


                if (Purchaser.m_StoreController != null)
                    purchaseItem.lbPrice.text = Purchaser.m_StoreController.products.WithID(config.productID).metadata.localizedPriceString;
                else
                    purchaseItem.lbPrice.text = config.price;
                purchaseItem.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Walks every child of content; for package entries whose id is matched by Contains on the
    /// player's IDSpecialPurchaseWasBought, it runs UpdateCheckLimit and then LoadInfo. Entries of
    /// other types and packages that were not bought are left as they are.
    /// </summary>
    public void UpdateCheckLimitSpecialPurchase()
    {
        Debug.Log(SGPlayersManager.Instance.PlayerMe.Property.IDSpecialPurchaseWasBought);

        for (int i = 0; i < content.transform.childCount; i++)
        {
            typeBuy = content.transform.GetChild(i).GetComponent<PurchaseItem>().typeBuy;

            if (typeBuy == TypeBuy.Package)
            {
                string id = content.transform.GetChild(i).GetComponent<PurchaseItem>().id;
                if (SGPlayersManager.Instance.PlayerMe.Property.IDSpecialPurchaseWasBought.Contains(id))
                {
                    content.transform.GetChild(i).GetComponent<PurchaseItem>().UpdateCheckLimit();
                    content.transform.GetChild(i).GetComponent<PurchaseItem>().LoadInfo();
                }
            }
        }
    }
}
