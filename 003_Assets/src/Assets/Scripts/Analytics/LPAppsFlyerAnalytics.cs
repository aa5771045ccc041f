/*
 * Provides the AppsFlyer helper that Zenject initializes: Initialize publishes this instance for
 * GetInstance and registers a callback that sets the AppsFlyer customer user id once the mmid
 * loads. Failures there are logged rather than thrown. SafeLogEvents sends rich events and
 * likewise logs any exception as a warning instead of letting it escape.
 */
using System;
using System.Collections.Generic;
using TeldaLio;
using UnityEngine;
using Zenject;

public class LPAppsFlyerAnalytics : IInitializable
{
    public static LPAppsFlyerAnalytics _lPAppsFlyerAnalytics;
    public static string AF_FIRST_OPEN_EVENT = "af_first_open";
    public static string AF_GAME_QUIT_EVENT = "af_game_quit";
    public static string AF_FB_LOGIN_COMPLETE_EVENT = "af_fb_login_complete";
    public static string AF_CHAT_PERMISSION_ACCEPTED_EVENT = "af_audio_chat_permission_accepted";
    public static string AF_ONLINE_GAME_START_EVENT = "af_online_game_start";
    public static string AF_OFFLINE_GAME_START_EVENT = "af_offline_game_start";
    public static string AF_ONLINE_GAME_COMPLETE_EVENT = "af_online_game_complete";
    /// <summary>
    /// Format string; {0} takes a checkpoint in seconds.
    /// </summary>
    public static string AF_TALKING_MORE_THAN_NS_ON_D0_EVENT = "af_talking_more_than_{0}s_on_d0";
    public static string AF_ONLINE_GAME_START_COUNTER_EVENT_PROPERTY = "af_online_games_start_counter";
    public static string AF_ONLINE_GAMES_COMPLETE_COUNTER_EVENT_PROPERTY = "af_online_games_complete_counter";
    public static string AF_ONLINE_GAMES_STARTS_TILL_DATE_EVENT_PROPERTY = "af_online_game_starts_till_date";
    public static string AF_ONLINE_GAME_COMPLETES_TILL_DATE_EVENT_PROPERTY = "af_online_game_completes_till_date";

    public LPAppsFlyerAnalytics() {}
    
    public void Initialize()
    {
        _lPAppsFlyerAnalytics = this;
        MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).PostMMIDAndSecretLoaded((mmid, mmsecret) =>
        {
            try
            {
                AppsFlyer.setCustomerUserID(mmid);
            }
            catch (Exception ex)
            {
                MiviVo.Error(ex.Message, " :: Apps flyer set user id failed");
            }
        });
    }
    
    /// <summary>
    /// Returns null until Initialize has run.
    /// </summary>
    public static LPAppsFlyerAnalytics GetInstance()
    {
        return _lPAppsFlyerAnalytics;
    }
    public void SafeLogEvents(string key, Dictionary<string, string> data)
    {
        try
        {
            AppsFlyer.trackRichEvent(key, data);
            MiviVo.Warning("LPAppsFlyerAnalytics::trackRichEvent - " + key);
        }
        catch (Exception ex)
        {
            MiviVo.Warning("LPAppsFlyerAnalytics::Exception - " + ex);
        }
    }
}
