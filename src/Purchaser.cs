/*
 * Registers every product ID from five purchase config tables with Unity IAP as a consumable,
 * receives the store's callbacks through IStoreListener, and passes each validated receipt to the
 * game server. It confirms the store transaction only after the server answers. One persistent
 * instance is kept. The store controller and extension provider are static and are set only in
 * OnInitialized, so buying and restoring do nothing until that callback has run. ProcessPurchase
 * validates the receipt locally, finds the product ID in the config tables and starts one of five
 * confirmation coroutines, which send the product ID, transaction ID and receipt to the server and
 * then update UI and analytics.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Sfs2X.Entities.Data;

public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so every Purchaser shares it and it outlives the duplicate destroyed in Awake. It
    /// stays null until OnInitialized runs, and every store call below goes through it.
    /// </summary>
    public static IStoreController m_StoreController;          // The Unity Purchasing system.
    public static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    /// <summary>
    /// Set by the first Purchaser to reach Awake. Later copies see it non-null and destroy
    /// themselves.
    /// </summary>
    public static Purchaser instance;

    private static System.Action<bool> bty;

    void Awake()
    {
        if (instance != null)
        {
            // The copy is removed at once, so only one object acts as the store listener and runs
            // the confirmation coroutines.
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;

        // Keeps this object alive across scene loads, so coroutines started in ProcessPurchase are
        // not cut off by a scene change.
        DontDestroyOnLoad(this);
    }
    void Start()
    {
        // Skips setup when an earlier initialization already stored a controller.
        // InitializePurchasing checks both static references again through IsInitialized.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // The SGConfigManager tables must already be loaded, because their Records are read here.
        // Every product from every table is declared Consumable, including membership and rental
        // entries, so each can be bought again.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        //gem
        for (int i = 0; i < SGConfigManager.configPurchase.Records.Count; i++)
        {
            builder.AddProduct(SGConfigManager.configPurchase.Records[i].productID, ProductType.Consumable);
        }
        //special
        for (int i = 0; i < SGConfigManager.configSpecialPurchase.Records.Count; i++)
        {
            builder.AddProduct(SGConfigManager.configSpecialPurchase.Records[i].productID, ProductType.Consumable);
        }
        //membership
        for (int i = 0; i < SGConfigManager.configMembership.Records.Count; i++)
        {
            builder.AddProduct(SGConfigManager.configMembership.Records[i].productID, ProductType.Consumable);
        }

        //rent car
        for (int i = 0; i < SGConfigManager.configCarRental.Records.Count; i++)
        {
            builder.AddProduct(SGConfigManager.configCarRental.Records[i].productID, ProductType.Consumable);
        }

        //skin package
        for (int i = 0; i < SGConfigManager.configPurchaseSkinPackage.Records.Count; i++)
        {
            builder.AddProduct(SGConfigManager.configPurchaseSkinPackage.Records[i].productID, ProductType.Consumable);
        }

        // Asynchronous: the result arrives later through OnInitialized or OnInitializeFailed.
        // Until then IsInitialized stays false and BuyProductID only logs.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Both references are needed. They are assigned together in OnInitialized and nowhere
        // else.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Starts a store purchase. The outcome comes back later through ProcessPurchase or
    /// OnPurchaseFailed, not through this call. If the store is not initialized, or the ID is
    /// unknown or unavailable, the call only writes a log line.
    /// </summary>
    public void BuyProductID(string productId, System.Action<PurchaseUnit> result)
    {
        if (IsInitialized())
        {
            // WithID returns null for an ID that InitializePurchasing did not add to the
            // catalogue, which leads to the FAIL log below.
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {

                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {

            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring goes through the Apple extension, so it is attempted only on iOS and macOS
        // players. Other platforms just log the current platform.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback's bool only reports whether the restore request finished. Restored
            // transactions are delivered through ProcessPurchase like new ones and go through the
            // same server confirmation.
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Storing both references makes IsInitialized true, which enables BuyProductID,
        // RestorePurchases and ConfirmPendingPurchase.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // No retry happens here. Purchasing stays disabled until InitializePurchasing is called
        // again and succeeds.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Unity IAP calls this for each purchase or restored transaction. It returns Complete once the
    /// receipt passes validation, while the server confirmation runs later in a coroutine. It
    /// returns Pending when validation fails, and in that case no coroutine starts.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool validPurchase = true;

        // The validator is built from the generated Google Play and Apple tangle data and the app
        // identifier. Validate throws IAPSecurityException when a receipt does not verify against
        // them.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try
        {
            // Validate returns one IPurchaseReceipt per purchase in the receipt. Here each one is
            // only logged.
            var result = validator.Validate(args.purchasedProduct.receipt);
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt");
            // Only IAPSecurityException is caught. It marks the purchase invalid, so no table
            // lookup or server request happens.
            validPurchase = false;
        }

        if (validPurchase)
        {
            // The same product ID is looked up in the tables. The chain below tests the gem,
            // special, membership and car rental results in that order and acts only on the first
            // non-null one, so an ID listed in several tables is handled as the earliest match.
            ConfigPurchaseRecord configPurchase = SGConfigManager.configPurchase.GetConfigByProductID(args.purchasedProduct.definition.id);
            ConfigSpecialPurchaseRecord configSpecialPurchase = SGConfigManager.configSpecialPurchase.GetConfigByProductID(args.purchasedProduct.definition.id);
            ConfigMemberShipRecord configMemberShip = SGConfigManager.configMembership.GetConfigByProductID(args.purchasedProduct.definition.id);
            ConfigCarRentalRecord configRentCar = SGConfigManager.configCarRental.GetConfigByProductID(args.purchasedProduct.definition.id);
            ConfigPurchaseSkinPackageRecord configSkinPackage = SGConfigManager.configPurchaseSkinPackage.GetConfigByProductID(args.purchasedProduct.definition.id);

            if (configPurchase != null)
            {
                Debug.Log("Purchase successful");
                StartCoroutine(ConfirmPurchase_Coroutine(args.purchasedProduct));
            }
            else if (configSpecialPurchase != null)
            {
                Debug.Log("Purchase Special successfull");
                // The special table holds two kinds of package. A typePackage above 3 is treated
                // as a skin package and sends a list of car:skin pairs; 3 or lower sends a single
                // special purchase. Example: typePackage 4 goes to ConfirmPurchaseSkinPackage,
                // typePackage 3 to ConfirmSpecialPurchase_Coroutine.
                if (configSpecialPurchase.typePackage > 3)
                {
                    StartCoroutine(ConfirmPurchaseSkinPackage(args.purchasedProduct));
                }
                else
                {
                    StartCoroutine(ConfirmSpecialPurchase_Coroutine(args.purchasedProduct));
                }
            }
            else if (configMemberShip != null)
            {
                Debug.Log("Purchase membership successfull");
                StartCoroutine(ConfirmPurechaseMembership(args.purchasedProduct));
            }
            else if (configRentCar != null)
            {
                Debug.Log("Purchase Rent Car");
                StartCoroutine(ConfirmRentCar(args.purchasedProduct));
            }
            else
            {
                // An ID matched by none of the checked tables is only logged. The method still
                // returns Complete below because validation passed.
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }
        }

        // Complete tells the store the purchase has been handled. Pending keeps it open and no
        // coroutine is running for it.
        return (validPurchase) ? PurchaseProcessingResult.Complete : PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the store-specific ID rather than the catalogue ID used elsewhere in this class.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    #region
    /// <summary>
    /// Marks a pending store transaction as finished. The coroutines call it only when the server
    /// replies SUCCESS or BUY_PURCHASE_TRANSACTION_EXISTS. It needs an initialized controller.
    /// </summary>
    public void ConfirmPendingPurchase(Product product)
    {
        m_StoreController.ConfirmPendingPurchase(product);
    }

    /// <summary>
    /// Gem purchase confirmation. Like the other coroutines, it checks the connection, shows
    /// loading, waits half a second, sends the receipt and handles the reply in the request
    /// callback.
    /// </summary>
    IEnumerator ConfirmPurchase_Coroutine(Product product)
    {
        // When disconnected, no request is sent and ConfirmPendingPurchase is not called. The
        // player is told to log in again.
        if (!OverloadSFS.Instance.SFS.IsConnected)
        {
            OverloadSFS.Instance.ShowNetworkError("Purchase is successful!\nWaiting for Server Authentication Process\nPlease Login Again!");
            yield break;
        }

        UIManager.ShowLoading();
        yield return new WaitForSeconds(0.5f);

        // The request carries the product ID, the store transaction ID and the full receipt for
        // the server.
        OverloadSFS.Instance.Request<PurchaseResponse>(new PurchaseRequest(product.definition.id, product.transactionID, product.receipt), (res, state, unit) =>
        {
            // Only a Completed request state is handled, and HideLoading is reached only inside
            // this branch.
            if (state == RALNEREX.SFS2X.Network.SGSFRequestUnit.State.Completed)
            {
                if (res.ErrorCode == RALNEREX.SFS2X.Network.SGSFErrorCode.SUCCESS)
                {
                    ConfirmPendingPurchase(product);

                    UIManager.ShowMessage("Purchase Successful");

                    if (Facebook.Unity.FB.IsInitialized)
                    {
                        // localizedPrice is converted to float and sent, with the store's ISO
                        // currency code, to the Facebook SDK (only when it is initialized) and to
                        // the AppsFlyer manager.
                        Facebook.Unity.FB.LogPurchase((float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, null);
                    }

                    ManualSingletonMono<AppsflyerManager>.Instance.Purchase((float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
                }
                else if (res.ErrorCode == RALNEREX.SFS2X.Network.SGSFErrorCode.BUY_PURCHASE_TRANSACTION_EXISTS)
                {
                    // The store transaction is still confirmed, but no success message or
                    // analytics event is sent.
                    ConfirmPendingPurchase(product);
                }
                else
                {
                    // Any other server error code is shown to the player. The store transaction is
                    // left unconfirmed.
                    UIManager.ShowMessage("Network error! Error code: " + res.ErrorCode);
                }

                UIManager.HideLoading();
            }
        });
    }

    /// <summary>
    /// Special purchase confirmation. Before sending, it reads the player's current skin for the
    /// configured car group and the player's current car ID, so the server gets them with the
    /// receipt.
    /// </summary>
    IEnumerator ConfirmSpecialPurchase_Coroutine(Product product)
    {
        if (!OverloadSFS.Instance.SFS.IsConnected)
        {
            OverloadSFS.Instance.ShowNetworkError("Purchase is successful!\nWaiting for Server Authentication Process\nPlease Login Again!");
            yield break;
        }

        UIManager.ShowLoading();

        // conf is non-null here because ProcessPurchase sends only special-table IDs to this
        // coroutine. groupID must parse as a single int, or int.Parse throws.
        ConfigSpecialPurchaseRecord conf = SGConfigManager.configSpecialPurchase.GetConfigByProductID(product.definition.id);
        // The skin stays empty when the player has no skin map or no entry for the group.
        string strSkinID = string.Empty;
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins != null)
        {
            if (Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins.ContainsKey(int.Parse(conf.groupID)))
            {
                strSkinID = Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins[int.Parse(conf.groupID)];
            }
        }

        string strCarID = Singleton<SGPlayersManager>.Instance.PlayerMe.StrCarID;

        yield return new WaitForSeconds(0.5f);

        // IDSpecialPurchaseWasBought from the player's properties is sent with the receipt, the
        // skin and the car.
        OverloadSFS.Instance.Request<SpecialPurchaseResponse>(new SpecialPurchaseRequest(product.definition.id, product.transactionID, product.receipt, Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IDSpecialPurchaseWasBought, strSkinID, strCarID), (res, state, unit) =>
        {
            if (state == RALNEREX.SFS2X.Network.SGSFRequestUnit.State.Completed)
            {
                if (res.ErrorCode == RALNEREX.SFS2X.Network.SGSFErrorCode.SUCCESS)
                {
                    ConfirmPendingPurchase(product);

                    UIManager.ShowMessage("Purchase Successful");
                    PurchaseUI.Instance.UpdateCheckLimitSpecialPurchase();

                    // Cars are unlocked using the groupID the server returns, not the one in the
                    // local config.
                    ManualSingletonMono<GarageSceneController>.Instance.carListComp.UpdateUnlockCarForBuySpecialPurchase(res.groupID);

                    if (Facebook.Unity.FB.IsInitialized)
                    {
                        Facebook.Unity.FB.LogPurchase((float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, null);
                    }


                    //use appflyer

                    ManualSingletonMono<AppsflyerManager>.Instance.Purchase((float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
                }
                else if (res.ErrorCode == RALNEREX.SFS2X.Network.SGSFErrorCode.BUY_PURCHASE_TRANSACTION_EXISTS)
                {
                    ConfirmPendingPurchase(product);
                }
                else
                {
                    UIManager.ShowMessage("Network error! Error code: " + res.ErrorCode);
                }

                UIManager.HideLoading();
            }
        });
    }

    /// <summary>
    /// Membership confirmation. Unlike the other coroutines it is public, so callers outside this
    /// class can start it with a product.
    /// </summary>
    public IEnumerator ConfirmPurechaseMembership(Product product)
    {
        if (!OverloadSFS.Instance.SFS.IsConnected)
        {
            OverloadSFS.Instance.ShowNetworkError("Purchase is successful!\nWaiting for Server Authentication Process\nPlease Login Again!");
            yield break;
        }

        UIManager.ShowLoading();
        yield return new WaitForSeconds(0.5f);

        OverloadSFS.Instance.Request<PurchaseMembershipResponse>(new PurchaseMembershipRequest(product.definition.id, product.transactionID, product.receipt), (res, state, unit) =>
        {
            if (state == RALNEREX.SFS2X.Network.SGSFRequestUnit.State.Completed)
            {
                if (res.ErrorCode == RALNEREX.SFS2X.Network.SGSFErrorCode.SUCCESS)
                {
                    ConfirmPendingPurchase(product);

                    // Shows the membership icon in the garage as soon as the server accepts the
                    // purchase.
                    ManualSingletonMono<GarageSceneController>.Instance.playerPropComp.iconMembership.gameObject.SetActive(true);

                    // Coin, gem, scrap and skiShard amounts come from the server response. The
                    // remaining six reward fields are zero.
                    GiftReward gift = new GiftReward(res.coinPurchase, res.gemPurchase, res.scrapPurchase, res.skiShardPurchase,
                        0, 0, 0, 0, 0, 0);

                    // The reward appears in the mail popup with only the OK button visible. Close
                    // and Claim are hidden.
                    UIManager.ShowDialog(UIDialogName.PopupMailContent);
                    MailContentPopup.Instance.InitContent(0, "YOU GOT", string.Empty, TypeAccess.Private, TypeBox.Gift, gift);
                    MailContentPopup.Instance.buttonOK.gameObject.SetActive(true);
                    MailContentPopup.Instance.buttonClose.gameObject.SetActive(false);
                    MailContentPopup.Instance.buttonClaim.gameObject.SetActive(false);
                    MailContentPopup.Instance.ShowUI();

                    // Membership length is expiry minus purchase time, in the server's units.
                    // Example: expiry 1000 and purchase 400 gives 600, which is passed to
                    // CheckDayOfMembership.
                    long dayOfMembership = res.userMembershipExpired - res.userPurchaseAt;

                    CountDownExpiredItemUI.instance.CheckDayOfMembership(dayOfMembership);

                    if (Facebook.Unity.FB.IsInitialized)
                    {
                        Facebook.Unity.FB.LogPurchase((float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, null);
                    }

                    ManualSingletonMono<AppsflyerManager>.Instance.Purchase((float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
                }
                else if (res.ErrorCode == RALNEREX.SFS2X.Network.SGSFErrorCode.BUY_PURCHASE_TRANSACTION_EXISTS)
                {
                    ConfirmPendingPurchase(product);
                }
                else
                {
                    UIManager.ShowMessage("Network error! Error code: " + res.ErrorCode);
                }

                UIManager.HideLoading();
            }
        });
    }

    /// <summary>
    /// Car rental confirmation. It follows the same request and reply pattern, then refreshes the
    /// garage rental state and the rental countdown.
    /// </summary>
    IEnumerator ConfirmRentCar(Product product)
    {
        if (!OverloadSFS.Instance.SFS.IsConnected)
        {
            OverloadSFS.Instance.ShowNetworkError("Purchase is successful!\nWaiting for Server Authentication Process\nPlease Login Again!");
            yield break;
        }

        UIManager.ShowLoading();
        yield return new WaitForSeconds(0.5f);

        OverloadSFS.Instance.Request<CarRentalResponse>(new CarRentalRequest(product.definition.id, product.transactionID, product.receipt), (res, state, unit) =>
        {
            if (state == RALNEREX.SFS2X.Network.SGSFRequestUnit.State.Completed)
            {
                if (res.ErrorCode == RALNEREX.SFS2X.Network.SGSFErrorCode.SUCCESS)
                {
                    ConfirmPendingPurchase(product);

                    UIManager.ShowMessage("Purchase Successful");

                    ManualSingletonMono<GarageSceneController>.Instance.carListComp.UpdateRentCar(false);

                    // Rental length is end time minus rental start, in the server's units.
                    // Example: 5000 minus 2000 gives 3000 for CheckDayOfRentCar.
                    long rentTime = res.userCarRentalTime - res.userRentCarAt;

                    CountDownExpiredItemUI.instance.CheckDayOfRentCar(rentTime);

                    if (Facebook.Unity.FB.IsInitialized)
                    {
                        Facebook.Unity.FB.LogPurchase((float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, null);
                    }

                    ManualSingletonMono<AppsflyerManager>.Instance.Purchase((float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
                }
                else if (res.ErrorCode == RALNEREX.SFS2X.Network.SGSFErrorCode.BUY_PURCHASE_TRANSACTION_EXISTS)
                {
                    ConfirmPendingPurchase(product);
                }
                else
                {
                    UIManager.ShowMessage("Network error! Error code: " + res.ErrorCode);
                }

                UIManager.HideLoading();
            }
        });
    }

    /// <summary>
    /// Skin package confirmation for special records with typePackage above 3. The half-second wait
    /// happens before the skin list is built.
    /// </summary>
    IEnumerator ConfirmPurchaseSkinPackage(Product product)
    {
        if (!OverloadSFS.Instance.SFS.IsConnected)
        {
            OverloadSFS.Instance.ShowNetworkError("Purchase is successful!\nWaiting for Server Authentication Process\nPlease Login Again!");
            yield break;
        }

        UIManager.ShowLoading();
        yield return new WaitForSeconds(0.5f);

        ConfigSpecialPurchaseRecord conf = SGConfigManager.configSpecialPurchase.GetConfigByProductID(product.definition.id);

        // Here groupID is a semicolon-separated list of car IDs. Example: "3;7" gives two cars,
        // and each must parse as an int.
        string[] strCarID = conf.groupID.Split(';');
        string[] strSkinID = conf.skinID.Split(';');

        // Each car adds one "carID:skin" string. A car with no recorded skin, or a player with no
        // skin map, sends a single space. Example: car 3 with skin "12" gives "3:12", and car 7
        // with none gives "7: ".
        ISFSArray arrSkin = new SFSArray();

        for (int i = 0; i < strCarID.Length; i++)
        {
            string temSkin = " ";
            if (Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins != null)
            {
                if (Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins.ContainsKey(int.Parse(strCarID[i])))
                {
                    temSkin = Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins[int.Parse(strCarID[i])];
                }
                arrSkin.AddUtfString(strCarID[i] + ":" + temSkin);
            }
            else
            {
                arrSkin.AddUtfString(strCarID[i] + ":" + temSkin);
            }
        }

        OverloadSFS.Instance.Request<PurchaseSkinPackageResponse>(new PurchaseSkinPackageRequest(product.definition.id, product.transactionID, product.receipt, Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IDSpecialPurchaseWasBought, arrSkin), (res, state, unit) =>
        {
            if (state == RALNEREX.SFS2X.Network.SGSFRequestUnit.State.Completed)
            {
                if (res.ErrorCode == RALNEREX.SFS2X.Network.SGSFErrorCode.SUCCESS)
                {
                    ConfirmPendingPurchase(product);

                    UIManager.ShowMessage("Purchase Successful");

                    // Server entries use the same "carID:skin" form. Each is split on ':' and
                    // written into the player's skin map, adding the car or overwriting its
                    // existing skin.
                    for (int i = 0; i < res.arrSkin.Count; i++)
                    {
                        string[] tem = res.arrSkin.GetUtfString(i).Split(':');
                        int idCarTem = int.Parse(tem[0]);
                        string idSkinTem = tem[1];

                        if (!Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins.ContainsKey(idCarTem))
                        {
                            Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins.Add(idCarTem, idSkinTem);
                        }
                        else
                        {
                            Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins[idCarTem] = idSkinTem;
                        }
                    }

                    // Refreshes the special-purchase limits once the skins have been applied.
                    PurchaseUI.Instance.UpdateCheckLimitSpecialPurchase();

                    if (Facebook.Unity.FB.IsInitialized)
                    {
                        Facebook.Unity.FB.LogPurchase((float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, null);
                    }

                    ManualSingletonMono<AppsflyerManager>.Instance.Purchase((float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
                }
                else if (res.ErrorCode == RALNEREX.SFS2X.Network.SGSFErrorCode.BUY_PURCHASE_TRANSACTION_EXISTS)
                {
                    ConfirmPendingPurchase(product);
                }
                else
                {
                    UIManager.ShowMessage("Network error! Error code: " + res.ErrorCode);
                }

                UIManager.HideLoading();
            }
        });
    }
    #endregion
}
