/*
 * Fetches an Agora access token for one session by posting the stored credentials, the game name
 * and the session id to a fixed endpoint. The caller's callback receives the token when the
 * reply's success flag is true. It receives an empty string when that flag is missing or false, or
 * when the request reports an error.
 */
using System;
using System.Collections.Generic;
using TeldaLio;
using UnityEngine;

public class AgoraHelper
{
    public const string SUCCESS = "success";
    public const string MM_ID = "mmid";
    public const string MM_SECRET = "mmsecret";
    public const string GAME_NAME = "game_name";
    public const string AC_TOKEN = "ac_token";
    public const string AC_HOST = "ac_host";
    public const string TOKEN = "token";
    public const string SESSION_ID = "session_id";

    /// <summary>
    /// Built once, when the class is first used, so a base URL changed after that is not picked up.
    /// </summary>
    public static string AC_TOKEN_ENDPOINT = UniversalStaticConfiguration.getInstance().getBaseUrl() + "/mmaadhar/agora/ac_token";

    public static void GetToken(string sessionId, Action<string> onTokenReceived)
    {
        string mmId = PersistentDB.getInstance().GetMMId();
        string mmSecret = PersistentDB.getInstance().GetMMSecret();
        string gameName = PersistentDB.getInstance().GetGameName();

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {MM_ID, mmId},
            {MM_SECRET, mmSecret},
            {GAME_NAME, gameName},
            {SESSION_ID, sessionId},
        };

        NetworkRequests.MakeRequestPOST(AC_TOKEN_ENDPOINT, parameters,
            (response, y) =>
            {
                // A reply without the success key counts as failure instead of throwing on the
                // lookup.
                bool success = response.ContainsKey(SUCCESS) && Convert.ToBoolean(response[SUCCESS]);

                if (success)
                {
                    string token = Convert.ToString(response[TOKEN]);
                    onTokenReceived(token);
                }
                else
                {
                    onTokenReceived(string.Empty);
                }
            },
            x =>
            {
                MiviVo.Warning("error in receiving agora ac_token");
                // An empty string lets callers treat an error the same way as a refused token.
                onTokenReceived(string.Empty);
            },
            10000
        );
    }
}
