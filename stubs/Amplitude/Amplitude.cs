// Stand-in for the Amplitude Unity SDK (global class Amplitude): logs events and user properties; the device id is made on init and kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Amplitude
{
    const string DeviceIdKey = "Amplitude.DeviceId";
    static Amplitude instance;

    string deviceId;

    public static Amplitude Instance { get { return instance ?? (instance = new Amplitude()); } }

    public bool logging { get; set; }

    public void trackSessionEvents(bool enabled) { Log("trackSessionEvents " + enabled); }
    public void useAdvertisingIdForDeviceId() { Log("useAdvertisingIdForDeviceId"); }

    public void init(string apiKey)
    {
        deviceId = PlayerPrefs.GetString(DeviceIdKey, "");
        if (deviceId == "")
        {
            deviceId = Guid.NewGuid().ToString();
            PlayerPrefs.SetString(DeviceIdKey, deviceId);
        }
        Log("init " + apiKey + ", device id " + deviceId);
    }

    /// <summary>Null until init.</summary>
    public string getDeviceId() { return deviceId; }

    public void logEvent(string eventName) { Log("logEvent " + eventName); }
    public void logEvent(string eventName, IDictionary<string, object> eventProperties)
    {
        string props = eventProperties == null ? "" : string.Join(", ", eventProperties.Select(p => p.Key + "=" + p.Value));
        Log("logEvent " + eventName + " {" + props + "}");
    }

    public void setUserProperty(string property, string value) { Log("setUserProperty " + property + "=" + value); }
    public void setUserProperty(string property, int value) { Log("setUserProperty " + property + "=" + value); }
    public void setUserProperty(string property, bool value) { Log("setUserProperty " + property + "=" + value); }
    public void setUserProperty(string property, string[] value) { Log("setUserProperty " + property + "=[" + string.Join(",", value ?? new string[0]) + "]"); }
    public void appendUserProperty(string property, string value) { Log("appendUserProperty " + property + "+=" + value); }
    public void setOnceUserProperty(string property, string value) { Log("setOnceUserProperty " + property + "=" + value); }
    public void setOnceUserProperty(string property, int value) { Log("setOnceUserProperty " + property + "=" + value); }
    public void addUserProperty(string property, int value) { Log("addUserProperty " + property + "+" + value); }

    static void Log(string what) { Debug.Log("Amplitude." + what); }
}
