// Stand-in for the Java class loader behind AndroidJavaClass: which C# stand-in answers for each Java class name the code names,
// and the record of what the app asked Android to do (shares, notifications, activities, restarts), each also logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AndroidStandIn
{
    public static class JavaClasses
    {
        static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>
        {
            { "com.pelvivex.androidcoresdk.UnityTrampoline", typeof(UnityTrampoline) },
            { "com.unity3d.player.UnityPlayer", typeof(UnityPlayer) },
            { "android.app.Activity", typeof(Activity) },
            { "android.content.Intent", typeof(Intent) },
            { "android.content.pm.PackageManager", typeof(PackageManager) },
            { "android.net.Uri", typeof(Uri) },
            { "android.support.v4.content.FileProvider", typeof(FileProvider) },
            { "java.io.File", typeof(JavaFile) },
            { "java.util.ArrayList", typeof(ArrayList) },
        };

        public static Type Find(string className)
        {
            return className != null && classes.TryGetValue(className, out Type t) ? t : null;
        }

        public static string NameOf(Type standIn)
        {
            foreach (KeyValuePair<string, Type> pair in classes) if (pair.Value == standIn) return pair.Key;
            return standIn.Name;
        }
    }

    /// <summary>What the app asked of Android (tests read it).</summary>
    public static class AndroidRecord
    {
        public static readonly List<string> Entries = new List<string>();

        public static void Add(string entry)
        {
            lock (Entries) Entries.Add(entry);
            Debug.Log("Android: " + entry);
        }
    }
}
