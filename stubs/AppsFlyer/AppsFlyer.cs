// Stand-in for the AppsFlyer attribution SDK (global class AppsFlyer): nothing is tracked or sent; every call is a no-op.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static void setIsDebug(bool shouldEnable) { }
    public static void setAppsFlyerKey(string key) { }
    public static void init(string devKey) { }
    public static void setAppID(string appleAppId) { }
    public static void loadConversionData(string callbackObject) { }
    public static void setGCMProjectNumber(string googleGCMNumber) { }
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) { }
}
