// Stand-in for Fabric Crashlytics (Fabric.Crashlytics.Crashlytics): logs the user id, keys, lines and custom exceptions it is given.
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void SetUserIdentifier(string identifier) { Debug.Log("Crashlytics.SetUserIdentifier " + identifier); }
        public static void Log(string message) { Debug.Log("Crashlytics.Log " + message); }
        public static void SetKeyValue(string key, string value) { Debug.Log("Crashlytics.SetKeyValue " + key + "=" + value); }
        public static void RecordCustomException(string name, string reason, string stackTraceString)
        {
            Debug.Log("Crashlytics.RecordCustomException " + name + ": " + reason + "\n" + stackTraceString);
        }
    }
}
