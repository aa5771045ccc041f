// Stand-in for the AppsFlyer Unity SDK's static AppsFlyer class (global namespace): logs what it is asked; the AppsFlyer id is made up once per run.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    static readonly string appsFlyerId = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "-" + new System.Random().Next(100000000, 999999999);

    public static void setAppID(string appleAppId) { Debug.Log("AppsFlyer.setAppID " + appleAppId); }
    public static void init(string devKey) { Debug.Log("AppsFlyer.init " + devKey); }
    public static string getAppsFlyerId() { return appsFlyerId; }
    public static void setCurrencyCode(string currencyCode) { Debug.Log("AppsFlyer.setCurrencyCode " + currencyCode); }
    public static void setCustomerUserID(string id) { Debug.Log("AppsFlyer.setCustomerUserID " + id); }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string values = eventValues == null ? "" : string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value));
        Debug.Log("AppsFlyer.trackRichEvent " + eventName + " {" + values + "}");
    }
}
