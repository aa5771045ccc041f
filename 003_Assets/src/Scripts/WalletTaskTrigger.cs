/*
 * Talks to the game's wallet service over HTTP POST to fetch the coin balance, check the ad reward
 * limit, credit rewards and check whether a player's wallet exists. Each request body carries
 * mmid, mmsecret and the game name. GetWallet and UpdateWallet get these through
 * PostMMIDAndSecretLoaded, while CheckAdLimit and CheckWalletExists read them directly. Crediting
 * takes two steps: it first fetches a token, then uses it to AES-encrypt the reward payload sent
 * to the reward endpoint. Wallet replies carry the coin total under wallets key "0", which is
 * copied into PersistentWalletManager.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using BestHTTP.JSON;
using TeldaLio;
using UnityEngine;

public static class WalletTaskTrigger
{
    /// <summary>
    /// Static initializers run once, when the class is first used, so every endpoint keeps the base
    /// URL from that moment even if the configuration changes later.
    /// </summary>
    public static string REWARD_ENDPOINT = UniversalStaticConfiguration.getInstance().getBaseUrl() + "/ludo/reward";
    public static string TOKEN_ENDPOINT = UniversalStaticConfiguration.getInstance().getBaseUrl() + "/ludo/token";
    public static string MAX_CAP_AD_ENDPOINT = UniversalStaticConfiguration.getInstance().getBaseUrl() + "/ludo/reward_limit";
    public static string WALLET_ENDPOINT = UniversalStaticConfiguration.getInstance().getBaseUrl() + "/ludo/wallet";
    public static string CHECK_WALLET_EXISTS_ENDPOINT = UniversalStaticConfiguration.getInstance().getBaseUrl() + "/ludo/checkWalletExistence";
    /// <summary>
    /// Field names used in request bodies and read from responses.
    /// </summary>
    public static string MM_ID = "mmid";
    public static string MM_SECRET = "mmsecret";
    public static string GAME_NAME = "game_name";
    public static string PLAYER_ID = "player_id";
    public static string AD_REWARD_AMOUNT = "reward_amount";
    public static string PAYLOAD = "data";
    public static string CURRENCY_TYPE = "currency_type";
    public static string TOKEN = "token";
    public static string SUCCESS = "success";
    public static string REACHED_LIMIT = "reached_limit";
    public static string REWARD_TYPE = "reward_type";
    public static string WALLET_EXISTS = "walletExists";
    public static string WALLET_EXISTS_CHECK = "walletExistsCheck";

    /// <summary>
    /// On success:true this copies the coin total and calls onSuccess. On success:false or a
    /// transport error it only writes a log line, so onSuccess is not called in those cases.
    /// </summary>
    public static void GetWallet(Action onSuccess)
    {
        MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).PostMMIDAndSecretLoaded((mmid, mmsecret) =>
        {
            var body = new Dictionary<string, object>()
            {
                {MM_ID,mmid},
                {MM_SECRET,mmsecret},
                {GAME_NAME,PersistentDB.getInstance().GetGameName()}
            };

            NetworkRequests.MakeRequestPOST(WALLET_ENDPOINT, body, delegate(Dictionary<string, object> dict, DateTime time)
            {
                if (Convert.ToBoolean(dict["success"]))
                {
                    Debug.Log("sucessfully received wallet details");

                    var walletsData = dict["wallets"] as Dictionary<string, object>;

                    // Example: {"wallets":{"0":{"total":250}}} sets the coin balance to 250.
                    // Without key "0" the balance is left unchanged, but onSuccess still runs.
                    if (walletsData.ContainsKey(0.ToString()))
                    {
                        var blockchainWallet =
                            walletsData[0.ToString()] as Dictionary<string, object>;
                        PersistentWalletManager.getInstance().UpdateWalletBalance(Currency.COIN,Convert.ToInt64(blockchainWallet["total"]));
                    }
                    
                    
                    onSuccess();
                }
                else
                {
                    Debug.Log("failed: received wallet details");
                }
            }, delegate(string error)
            {
                Debug.Log("failed: received wallet details: call failed");
            }, 10000);
        });
    }

    /// <summary>
    /// Calls one of the three actions. The reached or not-reached action follows reached_limit when
    /// success is true; onError runs when success is false or the request fails.
    /// </summary>
    public static void CheckAdLimit(Action limitReachedAction, Action limitNotRechedAction, Action onError)
    {
        // The credentials are read as properties at call time rather than through the
        // PostMMIDAndSecretLoaded callback.
        string mmid = MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).MMID;
        string mmsecret = MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).MMSecret;
        var body = new Dictionary<string, object>()
        {
            {MM_ID, mmid},
            {MM_SECRET, mmsecret},
            {GAME_NAME, PersistentDB.getInstance().GetGameName()}
        };
        
        NetworkRequests.MakeRequestPOST(MAX_CAP_AD_ENDPOINT, body
            , delegate(Dictionary<string, object> response, DateTime y)
            {
                Debug.Log("AD LIMIT RESPONSE SUCCESS");
                if (Convert.ToBoolean(response[SUCCESS]))
                {
                    var reachedLimit = Convert.ToBoolean(response[REACHED_LIMIT]);

                    if (reachedLimit)
                    {
                        limitReachedAction();
                    }
                    else
                    {
                        limitNotRechedAction();
                    }
                }
                else
                {
                    onError();
                }
            }, (x =>
            {
                Debug.Log("Limit Reached API Error response");
                onError();
            }), 10000);
    }

    /// <summary>
    /// Credit flow: request a token, encrypt the JSON payload with it, then post the result to the
    /// reward endpoint. A success:false or transport error at either step calls onFailure. A credit
    /// with success:true calls onSuccess and then updates the stored coin balance.
    /// </summary>
    public static void UpdateWallet(Currency currency, long value, Action onSuccess, Action onFailure
        , RewardState rewardSate)
    {
        MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).PostMMIDAndSecretLoaded((mmid, mmsecret) =>
        {
            var tokenBody = new Dictionary<string, object>()
            {
                {MM_ID, mmid},
                {MM_SECRET, mmsecret},
                {GAME_NAME, PersistentDB.getInstance().GetGameName()}
            };

            // The enum name becomes the reward_type string; for example, RewardState.ShareReward
            // sends "ShareReward".
            string rewardType = rewardSate.ToString();

            // The payload holds the amount, the currency enum's integer value and the reward type.
            // It is encoded here once and encrypted only after the token arrives.
            var body = new Dictionary<string, object>()
            {
                {AD_REWARD_AMOUNT, value},
                {CURRENCY_TYPE, (int)currency},
                {REWARD_TYPE, rewardType}
            };

            var payload = Json.Encode(body);
            Debug.Log("======REWARD TYPE======= " + rewardType);
            NetworkRequests.MakeRequestPOST(TOKEN_ENDPOINT, tokenBody, delegate(Dictionary<string, object> tokenResponse,
                DateTime y)
            {
                if (Convert.ToBoolean(tokenResponse[SUCCESS]))
                {
                    Debug.Log("sucessfully received the token");
                    var token = tokenResponse[TOKEN].ToString();

                    // The token from this response is the encryption key; the encrypted text goes
                    // under data, next to the plain credentials.
                    string encryptedPayload = AesEncryptionWithKey.EncryptText(payload, token);

                    var ebody = new Dictionary<string, object>()
                    {
                        {MM_ID, mmid},
                        {MM_SECRET, mmsecret},
                        {GAME_NAME, PersistentDB.getInstance().GetGameName()},
                        {PAYLOAD, encryptedPayload}
                    };

                    NetworkRequests.MakeRequestPOST(REWARD_ENDPOINT, ebody, delegate(Dictionary<string, object> dict,
                        DateTime _y)
                    {
                        // The reward reply also carries the updated wallets map, which is read the
                        // same way as in GetWallet.
                        if (Convert.ToBoolean(dict["success"]))
                        {
                            Debug.Log("sucessfully credited reward amount");

                            var walletsData = dict["wallets"] as Dictionary<string, object>;

                            // onSuccess runs before the balance update below, so code inside it
                            // still sees the previously stored balance.
                            onSuccess();
                            if (walletsData.ContainsKey(0.ToString()))
                            {
                                var blockchainWallet =
                                    walletsData[0.ToString()] as Dictionary<string, object>;
                                PersistentWalletManager.getInstance().UpdateWalletBalance(Currency.COIN,Convert.ToInt64(blockchainWallet["total"]));
                            }
                        }
                        else
                        {
                            Debug.Log("success: false");
                            onFailure();
                        }
                    }, (x =>
                    {
                        Debug.Log("reward failed to credit");
                        onFailure();
                    }), 10000);
                }
                else
                {
                    Debug.Log("success: false");
                    onFailure();
                }
            }, (x =>
            {
                Debug.Log("failed to receive the token");
                onFailure();
            }), 10000);
        });
    }

    /// <summary>
    /// These shortcuts fix the reward type and pass the other parameters straight through to
    /// UpdateWallet.
    /// </summary>
    public static void UpdateWalletForReportAbuse(Currency currency, long value, Action onSuccess, Action onFailure)
    {
        UpdateWallet(currency, value, onSuccess, onFailure, RewardState.ReportAbuseReturn);
    }

    public static void UpdateWalletForShare(Currency currency, long value, Action onSuccess, Action onFailure)
    {
        UpdateWallet(currency, value, onSuccess, onFailure, RewardState.ShareReward);
    }

    /// <summary>
    /// Posts the player id along with the credentials. A reply is judged by walletExists alone,
    /// with no success check, and onError runs only on a transport error.
    /// </summary>
    public static void CheckWalletExists(string player_id, Action walletExistsAction, Action walletDoesNotExistsAction,
        Action onError)
    {
        string mmid = MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).MMID;
        string mmsecret = MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).MMSecret;
        var body = new Dictionary<string, object>()
        {
            {MM_ID, mmid},
            {MM_SECRET, mmsecret},
            {GAME_NAME,  PersistentDB.getInstance().GetGameName()},
            {PLAYER_ID, player_id}
        };
        NetworkRequests.MakeRequestPOST(CHECK_WALLET_EXISTS_ENDPOINT, body
            , delegate(Dictionary<string, object> response, DateTime y)
            {
                Debug.Log("WALLET EXISTS RESPONSE SUCCESS");
                
                // Convert.ToBoolean accepts either a boolean or a "true"/"false" string from the
                // parsed JSON.
                var walletExists = Convert.ToBoolean(response[WALLET_EXISTS]);

                if (walletExists)
                {
                    walletExistsAction();
                }
                else
                {
                    walletDoesNotExistsAction();
                }
            }, (x =>
            {
                Debug.LogError("Wallet exists check API Error response");
                onError();
            }), 10000);
    }
}
