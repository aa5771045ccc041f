/*
 * Handles Facebook login, profile data and profile pictures, and grants a one-time coin reward on
 * the first login. Initialize subscribes to MMWrapperBS.OnComaDone and publishes the instance
 * through GetInstance. The wrapper and CoMaClient are created only when that event fires, when the
 * reward amount is also read, so most login and profile methods need the event to have fired
 * first. AttemptToLogin arms a timeout timer that later steps cancel, and profile data is written
 * to a static UserInfo shared by all instances. GetImageForFbId downloads through BestHTTP after
 * an internet check, and falls back to a persisted PNG and then to the empty-name sprite.
 */
using System;
using System.Collections.Generic; 
using BestHTTP;
using TeldaLio;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class FacebookLoginHandler : IInitializable
{
    private FacebookWrapper _facebookWrapper;
    private CoMaClient _cm;
    /// <summary>
    /// This field is static, so the profile filled by GetFbProfileInfo is shared by every instance
    /// and read back by FetchUserInfoFromFB.
    /// </summary>
    private static UserInfo _userInfo;
    /// <summary>
    /// ReadComaForFBReward fills this once OnComaDone fires, and GrantRewardForFBLogin sends its
    /// value.
    /// </summary>
    private RewardInfo _rewardInfo = new RewardInfo();
    /// <summary>
    /// Persistent flag that reads true until the first successful login stores false; see
    /// CheckForFirstTimeLogin.
    /// </summary>
    public static string FIRST_LOGIN_KEYS = "first-login-keys";
    private static string FACEBOOK_FIRST_REWARD_KEY = "facebook_reward";
    private static string FACEBOOK_FIRST_REWARD_TAG = "first_time_facebook_reward";
    private static string FACEBOOK_PROFILE_PIC_KEY = "facebook_profile_pic_key";
    private static string FACEBOOK_PROFILE_PIC_GLOBAL = "facebook_profile_pic_global";
    private static string FACEBOOK_PROFILE_NAME_KEY = "facebook_profile_name_key";
    private static string FACEBOOK_PROFILE_GUEST_NAME_KEY = "facebook_profile_guest_name_key";
    private static long TIME_AFTER_TO_CHECK = 3;
    public static int IMAGE_HEIGHT = 128;
    public static int IMAGE_WIDTH = 128;
    public static string FACEBOOK_LOGIN_COMPLETE = "fblogin_complete";
    public static float POST_MATCHMAKING_LOAD_DELAY = 3.5f;
    private static FacebookLoginHandler _instance = null;
    /// <summary>
    /// Default used when the remote fblogin_timeout_kill switch is read; false leaves the login
    /// timeout timer enabled.
    /// </summary>
    private bool FbLoginTimeoutKillDefault;
    /// <summary>
    /// Default timeout in seconds, used when the remote fblogin_timeout_timer value is read and
    /// then passed to TimeSpan.FromSeconds.
    /// </summary>
    private long FbloginTimeoutTimerDefault = 60;
    /// <summary>
    /// Starts as Disposable.Empty so Dispose can be called before any timer exists; disposing a
    /// real timer cancels its pending onFailure.
    /// </summary>
    IDisposable fbtimer = Disposable.Empty;
    /// <summary>
    /// In-memory holders for the online opponent's name and picture and the player's own picture,
    /// read and written by the accessors at the end; none of them is persisted.
    /// </summary>
    string GlobalOnlineOpponentname = string.Empty;
    Texture2D GlobalOnlineOpponentProfilePic;
    Texture2D GlocalSelfProfilePic;


    /// <summary>
    /// Returns null until Initialize has run on some instance.
    /// </summary>
    public static FacebookLoginHandler GetInstance()
    {
        return _instance;
    }
    public FacebookLoginHandler()
    {
        
    }

    /// <summary>
    /// Removing the handler before adding it keeps this instance from being subscribed twice if
    /// Initialize runs more than once.
    /// </summary>
    public void Initialize()
    {
        MMWrapperBS.OnComaDone-=IntiFacebookAPI;
        MMWrapperBS.OnComaDone+=IntiFacebookAPI;
        _instance = this;
    }

    /// <summary>
    /// Runs when OnComaDone fires; both the wrapper and the client must exist before
    /// ReadComaForFBReward, which reads through the client.
    /// </summary>
    void IntiFacebookAPI()
    {
        _facebookWrapper = FacebookWrapper.getInstance(UniversalStaticConfiguration.getInstance());
        _cm = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance());
        
        ReadComaForFBReward();
    }

    /// <summary>
    /// Returns false both before OnComaDone has created the wrapper and when no Facebook session
    /// exists.
    /// </summary>
    public bool CheckForJustLogin()
    {
        
        if(_facebookWrapper!=null)
        if (_facebookWrapper.isFBLoggedIn())
        {

            
            return true;
        }
        return false;

    }

    /// <summary>
    /// Fills the shared UserInfo with the picture (converted from bytes to a 128 pixel sprite), the
    /// name and the id. It then calls onSuccess and after that disposes the timeout timer, so a
    /// pending timeout is cancelled once the profile arrives.
    /// </summary>
    void GetFbProfileInfo(Action onSuccess)
    {
        _facebookWrapper.GetSelfFBProfile((img,name,fbId) =>
        {
            Sprite sprite = Utilities.GetSpriteForByte(img, IMAGE_HEIGHT, IMAGE_HEIGHT);
            _userInfo.ProfilePic = sprite;
            _userInfo.Name = name;
            _userInfo.fbId = fbId;
            Debug.Log("----------name----------" + name);
            
            onSuccess();
            fbtimer.Dispose();
        });
    }

    /// <summary>
    /// Uses the wrapper without a null check, so OnComaDone must already have fired. For a
    /// logged-in session, Success runs only after the profile fetch completes; otherwise onFailure
    /// runs at once.
    /// </summary>
    public void CheckLoginStatus(Action Success ,Action onFailure)
    {
        if (_facebookWrapper.isFBLoggedIn())
        {
            Debug.Log("-------------------already login------------------");
            GetFbProfileInfo(Success);
        }
        else
        {
            Debug.Log("-------------------not already login------------------");
            onFailure();
        }
    }

    /// <summary>
    /// Login flow: arm an optional timeout that calls onFailure, then start the wrapper login. On a
    /// first login the reward grant and the profile fetch run side by side and report separately,
    /// and onSuccess comes from the profile fetch; on a repeat login onSuccess runs at once. Login
    /// failure, a finished profile fetch and a repeat login each dispose the timer.
    /// </summary>
    public void AttemptToLogin(Action onSuccess,Action onFailure)
    {
        var fbLoginTimeoutKill = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get("fblogin_timeout_kill",string.Empty, FbLoginTimeoutKillDefault);
    
        // When the remote kill switch is true no timer is armed, and only the wrapper's failure
        // callback reports failure.
        if(!fbLoginTimeoutKill)
        {

            var timeOut = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance())
                .Get("fblogin_timeout_timer", string.Empty, FbloginTimeoutTimerDefault);
        
            // Cancels any timer left from an earlier attempt so that only one timeout is pending.
            fbtimer.Dispose();
        
            // With the default of 60, onFailure runs 60 seconds after this call unless a later
            // step disposes the timer first.
            fbtimer = Observable.Timer(TimeSpan.FromSeconds(timeOut))
                .Do(_ =>
                {
                    LudoLogger.LogCustomMessages("Fblogin disconnection popup shown after timeout");
                    onFailure();
                }).Subscribe();
        }
     
        
        _facebookWrapper.Login(x =>
        {
            
            

            Action action = onSuccess;
            // The persistent flag is true until the write below stores false.
            if (CheckForFirstTimeLogin())
            {
                Debug.Log("--------------first time login--------------");
                // The internet check answers asynchronously, so the flag write and the profile
                // fetch below run before its result is known.
                TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(isInternetAvailable =>
                {
                    // Any result other than -1 counts as online; a failed reward credit is
                    // reported through the same onFailure as a failed login.
                    if (isInternetAvailable != -1)
                    {
                        GrantRewardForFBLogin(onFailure);
                    }
                    else
                    {
                        onFailure();
                    }
                });
                
                // The flag is cleared right away, before the reward request answers, so a later
                // login is not treated as a first login even if crediting failed.
                PersistentDB.getInstance().Set<bool>(FIRST_LOGIN_KEYS, false, true, "DEFAULT");
                // Setting action to null hands onSuccess to GetFbProfileInfo, which calls it and
                // disposes the timer once the profile arrives.
                action = null;
                GetFbProfileInfo(onSuccess);
            }
            else
            {
                Debug.Log("--------------no first time login--------------");
            }

            // Action is still set here only on a repeat login.
            if (action != null)
            {
                fbtimer.Dispose();
                action();
            }

        }, (() =>
        {
            // Disposing the timer first stops the timeout from reporting onFailure a second time.
            Debug.Log("failed to login");
            fbtimer.Dispose();
            onFailure();
        }), UniversalStaticConfiguration.getInstance(),true);

      
    }

    /// <summary>
    /// The default of true means a device with no stored flag is treated as a first login.
    /// </summary>
    public bool CheckForFirstTimeLogin()
    {
        bool isAccessed = PersistentDB.getInstance().Get<bool>(FIRST_LOGIN_KEYS, true, true, "DEFAULT");
        return isAccessed;
    }


    //------------------reward processor-------------
    public void ReadComaForFBReward()
    {
        // Reads the reward amount from remote config with a default of 10; the currency is always
        // coins.
        var reward = _cm.Get(FACEBOOK_FIRST_REWARD_KEY, FACEBOOK_FIRST_REWARD_TAG, (long) 10);
        _rewardInfo.value = reward;
        _rewardInfo.Currency = Currency.COIN;
        Debug.Log("-------------------Coma read success----------------");
    }

    /// <summary>
    /// Sends the current hourly reward state as the reward type. A successful credit does nothing
    /// further, and a failed credit calls onFbLoginFailure.
    /// </summary>
    public void GrantRewardForFBLogin(Action onFbLoginFailure)
    {
        Debug.Log("--------------------Reward grant success----------------");
        RewardState rewardState = LPAdManager.getInstance().GetHourlyRewardState();
        WalletTaskTrigger.UpdateWallet(Currency.COIN, _rewardInfo.value, () => { }, onFbLoginFailure
            ,rewardState);
    }

    /// <summary>
    /// Returns the shared UserInfo in both branches. When logged in, it refreshes fbId and turns a
    /// null Name into an empty string; otherwise it logs a null picture, clears the picture and
    /// empties the name.
    /// </summary>
    public UserInfo FetchUserInfoFromFB()
    {
        Action onPictureNotFetched = () =>
        {
            LudoLogger.LogNullException("FacebookLoginHandler", "FetchUserInfoFromFB", "picTexture");
            _userInfo.ProfilePic = null;
            _userInfo.Name= string.Empty;
        };

        if (_facebookWrapper.isFBLoggedIn())
        {
            _userInfo.fbId = _facebookWrapper.GetFbId();
            if (_userInfo.Name == null)
            {
                _userInfo.Name = string.Empty;
            }
            return _userInfo;
        }
        else
        {
            onPictureNotFetched();
        }

        return _userInfo;
    }

    /// <summary>
    /// Each branch ends in onImageFetched. A null id or a missing ConnectivityManager gives the
    /// empty-name sprite at once. An invalid URL, or a download that fails or runs offline, gives
    /// the cached PNG if one is stored and the empty-name sprite otherwise.
    /// </summary>
    public void GetImageForFbId(string fbId, Action<Sprite> onImageFetched)
    {
        if (fbId == null)
        {
            var sprite = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty);
            onImageFetched(sprite);
            return;
        }

        string header = "https://graph.facebook.com/v2.6/";
        // With IMAGE_HEIGHT at 128, the query asks for a picture 128 high and 128 wide.
        string size = "/picture?height=" + IMAGE_HEIGHT + "&width=" + IMAGE_HEIGHT;
        string url = header + fbId + size;

        // Without a ConnectivityManager the cache is not checked; only the empty-name sprite is
        // returned.
        if (ConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()) == null)
        {
            var sprite = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty);
            onImageFetched(sprite);
            return;
        }

        if (!Utilities.CheckValidUrl(url))
        {
            // The cache holds one image under a single key whatever the fbId is, so this returns
            // the picture that was downloaded last.
            if (PersistentDB.getInstance().Has(FACEBOOK_PROFILE_PIC_GLOBAL, true, "DEFAULT"))
            {
                byte[] loadedTexture = PersistentDB.getInstance().Get<byte[]>(FACEBOOK_PROFILE_PIC_GLOBAL, null, true, "DEFAULT");
                onImageFetched(Utilities.GetSpriteForByte(loadedTexture, IMAGE_HEIGHT, IMAGE_WIDTH));
            }
            else
            {
                var sprite = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty);
                onImageFetched(sprite);
            }

            return;

        }

        TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(isInternetAvailable =>
        {
            if (isInternetAvailable != -1)
            {
                // BestHTTP passes a null response when a request ends with no reply; that case
                // falls to the same cache-then-empty-name fallback.
                HTTPRequest request = new HTTPRequest(new Uri(url), (request1, response) =>
                {
                    if (response != null)
                    {
                        try
                        {
                            // LoadImage resizes the texture to the downloaded image, so 128 by 128
                            // is only the starting size.
                            Texture2D texture2D = new Texture2D(IMAGE_WIDTH, IMAGE_HEIGHT);
                            texture2D.LoadImage(response.Data);
                            var sprite = Utilities.GetSpriteFromTexture(texture2D, IMAGE_WIDTH, IMAGE_HEIGHT);
                            onImageFetched(sprite);
                            // The image is stored as PNG after the callback and replaces the
                            // previous cached picture. An exception from decoding or caching goes
                            // to the catch, which serves the cache or the empty-name sprite.
                            PersistentDB.getInstance().Set<byte[]>(FACEBOOK_PROFILE_PIC_GLOBAL, texture2D.EncodeToPNG(), true, "DEFAULT");
                        }
                        catch (Exception e)
                        {
                            if (PersistentDB.getInstance().Has(FACEBOOK_PROFILE_PIC_GLOBAL, true, "DEFAULT"))
                            {
                                byte[] loadedTexture = PersistentDB.getInstance().Get<byte[]>(FACEBOOK_PROFILE_PIC_GLOBAL, null, true, "DEFAULT");
                                onImageFetched(Utilities.GetSpriteForByte(loadedTexture, IMAGE_HEIGHT, IMAGE_WIDTH));
                            }
                            else
                            {
                                var sprite = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty);
                                onImageFetched(sprite);
                            }
                        }
                    }
                    else
                    {
                        if (PersistentDB.getInstance().Has(FACEBOOK_PROFILE_PIC_GLOBAL, true, "DEFAULT"))
                        {
                            byte[] loadedTexture = PersistentDB.getInstance().Get<byte[]>(FACEBOOK_PROFILE_PIC_GLOBAL, null, true, "DEFAULT");
                            onImageFetched(Utilities.GetSpriteForByte(loadedTexture, IMAGE_HEIGHT, IMAGE_WIDTH));
                        }
                        else
                        {
                            var sprite = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty);
                            onImageFetched(sprite);
                        }
                    }
                });
            
                request.Send();
            }
            else
            {
                // Offline gives the same cache-then-empty-name fallback as a failed download.
                if (PersistentDB.getInstance().Has(FACEBOOK_PROFILE_PIC_GLOBAL, true, "DEFAULT"))
                {
                    byte[] loadedTexture = PersistentDB.getInstance().Get<byte[]>(FACEBOOK_PROFILE_PIC_GLOBAL, null, true, "DEFAULT");
                    onImageFetched(Utilities.GetSpriteForByte(loadedTexture, IMAGE_HEIGHT, IMAGE_WIDTH));
                }
                else
                {
                    var sprite = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty);
                    onImageFetched(sprite);
                }
            }
           
            
        });

    }
    public void UpdateLocalCacheForUserInfo()
    {
        

        Debug.Log("local cache update");
    }

    public void CreateGuestProfileIfNotLogin()
    {
        Debug.Log("local avatar created");
    }

    /// <summary>
    /// Range with int arguments excludes the upper bound, so names run from GUEST_1111 to
    /// GUEST_9998. For example, 4821 gives GUEST_4821, which is saved so it stays the same.
    /// </summary>
    string SetDummyfbProfileName()
    {
        int randomNumber = UnityEngine.Random.Range(1111, 9999);
        

        string fbName = "GUEST_" + randomNumber;
        PersistentDB.getInstance().Set<string>(FACEBOOK_PROFILE_GUEST_NAME_KEY, fbName, true, "DEFAULT");
        return fbName;
    }

    /// <summary>
    /// Returns the saved guest name, and creates and saves one on the first call, so every later
    /// call returns that same name.
    /// </summary>
    public string GetDummyfbProfileName()
    {
        string fbName = string.Empty;
        if (PersistentDB.getInstance().Has(FACEBOOK_PROFILE_GUEST_NAME_KEY, true, "DEFAULT"))
        {
            fbName = PersistentDB.getInstance().Get(FACEBOOK_PROFILE_GUEST_NAME_KEY, string.Empty, true, "DEFAULT");
        }
        else
        {
            fbName = SetDummyfbProfileName();
        }

        return fbName;
    }

    private void DisplayAllKeys(Dictionary<string, object> dict)
    {
        foreach (string key in dict.Keys)
        {
            Debug.Log("---------------------Keys from fb---------------------- " + key);
        }
    }

    /// <summary>
    /// Texture version of GetImageForFbId for any URL, with no caching. An invalid URL, a failed
    /// internet check, a null response or an exception while loading all give the texture of the
    /// empty-name sprite.
    /// </summary>
    public void FetchImageForGivenUrl(string url, Action<Texture2D> onFetchedAction)
    {
        
        if (!Utilities.CheckValidUrl(url))
        {
            Texture2D tex = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty).texture;
            onFetchedAction(tex);
            return;

        }

        TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(isInternetAvailable =>
        {
            if (isInternetAvailable != -1)
            {
                
                HTTPRequest request = new HTTPRequest(new Uri(url), (request1, response) =>
                {
                    if (response != null)
                    {
                        try
                        {
                            Texture2D texture2D = new Texture2D(IMAGE_WIDTH, IMAGE_HEIGHT);
                            texture2D.LoadImage(response.Data);

                            onFetchedAction(texture2D);
                            

                        }
                        catch (Exception e)
                        {
                            Texture2D tex = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty).texture;

                            onFetchedAction(tex);
                        }
                    }
                    else
                    {
                        Texture2D tex = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty).texture;

                        onFetchedAction(tex);
                    }
                });
            
                request.Send();
            }
            else
            {
                Texture2D tex = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty).texture;
                
                onFetchedAction(tex);
            }
           
            
        });
        
    }

    /// <summary>
    /// These accessors only swap references; the textures themselves are not copied.
    /// </summary>
    public void SetGlobalOnlineOpponentProfilePicHolder(Texture2D tex)
    {
        GlobalOnlineOpponentProfilePic = tex;
    }

    public Texture2D GetGlobalOnlineOpponentProfilePicHolder()
    {
        return GlobalOnlineOpponentProfilePic;
    }

    public void SetGlobalOnlineOpponentName(string name)
    {
        GlobalOnlineOpponentname = name;
       
    }

    public string GetGlobalOnlineOpponentName()
    {
        return GlobalOnlineOpponentname;
    }

    public void SetGlobalSelfProfilePic(Texture2D tex)
    {
        GlocalSelfProfilePic = tex;
    }

    public Texture2D GetGlobalSelfProfilePic()
    {
        return GlocalSelfProfilePic;
    }
}
