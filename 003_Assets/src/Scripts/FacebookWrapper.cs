using System;
using System.Collections.Generic;
using Facebook.Unity;
using TeldaLio;
using UnityEngine;

/// <summary>
/// The game's door to the Facebook SDK: initialises it, logs in with read permissions, and fetches the
/// signed-in player's id, name and profile picture.
/// </summary>
public class FacebookWrapper
{
    private static FacebookWrapper _Instance = null;
    private static IStaticConfiguration staticConfig;

    public static string PUBLIC_PROFILE_PERMISSION = "public_profile";
    public static string FRIENDS_PERMISSION = "user_friends";
    public static int PROFILE_PICTURE_SIZE = 128;

    private List<Action> OnInitialised = new List<Action>();
    private bool IsInitialising = false;

    private FacebookWrapper()
    {
        Initialise(null);
    }

    public static FacebookWrapper getInstance(IStaticConfiguration s)
    {
        staticConfig = s;
        if (_Instance == null)
        {
            _Instance = new FacebookWrapper();
        }
        return _Instance;
    }

    private void Initialise(Action onInitialised)
    {
        if (FB.IsInitialized)
        {
            if (onInitialised != null)
            {
                onInitialised();
            }
            return;
        }
        if (onInitialised != null)
        {
            OnInitialised.Add(onInitialised);
        }
        if (IsInitialising)
        {
            return;
        }
        IsInitialising = true;
        FB.Init(() =>
        {
            IsInitialising = false;
            MiviVo.Info("Facebook initialised, logged in: ", FB.IsLoggedIn);
            List<Action> callbacks = OnInitialised;
            OnInitialised = new List<Action>();
            foreach (Action callback in callbacks)
            {
                callback();
            }
        });
    }

    public bool isFBLoggedIn()
    {
        return FB.IsInitialized && FB.IsLoggedIn;
    }

    public string GetFbId()
    {
        return AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.UserId : null;
    }

    // Logs in with the public profile (and the friends list when asked); onSuccess gets the Facebook id.
    public void Login(Action<string> onSuccess, Action onFailure, IStaticConfiguration s, bool withFriends)
    {
        staticConfig = s;
        List<string> permissions = new List<string> { PUBLIC_PROFILE_PERMISSION };
        if (withFriends)
        {
            permissions.Add(FRIENDS_PERMISSION);
        }
        Initialise(() =>
        {
            FB.LogInWithReadPermissions(permissions, result =>
            {
                if (result == null || !string.IsNullOrEmpty(result.Error) || result.Cancelled || !FB.IsLoggedIn)
                {
                    MiviVo.Warning("Facebook login failed: ", result == null ? "no result" : (result.Cancelled ? "cancelled" : result.Error));
                    onFailure();
                    return;
                }
                MiviVo.Info("Facebook login as ", GetFbId());
                onSuccess(GetFbId());
            });
        });
    }

    // The signed-in player's picture (PNG bytes, null if it could not be fetched), name and Facebook id.
    public void GetSelfFBProfile(Action<byte[], string, string> onProfile)
    {
        FB.API("/me?fields=id,name", HttpMethod.GET, me =>
        {
            string name = null;
            string fbId = GetFbId();
            if (me != null && string.IsNullOrEmpty(me.Error))
            {
                object value;
                if (me.ResultDictionary.TryGetValue("name", out value))
                {
                    name = Convert.ToString(value);
                }
                if (me.ResultDictionary.TryGetValue("id", out value))
                {
                    fbId = Convert.ToString(value);
                }
            }
            else
            {
                MiviVo.Warning("Facebook profile could not be fetched: ", me == null ? "no result" : me.Error);
            }

            string pictureQuery = "/me/picture?type=square&height=" + PROFILE_PICTURE_SIZE + "&width=" + PROFILE_PICTURE_SIZE;
            FB.API(pictureQuery, HttpMethod.GET, picture =>
            {
                byte[] pictureBytes = null;
                if (picture != null && string.IsNullOrEmpty(picture.Error) && picture.Texture != null)
                {
                    pictureBytes = picture.Texture.EncodeToPNG();
                }
                onProfile(pictureBytes, name, fbId);
            });
        });
    }
}
