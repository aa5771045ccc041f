// Stand-in for com.pelvivex.androidcoresdk.UnityTrampoline, the Java side of AndroidUnityBridge: persistent DB, CoMa sync, root dir,
// device facts, permissions (granted), and share / notifications / GCM / restart (recorded and logged). Callbacks reach the
// C# proxies on the main thread at the next frame, as Unity delivers Java calls through the game's foreground queue.
using System;
using System.IO;
using UnityEngine;

namespace AndroidStandIn
{
    public static class UnityTrampoline
    {
        static AndroidJavaProxy bridge;
        static string preparedRoot;

        public static void SetUnityBridge(AndroidJavaProxy unityBridge) { bridge = unityBridge; }

        /// <summary>The SDK's root folder: Application.persistentDataPath, with its databases made as at app start.</summary>
        public static string getRootDir()
        {
            string root = Application.persistentDataPath;
            if (preparedRoot != root || !File.Exists(Path.Combine(root, "ConfigData.db")))
            {
                ComaSync.EnsureConfigDb(root);
                preparedRoot = root;
            }
            return root;
        }

        // Persistent DB (note the Java argument order: tag, keys, values, type, secure)
        public static void setInPersistentDB(string tag, string[] keys, string[] values, string type, bool secure)
        {
            PersistentStore.Set(getRootDir(), tag, keys, values, type, secure);
        }

        public static string getFromPersistentDB(string tag, string[] keys, bool secure) { return PersistentStore.Get(getRootDir(), tag, keys, secure); }
        public static string getTagFromPersistentDB(string tag) { return PersistentStore.GetTag(getRootDir(), tag); }
        public static string getMapFromPersistentDB(string tag, string key) { return PersistentStore.GetMap(getRootDir(), tag, key); }
        public static bool hasInPersistentDB(string tag, string key, bool secure) { return PersistentStore.Has(getRootDir(), tag, key); }
        public static void deleteInPersistentDB(string tag, string key, bool secure) { PersistentStore.Delete(getRootDir(), tag, key); }
        public static void deleteMapInPersistentDB(string tag, string key) { PersistentStore.DeleteMap(getRootDir(), tag, key); }
        public static void deleteTagInPersistentDB(string tag) { PersistentStore.DeleteTag(getRootDir(), tag); }

        // CoMa and asset bundles (no bundles here: the sync says none need downloading)
        public static void triggerComaSync(int timeoutMillis) { ComaSync.Trigger(getRootDir(), timeoutMillis); }

        public static void startAssetBundleDownload()
        {
            AndroidRecord.Add("startAssetBundleDownload: no asset bundles, marked done");
            PersistentStore.SetInt(getRootDir(), ComaSync.Tag, "asset_download_status", ComaSync.AssetsSuccess);
        }

        public static void migrateAssetBundles() { AndroidRecord.Add("migrateAssetBundles: no asset bundles"); }

        public static void clearTempComaAndAssetBundleForUpdation()
        {
            string temp = Path.Combine(getRootDir(), "TempComa");
            if (Directory.Exists(temp)) Directory.Delete(temp, true);
            AndroidRecord.Add("clearTempComaAndAssetBundleForUpdation");
        }

        public static void copyFileFromStreamingAssetsToPath(string file, string path)
        {
            string source = Path.Combine(Application.streamingAssetsPath, file);
            // The APK's StreamingAssets/ConfigData.db is the default config shipped with the program (coma-config.json beside it).
            string shipped = Path.Combine(AppContext.BaseDirectory, "coma-config.json");
            if (!File.Exists(source) && file == "ConfigData.db" && File.Exists(shipped)) ComaSync.Write(Application.streamingAssetsPath, File.ReadAllText(shipped));
            if (!File.Exists(source))
            {
                Debug.LogWarning("Android: copyFileFromStreamingAssetsToPath: no StreamingAssets file " + file);
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.Copy(source, path, true);
        }

        // Notifications, push token, share, restart
        public static void scheduleLocalNotification(int placementId, string tag, int millisFromNow, string campaign, string notificationType, bool triggerOnUnlock, string payload)
        {
            AndroidRecord.Add("scheduleLocalNotification " + notificationType + " placement=" + placementId + " tag=" + tag + " in=" + millisFromNow
                + " campaign=" + campaign + " onUnlock=" + triggerOnUnlock + " payload=" + payload);
        }

        public static bool checkIfNotificationEnabled() { return true; }

        public static void registerForGCM(string senderId)
        {
            string token = "standin-gcm-token-" + getAndroidId();
            AndroidRecord.Add("registerForGCM " + senderId + " -> " + token);
            AndroidJavaProxy target = bridge;
            if (target != null) Engine.Post(() => target.Invoke("OnGCMToken", new object[] { token }));
        }

        public static void share(string url, string platform) { AndroidRecord.Add("share " + url + " on " + platform); }

        public static void restartGame() { AndroidRecord.Add("restartGame"); }

        // Permissions: granted (1 is "accepted" to the callers)
        public static bool checkPermission(string permission) { return true; }

        public static void requestPermission(string permission, string message, AndroidJavaProxy onResult)
        {
            AndroidRecord.Add("requestPermission " + permission + ": granted");
            Engine.Post(() => onResult.Invoke("execute", new object[] { 1f }));
        }

        // Device facts
        /// <summary>A random id made once per data folder, kept in <root>/android_id.</summary>
        public static string getAndroidId()
        {
            string file = Path.Combine(getRootDir(), "android_id");
            if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
            return File.ReadAllText(file).Trim();
        }

        public static string getNetworkConnectionType()
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaLocalAreaNetwork: return "WIFI";
                case NetworkReachability.ReachableViaCarrierDataNetwork: return "LTE";
                default: return "NO_CONNECTION";
            }
        }

        /// <summary>No other app is installed here.</summary>
        public static bool getIfAppIsInstalledOrNot(string packageName) { return false; }
    }
}
