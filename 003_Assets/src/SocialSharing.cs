/*
 * Shares an item to a target Android app through an ACTION_SEND intent built over JNI. shareOn
 * fills the intent by type. Whatsapp and sharechat get the item text plus link, and a PNG written
 * by GetUrlFromTexture and exposed through FileProvider when the item has a texture. Facebook gets
 * only the link as text. The method then looks for a handling activity whose package starts with
 * the given prefix and starts it directly, or otherwise opens a system chooser; both paths call
 * info.OnSuccess.
 */
using System;
using UnityEngine;

public static class SocialSharing
{
    /// <summary>
    /// The using blocks release each JNI wrapper when its scope ends. Several calls whose returned
    /// object is not needed are wrapped in empty using blocks, so the returned Java reference is
    /// released at once.
    /// </summary>
    public static void shareOn(EachItemInfo info, ShareTypes type, String applicationPackage)
    {
        using (var intent = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (var activity = intent.GetStatic<AndroidJavaObject>("currentActivity"))
        using (var direct_intent = new AndroidJavaClass("android.content.Intent"))
        using (var device_intent = new AndroidJavaObject("android.content.Intent"))
        {
            device_intent.Call<AndroidJavaObject>("setAction", direct_intent.GetStatic<string>("ACTION_SEND"));
            switch (type) {
                case ShareTypes.whatsapp:
                case ShareTypes.sharechat:
                    // With a null texture GetUrlFromTexture returns null, and the intent then
                    // carries only a text/plain type with no EXTRA_TEXT.
                    var shareimageurl = GetUrlFromTexture(info.URLSprite);
                    if (!string.IsNullOrEmpty(shareimageurl)) {
                        device_intent.Call<AndroidJavaObject>("putExtra",
                            direct_intent.GetStatic<string>("EXTRA_TEXT"),
                            info.text + " " + info.branchUrl);

                        using (var androidContent = new AndroidJavaClass("android.support.v4.content.FileProvider"))
                        using (var applicationContext = activity.Call<AndroidJavaObject>("getApplicationContext"))
                        using (var javaObject = new AndroidJavaObject("java.util.ArrayList"))
                        {
                            var Package = applicationContext.Call<string>("getPackageName");
                            var FileProvider = "com.evmera.ludoplus.provider";
                            var newfile = new AndroidJavaObject("java.io.File", shareimageurl);

                            // getUriForFile turns the file path into a content URI under the given
                            // authority. FLAG_GRANT_READ_URI_PERMISSION lets the receiving app
                            // read that URI.
                            var contentUri = androidContent.CallStatic<AndroidJavaObject>("getUriForFile", applicationContext, FileProvider, newfile);
                            var FLAG_GRANT_READ_URI_PERMISSION = device_intent.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION");
                            device_intent.Call<AndroidJavaObject>("addFlags", FLAG_GRANT_READ_URI_PERMISSION);
                            using (device_intent.Call<AndroidJavaObject>("putExtra", direct_intent.GetStatic<string>("EXTRA_STREAM"), contentUri)) { }

                            using (device_intent.Call<AndroidJavaObject>("setType", "image/png")) { }
                        }

                    } else {
                        using (device_intent.Call<AndroidJavaObject>("setType", "text/plain")) { }
                    }
                    break;
                case ShareTypes.facebook:
                    using (device_intent.Call<AndroidJavaObject>("putExtra",
                        direct_intent.GetStatic<string>("EXTRA_TEXT"), info.branchUrl)) { }

                    using (device_intent.Call<AndroidJavaObject>("setType",
                        "text/plain")) { }
                    break;
            }
            // The query runs against the intent as built so far, so the type and extras set above
            // decide which activities are listed.
            using (var package_manager = activity.Call<AndroidJavaObject>("getPackageManager"))
            using (var activityList = package_manager.Call<AndroidJavaObject>
                         ("queryIntentActivities", device_intent, 0x00010000))
            {
                var activityCount = activityList.Call<int>("size");
                var isShareableApplicationFound = false;
                for (var i = 0; i < activityCount; i++)
                {
                    using (var resolveInfo = activityList.Call<AndroidJavaObject>("get", i))
                    using (var activityInfo = resolveInfo.Get<AndroidJavaObject>("activityInfo"))
                    {
                        var currentActivityPackageName = activityInfo.Get<string>("packageName");
                        var currentActivityName = activityInfo.Get<string>("name");

                        // The match is by prefix, so the first listed activity in any package
                        // starting with applicationPackage is chosen. setClassName then makes the
                        // intent explicit.
                        if (currentActivityPackageName.StartsWith(applicationPackage))
                        {
                            using (device_intent.Call<AndroidJavaObject>("setClassName",
                                currentActivityPackageName, currentActivityName))
                            {
                                Debug.Log("Sharing on " + currentActivityPackageName);
                            }
                            isShareableApplicationFound = true;
                            break;
                        }
                    }
                }

                if (isShareableApplicationFound)
                {
                    TeldaLio.MiviVo.Info(new[] { "Application found" });
                    activity.Call("startActivity", device_intent);
                    info.OnSuccess();

                }
                else
                {
                    TeldaLio.MiviVo.Info(new[] { "Application not found" });
                    // When no activity matches, createChooser wraps the intent so the user picks
                    // an app. OnSuccess is called right after either startActivity, before
                    // anything is known about whether a share happened.
                    var plainIntent = direct_intent.CallStatic<AndroidJavaObject>("createChooser",
                        device_intent, "Share the Game link");

                    activity.Call("startActivity", plainIntent);
                    info.OnSuccess();
                }
            }
        }
    }

    /// <summary>
    /// Encodes the texture to PNG, retrying on the DeCompress result if encoding throws. It writes
    /// one fixed file in persistentDataPath, so each share overwrites the previous image, and
    /// returns null only for a null texture.
    /// </summary>
    static String GetUrlFromTexture(Texture2D tex)
    {
        if (tex == null)
            return null;
        byte[] bytes = null;
        try {
            bytes = tex.EncodeToPNG();
        } catch
        {
            bytes = tex.DeCompress().EncodeToPNG();
        }
        var img_name = "social_share.png";
        var FilePath = Application.persistentDataPath + "/" + img_name;
        System.IO.File.WriteAllBytes(FilePath, bytes);
        return FilePath;
    }
}
