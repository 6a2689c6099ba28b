/*
 * Reports app installs and purchases to the AppsFlyer SDK. Start configures the SDK once with the
 * key, the app identifier and the conversion-data callback object. After that, any code can call
 * Purchase on the singleton to send one revenue event.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppsflyerManager : ManualSingletonMono<AppsflyerManager>
{
    private bool tokenSent;
    private const string AF_KEY = "YOUR_APPSFLYER_DEV_KEY";

    private void Start()
    {
        AppsFlyer.setIsDebug(false);
        AppsFlyer.setAppsFlyerKey(AF_KEY);
        // The SDK is given the key before init and the app ID after it, and conversion data is
        // requested only once all of these are set.
        AppsFlyer.init(AF_KEY);
        AppsFlyer.setAppID(Application.identifier);
        AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks");

        AppsFlyer.setGCMProjectNumber("YOUR_GCM_PROJECT_NUMBER");
    }

    private void Update()
    {
    }

    public void Purchase(float price, string currency)
    {
        Dictionary<string, string> purchaseEvent = new Dictionary<string, string>();
        // float.ToString() uses the current culture's number format, so a price of 1.99 may be
        // sent as "1,99" on some devices.
        purchaseEvent.Add("af_revenue", price.ToString());
        purchaseEvent.Add("af_currency", currency);
        purchaseEvent.Add("af_quantity", "1");
        AppsFlyer.trackRichEvent("af_purchase", purchaseEvent);
    }
}
