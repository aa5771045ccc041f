/*
 * Lazily created singleton that forwards events to AnalyticsProxy and Crashlytics and pushes a
 * batch of user properties. Those properties are gathered from PersistentDB, the wallet, the
 * analytics state counters, and the login and audio permission state. UpdateUserProperty first
 * classifies the user by days since install, then reloads the install date and user days and sets
 * each property. The helpers report login status, user type and modes played, and the string-named
 * LogEvent overloads write Crashlytics key-values or log lines.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using TeldaLio;
using Analytics;

public class LPAnalytics
{
    private AnalyticsProxy _AnalyticsProxy;
    private DateTime _InstallDate;
    private DateTime _LastLaunchDate;
    private int _UserDays;
    private string _UserType = string.Empty;

    private static LPAnalytics _instance = null;

    /// <summary>
    /// Private so instances come only from getInstance, which creates one on its first call.
    /// </summary>
    private LPAnalytics()
    {
        _AnalyticsProxy = AnalyticsProxy.getInstance(LPLUSAnalyticsConfig.getInstance());
    }

    public static LPAnalytics getInstance()
    {
        if (_instance == null)
        {
            _instance = new LPAnalytics();
        }
        return _instance;
    }

    /// <summary>
    /// The instance field only gates the call; logging goes through the static
    /// AnalyticsProxy.LogEvent with the container's name and payload.
    /// </summary>
    public void LogEvent(EventContainer eventContent)
    {
        if (_AnalyticsProxy != null)
        {
            Debug.Log("[AMPLITUDE] triggering " + eventContent.eventname);
            AnalyticsProxy.LogEvent(eventContent.eventname, eventContent.payload);
        }
    }

    /// <summary>
    /// Reads install date and user days only when FirstLaunchActions returns false. A missing
    /// install date defaults to now, kept as epoch seconds and turned back into local time.
    /// </summary>
    public void SetFirstLaunchOneTimeProperties()
    {
        if (!FirstLaunchUtils.FirstLaunchActions())
        {
            MiviVo.Error("devuser: logging first time launch here");
            long installDateInSeconds = PersistentDB.getInstance().Get<long>("install-date", Utilities.EpochInSecondsForUtcDateTime(DateTime.Now));
            _InstallDate = Utilities.LocalDateTimeFromEpochInSeconds(installDateInSeconds);
            _UserDays = PersistentDB.getInstance().Get<int>("user-days", 1);
        }
    }

    public void UpdateUserProperty()
    {
        bool isREP = false;

        // FetchUserType reads _InstallDate as it stands before the lines below reload it, so on
        // the first call it depends on SetFirstLaunchOneTimeProperties having set it.
        FetchUserType();

        string currentLangChoice = PersistentDB.getInstance().Get<string>("RLanguageKey", "lang_eng");

        long installDateInSeconds = PersistentDB.getInstance().Get<long>("install-date", Utilities.EpochInSecondsForUtcDateTime(DateTime.Now));
        _InstallDate = Utilities.LocalDateTimeFromEpochInSeconds(installDateInSeconds);
        _UserDays = PersistentDB.getInstance().Get<int>("user-days", 1);

        AnalyticsState analyticsState = AnalyticsState.getInstance();
        PersistentWalletManager pwm = PersistentWalletManager.getInstance();
        string internetConnection = CommonUtilities.GetInternetConnectionType();
        string coin_experiment = AnalyticsConstant.UserProperty.COIN_EXPERIMENT_NAME + "/" + AnalyticsConstant.Keys.NOT_FOUND;
        string[] current_experiment_keys = { coin_experiment };

        AnalyticsProxy.SetUserProperty(AnalyticsConstant.Keys.IS_REP, isREP);
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.Keys.TODAY_GAMES_PLAYED, (int)analyticsState._TodayGamesPlayed.GetValue());
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.Keys.DAILY_GAMES_WON, (int)analyticsState._DailyGamesWon.GetValue());
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.Keys.DAILY_GAMES_LOST, (int)analyticsState._DailyGamesLost.GetValue());
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.UserProperty.EXPERIMENT_KEY, current_experiment_keys);
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.UserProperty.LANGUAGE_SELECTED, LocalisationCOMAMapUtils.GetSelectedLanguageEnum(currentLangChoice).ToString());
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.UserProperty.COIN_BALANCE, (int)pwm.GetCurrency(Currency.COIN));
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.UserProperty.LOGIN_STATUS, GetLoginStatus());
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.UserProperty.PERMISSION_STATUS, AudioChatManager.GetPermissionsStatus());
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.UserProperty.HIGHEST_BET_AMOUNT, (int)pwm.GetHighestBetAmount());
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.UserProperty.AVERAGE_BET_AMOUNT, (int)pwm.GetAvgBetAmount());
        // Difference of absolute bets: a current bet of -500 and a base of 200 give 300.
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.UserProperty.BET_AMOUNT_DIFFERENCE, (int)(Math.Abs(LPUnidux.LPStore.State.BetState.betAmount) - Math.Abs(analyticsState._baseBetAmount)));
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.UserProperty.FREE_COINS_CLAIMED, (int)analyticsState._FreeCoinsClaimedCounter.GetValue());
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.UserProperty.AD_WATCHES_INITIATED, (int)analyticsState._AdWatchInitiatedCounter.GetValue());
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.UserProperty.AD_WATCHES_COMPLETED, (int)analyticsState._AdWatchCompletedCounter.GetValue());
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.UserProperty.AC_TALKER, analyticsState._AudioChatStatusCounter.GetTalking());
        AnalyticsProxy.SetUserProperty(AnalyticsConstant.UserProperty.INTERNET_CONNECTION, internetConnection);
    }

        /// <summary>
        /// Guest unless a login handler exists and CheckForFirstTimeLogin returns false.
        /// </summary>
        public string GetLoginStatus()
        {
            string val = AnalyticsConstant.Values.GUEST;
            FacebookLoginHandler fbLogin = FacebookLoginHandler.GetInstance();
            if (fbLogin != null && !fbLogin.CheckForFirstTimeLogin())
            {
                val = AnalyticsConstant.Values.FB;
            }

            return val;
        }

        /// <summary>
        /// Computed once and cached, comparing calendar dates: same day is new, 1 to 13 days
        /// continuing, 14 or more returning, so an install 10 days ago gives continuing. A future
        /// install date matches no branch and leaves the type empty, so it is tried again on the
        /// next call.
        /// </summary>
        public void FetchUserType()
        {
            if (_UserType.Equals(string.Empty))
            {
                DateTime presentday = DateTime.Now.Date;
                _LastLaunchDate = DateTime.Now.Date;
                DateTime install_date = _InstallDate.Date;

                if (presentday.Equals(install_date))
                {
                    _UserType = AnalyticsConstant.Values.USER_TYPE_NEW;
                }
                else if ((presentday - install_date).Days > 0 && (presentday - install_date).Days <= 13)
                {
                    _UserType = AnalyticsConstant.Values.USER_TYPE_CONTINUING;
                }
                else if ((presentday - install_date).Days > 13)
                {
                    _UserType = AnalyticsConstant.Values.USER_TYPE_RETURNING;
                }
            }
        }

        /// <summary>
        /// Checks four persisted flags in a fixed order and returns an empty array when none is
        /// set.
        /// </summary>
        public string[] GetModesTried()
        {
            List<string> modes = new List<string>();

            if  ( PersistentDB.getInstance().Get<bool>(AnalyticsConstant.UserProperty.TREASURE_PLAYED_STATUS, false) )
                modes.Add(AnalyticsConstant.Modes.TREASURE);                
            if  ( PersistentDB.getInstance().Get<bool>(AnalyticsConstant.UserProperty.CLASSIC_PLAYED_STATUS, false) )
                modes.Add(AnalyticsConstant.Modes.CLASSIC);               
            if  ( PersistentDB.getInstance().Get<bool>(AnalyticsConstant.UserProperty.SHORT_PLAYED_STATUS, false) )
                modes.Add(AnalyticsConstant.Modes.QUICK);               
            if  ( PersistentDB.getInstance().Get<bool>(AnalyticsConstant.UserProperty.CRICKET_PLAYED_STATUS, false) )
                modes.Add(AnalyticsConstant.Modes.CRICKET);    
   
            return modes.ToArray();
        }

    /// <summary>
    /// Sets a Crashlytics key to value.ToString() rather than sending an analytics event; the
    /// one-argument overload below records a log line.
    /// </summary>
    public void LogEvent<T2>(string name, T2 value)
    {
        LPFabricCrashlytics.GetInstance().LogKeyValue(name, value.ToString());
    }

    public void LogEvent(string name)
    {
        LPFabricCrashlytics.GetInstance().Log(name);
    }

    public void LogException(string name, string reason, string details)
    {
        LPFabricCrashlytics.GetInstance().LogException(name, reason, details);
    }
}
