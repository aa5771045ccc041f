/*
 * Drives a game-choice screen: it turns button clicks into store dispatches and route changes,
 * fills its labels through the localization manager, and shows a server-maintenance countdown.
 * Awake sizes the canvas, runs Localize and wires the screen's buttons through
 * ChoiceButtonHandlers into one CompositeDisposable. SetSSMValues loads three maintenance
 * timestamps into fields one after another and only then runs UpdateMaintenanceTimer, which reads
 * them. StartOnlineGame reads the same fields to decide whether online play is allowed. Localize
 * caches the reward label that SetNextRewardTimerText later shows.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;
using TeldaLio;
using static LPUnidux;
using UniRx;
using Zenject;
using TMPro;
using GameTypes;
using ServerModels;

public class NewChoiceScreenPresenter : MonoBehaviour
{
    [Inject]
    private NewChoiceScreenViewModel _NewChoiceViewModel;

    [Inject]
    private NotificationManager _NotificationManager;

    [Inject]
    private RLocalizationManager _LocalizationManager;

    
    /// <summary>
    /// Injected by id, so the binding must supply this specific CanvasScaler; Awake changes its
    /// width/height match.
    /// </summary>
    [Inject(Id = "NewChoiceCanvasScalar")]
    private CanvasScaler _scalar;

    /// <summary>
    /// Holds the click subscriptions that ChoiceButtonHandlers creates; it is built in Awake just
    /// before they are added.
    /// </summary>
    private CompositeDisposable _OnClickDisposables;

    /// <summary>
    /// Set by Localize and shown by SetNextRewardTimerText once no reward time is left, so Localize
    /// must run before that timer first ticks.
    /// </summary>
    private string _GetRewardString;
    
    /// <summary>
    /// Starts as Disposable.Empty so the first Dispose in UpdateMaintenanceTimer does nothing; each
    /// later run replaces it with the live countdown.
    /// </summary>
    private IDisposable _maintenanceTimerDisposable = Disposable.Empty;
    /// <summary>
    /// An epoch-seconds moment, not a duration: UpdateMaintenanceTimer checks whether the current
    /// epoch second is past it.
    /// </summary>
    private long _ssmWarningTime;
    /// <summary>
    /// Epoch seconds at which downtime begins; compared with Utilities.CurrentEpochInSeconds here
    /// and in StartOnlineGame.
    /// </summary>
    private long _ssmDowntimeStart;
    /// <summary>
    /// Epoch seconds at which downtime ends; the popup in StartOnlineGame and the second countdown
    /// branch both measure against it.
    /// </summary>
    private long _ssmDownTimeEnd;

    private void Start()
    {
        // Only logs; the banner itself is shown by DisplayBannerAd.
        MiviVo.Info("calling banner ad");
    }

    public void SetSSMValues()
    {
        // ContinueWith subscribes each step only after the previous one yields its single Unit, so
        // the three fields are filled before UpdateMaintenanceTimer reads them. The four
        // observables are created here, but their service calls run only on subscription. If a
        // service callback never fires, later steps never run.
        SetSSMWarningTime()
            .ContinueWith(SetSSMStartTime())
            .ContinueWith(SetSSMEndTime())
            .ContinueWith(UpdateMaintenanceTimer())
            .Subscribe();
    }

    private IObservable<Unit> SetSSMWarningTime()
    {
        // The service reports through a callback, so the subject's completion marks that the value
        // has arrived; AsSingleUnitObservable then yields one Unit to the chain.
        var SSMWarning = new Subject<Unit>();
        return SSMWarning.DoOnSubscribe(() =>
        {
            // Runs on subscription, not when the method is called, so the request starts only when
            // SetSSMValues' chain reaches this step.
            ServerMaintenanceService.MaintenenceWarningTime((long timeSinceWarning) =>
            {
                _ssmWarningTime = timeSinceWarning;
                SSMWarning.OnCompleted();
            });
        }).AsSingleUnitObservable();
    }

    private IObservable<Unit> SetSSMStartTime()
    {
        var SSMStartTime = new Subject<Unit>();
        // Same pattern as SetSSMWarningTime: the request starts on subscription and completion
        // signals the stored start time.
        return SSMStartTime.DoOnSubscribe(() =>
        {
            ServerMaintenanceService.ServerMaintenanceStartTime((long timeForStart) =>
            {
                _ssmDowntimeStart = timeForStart;
                SSMStartTime.OnCompleted();
            });
        }).AsSingleUnitObservable();
    }

    private IObservable<Unit> SetSSMEndTime()
    {
        var SSMEndTime = new Subject<Unit>();
        // Same pattern again, filling the downtime end time; the callback parameter name does not
        // change which field is written.
        return SSMEndTime.DoOnSubscribe(() =>
        {
            ServerMaintenanceService.ServerMaintenanceEndTime((long timeForStart) =>
            {
                _ssmDownTimeEnd = timeForStart;
                SSMEndTime.OnCompleted();
            });
        }).AsSingleUnitObservable();
    }


    private void Awake()
    {
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        // Width over height, so portrait screens give values below 1; for example 1080x1920 gives
        // 0.5625.
        float screenRatio = screenWidth / screenHeight;

        // Localize also calls ConfigureSharePanel, so the share panel is set up here too, before
        // the click handlers are wired.
        Localize(_LocalizationManager.GetActiveLanguage());

        // At 0.57 or wider the scaler matches height (1.0); narrower screens match width (0.0).
        // 1080x1800 gives 0.6, so height; 1080x1920 gives 0.5625, so width.
        if (screenRatio >= 0.57f) 
        {
            _scalar.matchWidthOrHeight = 1.0f;
        }
        else if(screenRatio <= 0.57f)
        {
            _scalar.matchWidthOrHeight = 0.0f;
        }
        // Must exist before ChoiceButtonHandlers, which adds each subscription to it.
        _OnClickDisposables = new CompositeDisposable();
        ChoiceButtonHandlers();
    }

    public void DisplayBannerAd()
    {
        MMAdManager.Instance.ShowBannerAdTop();
    }

    public void ConfigureSharePanel()
    {
        // Looks for a child named exactly "SharePanel" under the view model's holder, then
        // configures it for the Home requester.
        SharePanel _sharePanel = _NewChoiceViewModel._SharePanelHolder.transform.Find("SharePanel").GetComponent<SharePanel>();
        _sharePanel.Configure(PanelRequesterType.Home);
    }
    public void SetDiwaliItems()
    {
        // Reads a boolean flag from CoMaClient with false as the default, so the decoration stays
        // hidden when the key is absent.
        bool getdiwalistatus = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<bool>("diwali_active", string.Empty, false);
        if (getdiwalistatus)
        {
            _NewChoiceViewModel._DiwaliDiya.gameObject.SetActive(true);
        }
        else
        {
            _NewChoiceViewModel._DiwaliDiya.gameObject.SetActive(false);
        }
    }
    public void Localize(string languageKey)
    {
        ConfigureSharePanel();
        // Source strings are always taken from the "lang_eng" map; the function looked up by
        // languageKey in the action map then renders each translated string for the active
        // language. An unknown languageKey fails on that lookup.
        var _dic = _LocalizationManager.GetlangMap();
        string lang = "lang_eng";
        _GetRewardString = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_dic[lang]["MODE_GET_REWARD"]));
        _NewChoiceViewModel._AdHudFreeCoinText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_dic[lang]["INGAMEHEADER_FREE_COINS"]));
        _NewChoiceViewModel._FeedbackText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_dic[lang]["MODE_FEEDBACK"]));
        _NewChoiceViewModel._MessengerText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_dic[lang]["MODE_MESSENGER"]));
        _NewChoiceViewModel._LocalText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_dic[lang]["CHOICE_LOCAL"]));
        _NewChoiceViewModel._PrivateText.text= _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_dic[lang]["CHOICE_PRIVATE"]));
        _NewChoiceViewModel._VsCompText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_dic[lang]["CHOICE_COMPUTER"]));
        _NewChoiceViewModel._PlayOnlineButtonText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_dic[lang]["PLAY_NEW"]));
        _NewChoiceViewModel._Rematch_Pitch_New.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_dic[lang]["REMATCH_PITCH_NEW"]));
        // The same text is written to both this label and its shadow label so the two stay
        // matched.
        _NewChoiceViewModel._Rematch_Pitch_New_Shdw.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_dic[lang]["REMATCH_PITCH_NEW"]));
        _NewChoiceViewModel._Rematch_Pitch_Short.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_dic[lang]["REMATCH_PITCH_SHORT"]));
        _NewChoiceViewModel._SM_MsgText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_dic[lang]["MAINTENANCE_STARTS_IN"]));
       _NewChoiceViewModel._SM_MsgText_Downtime.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_dic[lang]["MAINTENANCE_ENDS_IN"]));
        // Same flag as SetDiwaliItems; it picks which key supplies the online button text.
        bool getdiwalistatus = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<bool>("diwali_active", string.Empty, false);
        if (getdiwalistatus)
            _NewChoiceViewModel._OnlineText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_dic[lang]["DIWALI_NEWCHOICE_ONLINE"]));
        else
            _NewChoiceViewModel._OnlineText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_dic[lang]["NEWCHOICE_ONLINE"]));


    }

    public void WalletEnableDisableExp()
    {
        // When DisableWallet returns true, both the ad HUD and the coin HUD are hidden; otherwise
        // both are shown.
        if(FirstLaunchUtils.DisableWallet())
        {
            _NewChoiceViewModel._AdHud.gameObject.SetActive(false);
            _NewChoiceViewModel._CoinHudContainer.gameObject.SetActive(false);
        }
        else
        {
            _NewChoiceViewModel._AdHud.gameObject.SetActive(true);
            _NewChoiceViewModel._CoinHudContainer.gameObject.SetActive(true);

        }
    }
    public void ShowCoinHud()
    {
        // A one-off copy of the store's coin value; it does not update when the store changes
        // until called again.
        _NewChoiceViewModel._CoinHudChoice.text = LPStore.State.CoinHudState.coinVal.ToString();
    }

    public void SetplayerImage()
    {
        // Requests the image for the user id that FetchUserInfoFromFB returns; the result arrives
        // later through the delegate.
        FacebookLoginHandler.GetInstance().GetImageForFbId(FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().fbId, delegate (Sprite tex)
        {
            // The sprite is replaced only for a non-null result, while SetGlobalSelfProfilePic
            // below is called with whatever came back.
            if (tex != null)
                _NewChoiceViewModel._PlayerImage.sprite = tex;
            FacebookLoginHandler.GetInstance().SetGlobalSelfProfilePic(Utilities.TextureFromSprite(tex));
        });

    }

   public IObservable<Unit> UpdateMaintenanceTimer()
    {
        var UpdateSSM = new Subject<Unit>();
        // Runs when subscribed, which is why SetSSMValues puts it last: by then the three
        // timestamp fields hold fetched values.
        return UpdateSSM.DoOnSubscribe(() =>
      {
        bool ssmTimerState = false;
        
        // Stops any countdown from an earlier run so two timers never write to the same label.
        _maintenanceTimerDisposable.Dispose();

        // Both differences are in seconds. Example: start 1600, end 4000, now 1300 gives
        // beforeDowntimeBy 300 and downtimeEndIn 2700.
        long beforeDowntimeBy = _ssmDowntimeStart - Utilities.CurrentEpochInSeconds();
        long downtimeEndIn = _ssmDownTimeEnd - Utilities.CurrentEpochInSeconds();
        
        //before downtimeStart but within warning time
        if (Utilities.CurrentEpochInSeconds() - (_ssmWarningTime) > 0 && beforeDowntimeBy > 0)
        {
            // Warning window: with warning time 1000 and the example above, now 1300 is past the
            // warning and 300 s before start, so a 300 s countdown toward the start runs.
            ssmTimerState = true;
            _maintenanceTimerDisposable = Utilities.CreateTimer(beforeDowntimeBy, UpdateServerMaintenanceTimer)
                       .DoOnCompleted(() => {
                           // When the countdown finishes, both messages and the time text are
                           // hidden; a later UpdateMaintenanceTimer call is needed to show the
                           // downtime countdown.
                           EnableServerMaintenanceTimer(false,false); })
                       .Subscribe();
            
            EnableServerMaintenanceTimer(ssmTimerState);
        }
        
        //before downtimeEnd but within endtime
        else if(downtimeEndIn > 0 && beforeDowntimeBy < 0)
        {
            // Downtime window: with start 1600 and end 4000, now 2000 gives beforeDowntimeBy -400
            // and downtimeEndIn 2000, so a countdown to the end runs with the downtime message.
            ssmTimerState = true;
                _maintenanceTimerDisposable = Utilities.CreateTimer(downtimeEndIn, UpdateServerMaintenanceTimer)
                     .DoOnCompleted(() => {
                         EnableServerMaintenanceTimer(false, false);
                     })
                     .Subscribe();

                EnableServerMaintenanceTimer(ssmTimerState,true);
        }

        else
        {
           // Covers before the warning, after the end, and a beforeDowntimeBy of exactly 0, which
           // neither branch accepts; all maintenance texts are hidden.
           EnableServerMaintenanceTimer(false,true);
        }
        
        // Completing the subject lets the chain in SetSSMValues finish; the countdown itself keeps
        // running through _maintenanceTimerDisposable.
        UpdateSSM.OnCompleted();
      }).AsSingleUnitObservable();
    }

    private void EnableServerMaintenanceTimer(bool state, bool downTimeStarted = false)
    {
        // downTimeStarted selects which message can appear; the other is always hidden. With state
        // false, both messages and the time text end up hidden whichever flag is passed.
        if (downTimeStarted)
        {
            _NewChoiceViewModel._SM_MsgText.gameObject.SetActive(false);
            _NewChoiceViewModel._SM_MsgText_Downtime.gameObject.SetActive(state);
            _NewChoiceViewModel._SM_TimeText.gameObject.SetActive(state);
        }
        else
        {
            _NewChoiceViewModel._SM_MsgText.gameObject.SetActive(state);
            _NewChoiceViewModel._SM_MsgText_Downtime.gameObject.SetActive(false);
            _NewChoiceViewModel._SM_TimeText.gameObject.SetActive(state);
       }
    }

    private void UpdateServerMaintenanceTimer(string str)
    {
        // Receives the string that Utilities.CreateTimer produces for each tick and shows it as
        // is.
        _NewChoiceViewModel._SM_TimeText.text = str;
    }

    private void StartOnlineGame()
    {
      
        MiviVo.Error("ONLINE BUTTON CLICKED");
        // Uses the same downtime test as the second branch of UpdateMaintenanceTimer, so the
        // timestamps from SetSSMValues decide whether online play is blocked.
        long downtimeEndIn = _ssmDownTimeEnd - Utilities.CurrentEpochInSeconds();

        //downtime started and still has time to end
        if (downtimeEndIn > 0 && _ssmDowntimeStart - Utilities.CurrentEpochInSeconds() < 0)
        {
            MiviVo.Error("POPUP INVOKED");
            // Passes the seconds left until downtime ends; the choice is not dispatched and no
            // navigation happens.
            ServerMessagingPopupStatus.ShowServerMessagingPopup(true, downtimeEndIn);
        }

        else
        {
            // Unlike the other choices, the analytics event is sent here before the choice is
            // dispatched and before _CurrentChoice is set.
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.ONLINE_CHOICE_SELECTED);
            NewSetGameChoice.Action action = new NewSetGameChoice.Action();
            action.SelectedChoice = ChoiceState.Choices.ONLINE_MULTIPLAYER;
            LPStore.Dispatch(action);
            MiviVo.Info("Selected choice " + LPStore.State.Choice.CurrentChoice);

            AnalyticsState.getInstance()._CurrentChoice = ChoiceState.Choices.ONLINE_MULTIPLAYER;

            NewSetPlayerSetupType.Action action2 = new NewSetPlayerSetupType.Action();
            // Online play always sets up two players before moving to the mode-selection route.
            action2.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER;
            LPStore.Dispatch(action2);
            HeaderDisplayActions.DispatchShowHeaderSceneAction();
            Router.NavigateTo("/new-mode-selection", new Dictionary<string, object>());
        }
    }

    private void ChoiceButtonHandlers()
    {
        // Each subscription goes into _OnClickDisposables, so disposing that one container
        // releases all the click handlers below.
        _NewChoiceViewModel._ShareAppButton.OnClickAsObservable().Subscribe(_ =>
                 Sharing.ShareAppLink()
               ).AddTo(_OnClickDisposables);


        _NewChoiceViewModel._FeedbackButton.OnClickAsObservable().Subscribe(_ => 
            OpenMailClient()
        ).AddTo(_OnClickDisposables);

        
       _NewChoiceViewModel._MessengerButton.OnClickAsObservable().Subscribe(_ =>
               ConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(delegate (long isInternetAvailable) {
                   // The check reports -1 when there is no connection; any other value opens the
                   // messenger link, and -1 shows the no-internet display instead.
                   if (isInternetAvailable != -1)
                   {
                       OpenMessengerClient();
                   }
                   else
                   {
                       NoInternetConnectionDisplayActions.DispatchShowAction();
                   }
               }, 10000)
             
       ).AddTo(_OnClickDisposables);

        _NewChoiceViewModel._AdButton.OnClickAsObservable().Subscribe(_ =>
                {
                    // The tint panel is shown first; then the reward panel appears when the hourly
                    // reward is available, otherwise the free-coin panel.
                    InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();

                    if (LPAdManager.getInstance().GetHourlyRewardState() == RewardState.Available)
                    {
                        InGameHeaderDisplayActions.DispatchShowRewardCoinPanelAction();
                    }
                    else
                    {
                        InGameHeaderDisplayActions.DispatchShowFreeCoinPanelAction();
                    }
                }
            )
            .AddTo(_OnClickDisposables);

        // Sets the four choice buttons' image alpha to fully opaque before their handlers are
        // attached.
        HighlightAllChoices();

        _NewChoiceViewModel._LocalMultiplayerChoiceButton.OnClickAsObservable().Subscribe(_ =>
        {
            // Cleared before dispatch, as in the vs-computer handler; the private-table handler
            // does not touch it.
            AnalyticsState.getInstance()._didResume = false;
            NewSetGameChoice.Action action = new NewSetGameChoice.Action();
            action.SelectedChoice = ChoiceState.Choices.LOCAL_MULTIPLAYER;
            LPStore.Dispatch(action);
            Debug.Log("Selected choice " + LPStore.State.Choice.CurrentChoice);
            
            AnalyticsState.getInstance()._CurrentChoice = ChoiceState.Choices.LOCAL_MULTIPLAYER;
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.CHOICE_SELECTED);
            HeaderDisplayActions.DispatchShowHeaderSceneAction();
            Router.NavigateTo("/new-mode-selection", new Dictionary<string, object>());
        })
        .AddTo(_OnClickDisposables);


        // Adds a new EventTrigger component with a pointer-down entry that only logs; each call of
        // this method adds another.
        EventTrigger botPopupTrigger = _NewChoiceViewModel._VsComputerChoiceButton.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry botPopupEntry = new EventTrigger.Entry();
        botPopupEntry.eventID = EventTriggerType.PointerDown;
        botPopupEntry.callback.AddListener((data)=> { Debug.Log("Button Down========================"); });
        botPopupTrigger.triggers.Add(botPopupEntry);

        // A second EventTrigger component on the same button, carrying the pointer-up entry, which
        // also only logs.
        EventTrigger botPopupTrigger2 = _NewChoiceViewModel._VsComputerChoiceButton.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry botPopupEntry2 = new EventTrigger.Entry();
        botPopupEntry2.eventID = EventTriggerType.PointerUp;
        botPopupEntry2.callback.AddListener((data) => { Debug.Log("Button Released========================");});
        botPopupTrigger2.triggers.Add(botPopupEntry2);

        // The online choice button and the play-online button below both run StartOnlineGame, so
        // both obey the same downtime check.
        _NewChoiceViewModel._OnlineMultiplayerChoiceButton.OnClickAsObservable()
        .Subscribe(_ =>
        {
            StartOnlineGame();
        })
        .AddTo(_OnClickDisposables);

        _NewChoiceViewModel._PlayOnlineButton.OnClickAsObservable()
        .Subscribe(_ =>
        {
            StartOnlineGame();
        })
        .AddTo(_OnClickDisposables);

        _NewChoiceViewModel._PrivateTableChoiceButton.OnClickAsObservable().Subscribe(_ =>
        {

         
            // Without the audio permission, a request is made whose callback records the outcome:
            // status 1 enables audio chat, 2 records don't-ask-again, any other value records a
            // denial.
            if (!CommonUtilities.CheckPermission("android.permission.RECORD_AUDIO"))
            {
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.ANDROID_PERMISSION_FLOW);
                Debug.Log("permission for RECORD_AUDIO does not exist");
                CommonUtilities.RequestPermission("android.permission.RECORD_AUDIO", "please enable audio chat permission for using audio chat in game", (float permissionStatus) => {
                    Debug.Log("permission status is:" + permissionStatus);
                    if ((int)permissionStatus == 1)
                    {
                        Debug.Log("permission is enabled");
                        AudioChatPermissionActions.DispatchEnableAction();
                        AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.ACCEPTED);
                    }
                    else
                    {
                        Debug.Log("permission is disabled");
                        AudioChatPermissionActions.DispatchDisabledAction();
                        if ((int)permissionStatus == 2)
                        {
                            AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.DONT_ASK_AGAIN);
                        }
                        else
                        {
                            AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.DENIED);
                        }
                    }
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AUDIOCHAT_PERMISSION_RESULT);

                });
            }
            else
            {
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AUDIOCHAT_PERMISSION_RESULT);     
                Debug.Log("permission for RECORD_AUDIO permission is there");
                AudioChatPermissionActions.DispatchEnableAction();
            }
            // Runs right after RequestPermission returns, whether or not its callback has fired
            // yet, so the choice is dispatched and the route changes in both permission paths.
            NewSetGameChoice.Action action = new NewSetGameChoice.Action();
            action.SelectedChoice = ChoiceState.Choices.PRIVATE_TABLE;
            LPStore.Dispatch(action);
            Debug.Log("Selected choice " + LPStore.State.Choice.CurrentChoice);

            AnalyticsState.getInstance()._CurrentChoice = ChoiceState.Choices.PRIVATE_TABLE;
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.CHOICE_SELECTED);

            HeaderDisplayActions.DispatchShowHeaderSceneAction();
            Router.NavigateTo("/new-mode-selection", new Dictionary<string, object>());
        }).AddTo(_OnClickDisposables);

        _NewChoiceViewModel._VsComputerChoiceButton.OnClickAsObservable().Subscribe(_ =>
        {
            AnalyticsState.getInstance()._didResume = false;
            NewSetGameChoice.Action action = new NewSetGameChoice.Action();
            action.SelectedChoice = ChoiceState.Choices.VS_COMPUTER;
            LPStore.Dispatch(action);
            Debug.Log("Selected choice " + LPStore.State.Choice.CurrentChoice);

            AnalyticsState.getInstance()._CurrentChoice = ChoiceState.Choices.VS_COMPUTER;
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.CHOICE_SELECTED);
            HeaderDisplayActions.DispatchShowHeaderSceneAction();
            Router.NavigateTo("/new-mode-selection", new Dictionary<string, object>());
        }).AddTo(_OnClickDisposables);

        _NewChoiceViewModel._SettingsButton.OnClickAsObservable()
        .Subscribe(_ =>
        {
            // Toggles the in-game header options and tint panel together; a status other than
            // INACTIVE or ACTIVE leaves both unchanged.
            if (LPStore.State.HeaderDisplayState.InGameHeaderDisplayOptionsStatus == HeadersDisplayState.DisplayStatus.INACTIVE)
            {
                InGameHeaderDisplayActions.DispatchShowInGameHeaderOptionsAction();
                InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
            }
            else if (LPStore.State.HeaderDisplayState.InGameHeaderDisplayOptionsStatus == HeadersDisplayState.DisplayStatus.ACTIVE)
            {
                InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
                InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
            }
        })
        .AddTo(_OnClickDisposables);
    }

    private void OpenMailClient()
    {
        // Address, subject and body templates all come from CoMaClient keys, so the mail content
        // can change without changing this code.
        string mailId = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<string>("feedback_mail", string.Empty, null);

        string mail = "mailto:" + mailId + "?subject=";

        string subject = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<string>("feedback_subject", string.Empty, null);
        string mmId = PersistentDB.getInstance().GetMMId();
        // A missing id becomes empty, so the {mmid} placeholder is replaced by nothing rather than
        // kept.
        if (mmId == null)
            mmId = String.Empty;
        subject = Regex.Replace(subject, "{mmid}", mmId);
        // EscapeURL turns spaces into '+', which mail clients would show literally; swapping in
        // %20 keeps them as spaces, e.g. "Hi there" becomes "Hi+there" then "Hi%20there".
        subject = WWW.EscapeURL(subject).Replace("+", "%20");

        string body = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<string>("feedback_body", string.Empty, null);
        string buildversion = PersistentDB.getInstance().GetBuildVersion();
        string maxcomaversion = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).GetMaxComaVersion().ToString();
        if (buildversion == null)
            buildversion = String.Empty;
        if (maxcomaversion == null)
            maxcomaversion = String.Empty;
        // Placeholders are replaced before escaping, so the inserted version strings are
        // URL-encoded along with the rest of the body.
        body = Regex.Replace(body, "{app_version}", buildversion);
        body = Regex.Replace(body, "{coma_version}", maxcomaversion);
        body = WWW.EscapeURL(body).Replace("+", "%20");

        string url = mail + subject + "&body=" + body;
        Application.OpenURL(url);
    }

    private void OpenMessengerClient()
    {
        // Reads the stored language key with "lang_eng" as the default.
        var l_language = PersistentDB.getInstance().Get<string>("RLanguageKey", "lang_eng", true, "DEFAULT");
        var messengerlang = "";
        // Only "lang_eng" and "lang_hind" map to a locale code; any other key leaves the ref
        // parameter empty.
        switch (l_language)
        {
            case "lang_eng":
                messengerlang = "en_US";
                break;
            case "lang_hind":
                messengerlang = "hi_IN";
                break;
        }

        MiviVo.Error("URL FOR MESSENGER:  " + $"https://m.me/examplegamepage?ref={messengerlang}");
        Application.OpenURL($"https://m.me/examplegamepage?ref={messengerlang}");
    }

    /// <summary>
    /// The caller owns the returned subscription and must dispose it to stop the once-a-second
    /// updates.
    /// </summary>
    public IDisposable SetNextRewardTimerText()
    {
        LPAdManager _adManager = LPAdManager.getInstance();
        return Observable.Interval(TimeSpan.FromSeconds(1))
        .Subscribe(_ =>
        {
            long fTime = _adManager.GetNextRewardTimeLeft();
            string text;
            // Zero or negative time left means a reward can be claimed, so the localized
            // get-reward label replaces the countdown.
            if (fTime <= 0)
            {
                text = _GetRewardString;
            }
            else
            {
                // Splits seconds into hours, minutes and seconds: 3725 gives 1 hour, (3725 - 3600)
                // / 60 = 2 minutes and 3725 - 3720 = 5 seconds, shown as "1H 2 M 5 S".
                long fHours = fTime / 3600;
                long fMinutes = (fTime - (3600 * fHours)) / 60;
                long fSeconds = (fTime - ((3600 * fHours) + (fMinutes * 60)));
                text = fHours.ToString() + "H " + fMinutes.ToString() + " M " + fSeconds.ToString() + " S";
            }

            _NewChoiceViewModel._RewardTimerText.text = text;
        });
    }

    private void HighlightAllChoices()
    {
        // Color is a struct, so it is copied, its alpha set to 1 and written back; changing
        // image.color.a in place would not compile.
        Color localColor = _NewChoiceViewModel._LocalMultiplayerChoiceButton.image.color;
        localColor.a = 1;
        _NewChoiceViewModel._LocalMultiplayerChoiceButton.image.color = localColor;

        Color vsComputerColor = _NewChoiceViewModel._VsComputerChoiceButton.image.color;
        vsComputerColor.a = 1;
        _NewChoiceViewModel._VsComputerChoiceButton.image.color = vsComputerColor;

        Color onlineColor = _NewChoiceViewModel._OnlineMultiplayerChoiceButton.image.color;
        onlineColor.a = 1;
        _NewChoiceViewModel._OnlineMultiplayerChoiceButton.image.color = onlineColor;

        Color privateColor = _NewChoiceViewModel._PrivateTableChoiceButton.image.color;
        privateColor.a = 1;
        _NewChoiceViewModel._PrivateTableChoiceButton.image.color = privateColor;
    }

}
