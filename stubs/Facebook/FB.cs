// Stand-in for the Facebook Unity SDK's FB class (Facebook.Unity): a local sign-in as the user of the settings LUDO_FB_USER / LUDO_FB_ID; LUDO_FB_LOGIN=fail|cancel makes login fail. No network.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public static class FB
    {
        const string SavedUserKey = "FacebookStandIn.UserId";

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
        public static string AppId { get; private set; } = "";

        static string UserName { get { return Setting("LUDO_FB_USER", "Test User"); } }
        static string UserId { get { return Setting("LUDO_FB_ID", "1000"); } }

        static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Debug.Log("FB.Init");
            Engine.Post(() =>
            {
                IsInitialized = true;
                string saved = PlayerPrefs.GetString(SavedUserKey, "");
                if (saved != "" && AccessToken.CurrentAccessToken == null) AccessToken.CurrentAccessToken = NewToken(saved, new[] { "public_profile" });
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp() { Debug.Log("FB.ActivateApp"); }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string args = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            Debug.Log("FB.LogAppEvent " + logEvent + (valueToSum.HasValue ? " value=" + valueToSum.Value : "") + " {" + args + "}");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string[] asked = permissions == null ? new[] { "public_profile" } : permissions.ToArray();
            string mode = Setting("LUDO_FB_LOGIN", "ok").ToLowerInvariant();
            Debug.Log("FB.LogInWithReadPermissions [" + string.Join(",", asked) + "] as " + (mode == "ok" ? UserName + " (" + UserId + ")" : mode));
            Engine.Post(() =>
            {
                var result = new LoginResult();
                if (!IsInitialized) result.Error = "Facebook SDK is not initialized";
                else if (mode == "fail") result.Error = "Login failed (LUDO_FB_LOGIN=fail)";
                else if (mode == "cancel") result.Cancelled = true;
                else
                {
                    AccessToken.CurrentAccessToken = NewToken(UserId, asked);
                    PlayerPrefs.SetString(SavedUserKey, UserId);
                    result.AccessToken = AccessToken.CurrentAccessToken;
                    result.ResultDictionary["user_id"] = UserId;
                    result.ResultDictionary["access_token"] = result.AccessToken.TokenString;
                }
                result.Finish();
                callback?.Invoke(result);
            });
        }

        public static void LogOut()
        {
            Debug.Log("FB.LogOut");
            AccessToken.CurrentAccessToken = null;
            PlayerPrefs.DeleteKey(SavedUserKey);
        }

        /// <summary>Answers "/me" (id, name, picture) and ".../picture" queries for the signed-in user; anything else gets an error.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Debug.Log("FB.API " + method + " " + query);
            Engine.Post(() =>
            {
                var result = new GraphResult();
                string path = query.Split('?')[0].Trim('/');
                string user = AccessToken.CurrentAccessToken?.UserId;
                if (!IsLoggedIn) result.Error = "No access token: not logged in";
                else if (path == "me" || path == user)
                {
                    result.ResultDictionary["id"] = user;
                    result.ResultDictionary["name"] = UserName;
                    result.ResultDictionary["picture"] = new Dictionary<string, object> { { "data", PictureData(user) } };
                }
                else if (path.EndsWith("/picture"))
                {
                    string id = path.StartsWith("me/") ? user : path.Split('/')[0];
                    result.ResultDictionary["data"] = PictureData(id);
                    result.Texture = new Texture2D(128, 128) { name = id + " picture" };
                }
                else result.Error = "Unsupported graph query in the stand-in: " + query;
                result.Finish();
                callback?.Invoke(result);
            });
        }

        static Dictionary<string, object> PictureData(string id)
        {
            return new Dictionary<string, object> { { "url", "https://graph.facebook.com/v2.6/" + id + "/picture" }, { "is_silhouette", false }, { "width", 128 }, { "height", 128 } };
        }

        static AccessToken NewToken(string userId, IEnumerable<string> permissions)
        {
            return new AccessToken("stand-in-token-" + userId, userId, DateTime.UtcNow.AddDays(60), permissions, DateTime.UtcNow);
        }
    }
}
