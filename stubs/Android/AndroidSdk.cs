// Stand-ins for the Android SDK classes the code names (UnityPlayer.currentActivity, Activity, Intent, Uri, PackageManager, FileProvider,
// java.io.File, java.util.ArrayList): intents are built and recorded when an activity is started; no other app is installed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AndroidStandIn
{
    public static class UnityPlayer
    {
        public static readonly Activity currentActivity = new Activity();
    }

    public class Activity
    {
        public Activity getApplicationContext() { return this; }
        public string getPackageName() { return Application.identifier; }
        public PackageManager getPackageManager() { return new PackageManager(); }
        public void startActivity(Intent intent) { AndroidRecord.Add("startActivity " + intent); }
    }

    public class PackageManager
    {
        /// <summary>No other app is installed here, so no activity answers any intent.</summary>
        public ArrayList queryIntentActivities(Intent intent, int flags) { return new ArrayList(); }
    }

    public class Intent
    {
        public static readonly string ACTION_SEND = "android.intent.action.SEND";
        public static readonly string ACTION_CHOOSER = "android.intent.action.CHOOSER";
        public static readonly string EXTRA_TEXT = "android.intent.extra.TEXT";
        public static readonly string EXTRA_SUBJECT = "android.intent.extra.SUBJECT";
        public static readonly string EXTRA_TITLE = "android.intent.extra.TITLE";
        public static readonly string EXTRA_STREAM = "android.intent.extra.STREAM";
        public static readonly string EXTRA_INTENT = "android.intent.extra.INTENT";
        public static readonly int FLAG_GRANT_READ_URI_PERMISSION = 1;

        public string Action;
        public string Type;
        public string ClassName;
        public int Flags;
        public readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        public Intent setAction(string action) { Action = action; return this; }
        public Intent setType(string type) { Type = type; return this; }
        public Intent putExtra(string name, object value) { Extras[name] = value; return this; }
        public Intent putParcelableArrayListExtra(string name, ArrayList value) { Extras[name] = value; return this; }
        public Intent addFlags(int flags) { Flags |= flags; return this; }
        public Intent setClassName(string packageName, string className) { ClassName = packageName + "/" + className; return this; }

        public static Intent createChooser(Intent target, string title)
        {
            return new Intent().setAction(ACTION_CHOOSER).putExtra(EXTRA_INTENT, target).putExtra(EXTRA_TITLE, title);
        }

        public override string ToString()
        {
            string extras = string.Join(", ", Extras.Select(e => e.Key + "=" + e.Value));
            return "Intent(" + Action + (Type != null ? " type=" + Type : "") + (ClassName != null ? " to " + ClassName : "") + " {" + extras + "})";
        }
    }

    public class Uri
    {
        readonly string text;
        public Uri(string text) { this.text = text; }
        public static Uri parse(string text) { return new Uri(text); }
        public override string ToString() { return text; }
    }

    public class JavaFile
    {
        public readonly string Path;
        public JavaFile(string path) { Path = path; }
        public override string ToString() { return Path; }
    }

    public static class FileProvider
    {
        public static Uri getUriForFile(Activity context, string authority, JavaFile file)
        {
            return new Uri("content://" + authority + "/" + System.IO.Path.GetFileName(file.Path));
        }
    }

    public class ArrayList
    {
        readonly List<object> items = new List<object>();
        public bool add(object item) { items.Add(item); return true; }
        public object get(int index) { return items[index]; }
        public int size() { return items.Count; }
        public override string ToString() { return "[" + string.Join(", ", items) + "]"; }
    }
}
