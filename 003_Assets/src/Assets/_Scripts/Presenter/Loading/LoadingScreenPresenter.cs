/*
 * Drives the loading and matchmaking overlay for online, private-table and reconnect flows by
 * switching view-model widgets according to the global State whenever outside code calls its
 * public handlers. UpdateOnNetworkStateChange decides whether the overlay shows and, when it does,
 * starts the dice spin and two per-second countdowns. HandleOnlineMatchMaking reacts as the
 * matchmaker moves between NotShowing, Completed and Stopped, and cancels the timers the countdown
 * path scheduled through the shared disposable fields. Both paths write persisted first-time flags
 * that later runs read back. Start must run first: it reads the timer lengths, loads the string
 * tables, builds the composite disposable and wires the buttons.
 */
using System;
using UnityEngine;
using Zenject;
using UniRx;
using System.Collections.Generic;
using UnityEngine.UI;
using static LPUnidux;
using TMPro;
using CoreSDKANDROID;
using MMAnalytics;
using TeldaLio;

/// <summary>
/// Unity calls Start on this MonoBehaviour, and outside code calls every other public method.
/// Dispose releases only what was collected in _OnClickDisposable, not the timer fields.
/// </summary>
public class LoadingScreenPresenter : MonoBehaviour, IDisposable
{
    /// <summary>
    /// Zenject fills this in before Start. Every widget this class touches is reached through it,
    /// so it must hold all the referenced text, image, button and ticker objects.
    /// </summary>
    [Inject]
    private LoadingScreenViewModel _ViewModel;

    /// <summary>
    /// The canvas scaler bound under the "LoadingScalar" id. Start sets its width-or-height match
    /// from the screen aspect ratio.
    /// </summary>
    [Inject(Id = "LoadingScalar")]
    private CanvasScaler _scalar;

    [Inject]
    private RLocalizationManager _LocalizationManager;

    /// <summary>
    /// Maps a language key to a table of string key to text, taken from the localization manager in
    /// Start. Every lookup reads the table named by the language field, and a missing string key
    /// throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> languageDictionary;
    /// <summary>
    /// Localized suffix for the joined-friends counter, set by Localize and appended after the
    /// count, e.g. "2 " plus this text. It stays null until Localize has run.
    /// </summary>
    private string _FriendsJoined;
    /// <summary>
    /// Handle for the call-start sound window opened when matchmaking completes. It is disposed
    /// before each reassignment so a repeated completion does not stack two windows.
    /// </summary>
    private IDisposable ringerDisposable = Disposable.Empty;

    /// <summary>
    /// Per-second matchmaking countdown. StartMatchMakingTimer replaces it, and its own tick
    /// callback, HandleOnlineMatchMaking and UpdateOnNetworkStateChange dispose it. Starting as
    /// Disposable.Empty lets every Dispose call run before any timer exists.
    /// </summary>
    public IDisposable MatchMakingSeconds = Disposable.Empty;

    /// <summary>
    /// Holds the apology sequence scheduled when the countdown runs out on a first attempt. A later
    /// completion or network change can cancel it before it sends the player back.
    /// </summary>
    public IDisposable MatchMakingVoiceOverDisosable = Disposable.Empty;
    /// <summary>
    /// Delay between showing the match result and hiding this overlay. It is disposed before
    /// reassignment so a second completion restarts the delay rather than doubling it.
    /// </summary>
    public IDisposable PostMatchMakingMoVeToNextScreenDelay = Disposable.Empty;

    /// <summary>
    /// Per-frame dice rotation subscription, replaced on each DiceAnimation call.
    /// </summary>
    private IDisposable LoadingDicesDisposable = Disposable.Empty;

    /// <summary>
    /// Table key used for every string lookup in this class. Nothing shown changes it, so texts
    /// always come from the "lang_eng" table before the action-map delegate for the chosen language
    /// is applied.
    /// </summary>
    private string language = "lang_eng";

    public static string FINDING_MATCH = "Finding you a friend to chat...";
    public static string MATCH_COMPLETED = "Match found ";
    public static string TIP_TEXT_SPREAD_LOVE = "Tip: Spread love, not hatred.Respect everyone while talking!";

    /// <summary>
    /// Collects the button click subscriptions, the dice rotation and the first-time waiting audio
    /// sequence. It is created in Start and released by Dispose.
    /// </summary>
    private CompositeDisposable _OnClickDisposable;

    /// <summary>
    /// Fallback countdown length in seconds when the "match_making_timer" config value is absent.
    /// </summary>
    private long DefaultMatchTimer = 30;
    /// <summary>
    /// Countdown start for a fresh matchmaking attempt, read in Start and zero until then.
    /// </summary>
    private long InitialMatchMakingTimer;
    /// <summary>
    /// Fallback in seconds for the "resume_waiting_time" config value.
    /// </summary>
    private long DefaultResumeWaitingTimer = 60;
    /// <summary>
    /// Countdown start used instead of the matchmaking one when resuming or reconnecting.
    /// </summary>
    private long ResumeWaitingTimer;

    /// <summary>
    /// Restarts the matchmaking countdown, so a repeated call resets it rather than overlapping it.
    /// With the default 30 seconds the label shows 30s down to 0s over 31 ticks, one per second.
    /// The 32nd tick, with the counter at -1, takes the timeout branch. The counter is a local
    /// captured by the lambda, so each call gets its own.
    /// </summary>
    private void StartMatchMakingTimer()
    {
        // Both handles are disposed first so neither the previous countdown nor its scheduled
        // apology can fire after a restart.
        MatchMakingSeconds.Dispose();
        MatchMakingVoiceOverDisosable.Dispose();

        long timerSeconds = InitialMatchMakingTimer;

        //To close websocket through dev-test of internet connection turning off
        if (State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
        {
            // Each tick below probes connectivity only while State reports the web socket
            // inactive.
            WebSocketStatus.SetWebSocketstatusDisabled();
        }

        // A resume or reconnect waits for ResumeWaitingTimer (60 by default) instead of the
        // matchmaking length.
        if (State.GameResumeAndAutoPlayState.ShouldOnlineResume || State.Network.WasReconnect)
        {
            timerSeconds = ResumeWaitingTimer;
        }

        MatchMakingSeconds = Observable.Interval(System.TimeSpan.FromSeconds(1)).Subscribe(_ =>
        {
            // Counting phase: the label shows the value before the decrement, so the last value
            // shown is "0s".
            if (timerSeconds >= 0)
            {
                _ViewModel._MatchTimerSeconds.text = timerSeconds + "s";
                timerSeconds--;

                if (!State.InternetCheckByWebSocket.IsWebSocketActive)
                {
                    // The probe result arrives in a callback, and -1 means no internet. Only an
                    // online resume or reconnect reacts, by stopping the countdown and showing the
                    // disconnection screen, so a fresh matchmaking attempt keeps counting while
                    // offline.
                    TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck((isInternetAvailable) =>
                    {
                        if (isInternetAvailable == -1) //No Internet
                        {
                            if (State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
                            {
                                if (State.GameResumeAndAutoPlayState.ShouldOnlineResume || State.Network.WasReconnect)
                                {
                                    MatchMakingSeconds.Dispose();
                                    GameNetworkActions.DispatchDisableReconnectionAction(true);
                                    GameNetworkActions.DispatchGameLoadingAction(false);

                                    DisconnectionDisplayActions.DispatchShowDisconnectionAction();
                                }
                            }
                        }
                    });
                }
            }
            else if ((State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER &&
                        State.onlineModeLoaderState.matchMakerState == OnlineModeLoaderState.MatchMakerStates.NotShowing) ||
                     (State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER &&
                        (State.GameResumeAndAutoPlayState.ShouldOnlineResume || State.Network.WasReconnect)                        
                        ))
            {
                // Timeout branch, entered only for online play whose matchmaker is still
                // NotShowing or which is resuming or reconnecting. Despite the variable name, it
                // reads FIRST_TIME_MATCHMAKING_FLOW_COMPLETED. A false value means no first
                // matchmaking has finished, which selects the apology path.
                bool isFTUEGameFailedAlready = PersistentDB.getInstance().Get<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, false);
                if (isFTUEGameFailedAlready == false)
                {
                    // Schedules the apology with a first action, a second action and
                    // APOLOGY_CLIP_DURATION as its length. The first action plays a clip and sets
                    // both first-time flags, so a later timeout takes the other branch. The second
                    // action leaves to the lobby. The handle is kept so other paths can cancel it.
                    MatchMakingVoiceOverDisosable = Utilities.StartAndEndTimerActions(() =>
                    {
                        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FTUE_APOLOGY_INITIATED);
                        LudoLogger.LogCustomMessages("MatchMaking failed FTUE_APOLOGY_INITIATED");

                        // The "diwali_active" config flag picks one of two apology clips.
                        bool isDiwaliActive = CoMaClient.getInstance(
                            UniversalStaticConfiguration.getInstance()).Get<bool>("diwali_active");
                        if (isDiwaliActive)
                        {
                            AudioHandler.GetInstance().PlayMusic(AudioHandler.APOLOGY_B);
                        }
                        else
                        {
                            AudioHandler.GetInstance().PlayMusic(AudioHandler.APOLOGY_A);
                        }

                        // ExitToChoiceScreenAction and the completion path read FTUE_GAME_FAILED
                        // back to choose their analytics events.
                        PersistentDB.getInstance().Set<bool>(ConfigSettings.FTUE_GAME_FAILED, true);
                        PersistentDB.getInstance().Set<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, true);
                        // Shows the failure result on the ticker, swaps the tip to the try-again
                        // text and hides the headphone hint.
                        _ViewModel._MatchMakingTicker.SetMatchMakingResult(false);
                        _ViewModel._TipText.text =
                            _LocalizationManager.GetActionMap()[_LocalizationManager.GetActiveLanguage()](LocalizationManager.Translate(
                                languageDictionary[language]["LOADING_TIP_TEXT_TRY_AGAIN"]));
                        _ViewModel._BetterWithHP.gameObject.SetActive(false);
                    }
                    , () =>
                    {
                        ExitToChoiceScreenAction();
                        LudoLogger.LogCustomMessages("MatchMaking failed and sending back to choice screen");
                    }
                    , AudioHandler.APOLOGY_CLIP_DURATION);
                }
                else
                {
                    // Not a first attempt. A timed-out online resume or reconnect hands over to
                    // the reconnect banner and stays in the game flow. Any other timeout leaves
                    // straight to the lobby.
                    if (State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER && (State.GameResumeAndAutoPlayState.ShouldOnlineResume || State.Network.WasReconnect))
                    {
                        GameNetworkActions.DispatchDisableReconnectionAction(true);
                        ReconnectBannerDisplayStatus.EnableReconnectBanner();
                        GameNetworkActions.DispatchGameLoadingAction(false);
                        LudoLogger.LogCustomMessages("MatchMaking failed and sending back to choice screen");
                        PersistentDB.getInstance().Set<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, true);
                    }
                    else
                    {
                        ExitToChoiceScreenAction();
                        LudoLogger.LogCustomMessages("MatchMaking failed and sending back to choice screen");
                        PersistentDB.getInstance().Set<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, true);

                        GameNetworkActions.DispatchGameLoadingAction(false);
                    }
                }

                // Stops the countdown once the timeout is handled so this branch runs once. The
                // apology sequence lives on its own handle and keeps running.
                MatchMakingSeconds.Dispose();
            }
        });
    }

    /// <summary>
    /// Tears down the in-game overlays and leaves the match. Each listed game mode hides its own
    /// scene, logs GAME_QUIT and returns to its lobby, and any other mode quits the application.
    /// The reset, session clear and music stop at the end run for every branch, including the quit
    /// one.
    /// </summary>
    private void ExitToChoiceScreenAction()
    {
        InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
        InGameHeaderDisplayActions.DispatchHideAbuseReportAction();
        InGameHeaderDisplayActions.DispatchHideAbuseReportConfirmAction();

        LoadingScreenOnlineModeActions.DispatchHideLoadingSceneTintAction();
        GameNetworkActions.DispatchGameLoadingAction(false);
        GameNetworkActions.DispatchLastReconnectionAction(false);

        if (State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
        {
            GameDisplayActions.DispatchHideClassicGameSceneAction();
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_QUIT;

            // For classic mode, the first-time flags choose the analytics. Without
            // FTUE_GAME_COMPLETE, a failure marked by the apology path logs
            // FIRST_SESSION_MATCH_FAILED, and otherwise FIRST_SESSION_MATCH_QUIT plus GAME_QUIT is
            // logged. FTUE_GAME_COMPLETE is then set, so later exits log GAME_QUIT only.
            bool isFTUEGamePlayedAlready = PersistentDB.getInstance().Get<bool>(ConfigSettings.FTUE_GAME_COMPLETE, false);
            bool isFTUEGameFailedAlready = PersistentDB.getInstance().Get<bool>(ConfigSettings.FTUE_GAME_FAILED, false);

            if (!isFTUEGamePlayedAlready)
            {
                if (isFTUEGameFailedAlready)
                {
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FIRST_SESSION_MATCH_FAILED);
                    LudoLogger.LogCustomMessages("MatchMaking FIRST_SESSION_MATCH_FAILED");

                    PersistentDB.getInstance().Set<bool>(ConfigSettings.FTUE_GAME_FAILED, true);
                }
                else
                {
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FIRST_SESSION_MATCH_QUIT);
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_QUIT);
                    LudoLogger.LogCustomMessages("MatchMaking FIRST_SESSION_MATCH_QUIT");
                }

                PersistentDB.getInstance().Set<bool>(ConfigSettings.FTUE_GAME_COMPLETE, true);
            }
            else
            {
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_QUIT);
                LudoLogger.LogCustomMessages("MatchMaking FIRST_SESSION_MATCH_QUIT");
            }

            NavigateFromGame.NavigateToLobby();
        }
        else if (State.Mode.CurrentMode == ModesState.Modes.SHORT)
        {
            ShortLudoGameDisplayActions.DispatchHideShortLudoGameSceneAction();
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_QUIT;
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_QUIT);

            LudoLogger.LogCustomMessages("MatchMaking FIRST_SESSION_MATCH_QUIT");

            NavigateFromShortLudoGame.NavigateToLobby();
        }
        else if (State.Mode.CurrentMode == ModesState.Modes.CRICKET)
        {
            CricketGameDisplayActions.DispatchHideCricketGameSceneAction();
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_QUIT;
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_QUIT);

            LudoLogger.LogCustomMessages("MatchMaking FIRST_SESSION_MATCH_QUIT");

            NavigateFromCricketGame.NavigateToLobby();
        }
        else if (State.Mode.CurrentMode == ModesState.Modes.TREASURE)
        {
            TreasureGameDisplayActions.DispatchHideTreasureGameSceneAction();
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_QUIT;
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_QUIT);
            NavigateFromTreasureGame.NavigateToLobby();
        }
        else
        {
            // Fallback for any other mode: it shows the header again, logs APP_QUIT and closes the
            // application.
            InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
            Debug.Log("Application.Quit() is called");

            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.APP_QUIT);
            LudoLogger.LogCustomMessages("MatchMaking APP_QUIT");

            Application.Quit();
        }
        PresenterUtils.ResetGame();
        PersistenceManagement.ClearLastSessionData();
        AudioHandler.GetInstance().StopMusic();
    }

    /// <summary>
    /// Fallback share-code countdown length in seconds for the "private_code_timer" config value.
    /// </summary>
    private long DefaultPrivateShareTimer = 300;
    /// <summary>
    /// Read in Start and zero until then.
    /// </summary>
    private long InitialPrivateShareTimer;
    /// <summary>
    /// Per-second share-code countdown. It is replaced on each StartShareCodeTimer call and
    /// disposes itself when it runs out.
    /// </summary>
    public IDisposable PrivateShareSeconds = Disposable.Empty;
    
    /// <summary>
    /// Same pattern as the matchmaking countdown but with no timeout action. With the default 300
    /// the label shows 300s to 0s over 301 ticks, then the next tick disposes the subscription. The
    /// final "0s" stays until ResetLoadingElements clears it.
    /// </summary>
    private void StartShareCodeTimer()
    {
        PrivateShareSeconds.Dispose();

        long timerSeconds = InitialPrivateShareTimer;

        PrivateShareSeconds = Observable.Interval(System.TimeSpan.FromSeconds(1)).Subscribe(_ =>
        {
            if (timerSeconds >= 0)
            {
                _ViewModel._ShareTimerSeconds.text = timerSeconds + "s";
                timerSeconds--;
            }
            else
            {
                PrivateShareSeconds.Dispose();
            }
        });
    }
    
    private void Start()
    {
        // Reads the three timer lengths from remote config, using the defaults as fallback. The
        // countdown methods use these fields, so countdowns started before Start would begin at
        // zero.
        InitialMatchMakingTimer = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<long>("match_making_timer", "", DefaultMatchTimer);
        ResumeWaitingTimer = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<long>("resume_waiting_time", "", DefaultResumeWaitingTimer);
        InitialPrivateShareTimer = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<long>("private_code_timer", "", DefaultPrivateShareTimer);

        // The string table must be set before the Localize call below, because every localized
        // text reads it.
        languageDictionary = new Dictionary<string, Dictionary<string, string>>();
        languageDictionary = _LocalizationManager.GetlangMap();

        // Picks the canvas match from the aspect ratio. At 0.57 or wider the scaler matches height
        // (1), and anything narrower matches width (0). For example, 1080x1920 gives 0.5625, so
        // width; 1200x1920 gives 0.625, so height.
        float sWidth = Screen.width;
        float sHeight = Screen.height;
        float sRatio = sWidth / sHeight;

        if (sRatio >= 0.57f)
        {
            _scalar.matchWidthOrHeight = 1;
        }
        else if (sRatio <= 0.57f)
        {
            _scalar.matchWidthOrHeight = 0;
        }

        // Created before Localize and the button wiring. The click subscriptions are added to it
        // here, and DiceAnimation and the first-time waiting sequence add to it later.
        _OnClickDisposable = new CompositeDisposable();
        Localize(_LocalizationManager.GetActiveLanguage());

        LoadingScreenButtonHandler();
    }

    /// <summary>
    /// For a two-, three- or four-player setup, hides the joined counter and shows the loading
    /// header. This header is translated with the language stored under "RLanguageKey" (default
    /// "lang_hind") rather than the active language. The button and counter updates below run for
    /// every setup type.
    /// </summary>
    public void NonPrivateChoiceStateChange()
    {
        if (State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.TWO_PLAYER ||
            State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.THREE_PLAYER ||
            State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
        {
            _ViewModel._JoinedPlayers.gameObject.SetActive(false);
            _ViewModel._HeaderText.text = _LocalizationManager.GetActionMap()[PersistentDB.getInstance().Get<string>("RLanguageKey", "lang_hind", true)]
                (LocalizationManager.Translate(languageDictionary[language]["LOADING_MATCH_LOADING"]));

        }
        // The start button is dimmed to alpha 0.3 while nobody has joined and is fully opaque once
        // at least one player has. The click handler uses the same count > 0 test, so pressing a
        // dimmed button does nothing.
        if (State.Choice.JoinedPeopleCount > 0)
        {
            Color tempColor = _ViewModel._StartPvtButton.image.color;
            tempColor.a = 1f;
            _ViewModel._StartPvtButton.image.color = tempColor;
        }
        else
        {
            Color tempColor = _ViewModel._StartPvtButton.image.color;
            tempColor.a = 0.3f;
            _ViewModel._StartPvtButton.image.color = tempColor;
        }

        // True for any non-negative count, so zero shows "0 " plus the joined text. In Hindi the
        // counter's first child image moves down 10 units, and otherwise it is reset to 0.
        // Localize applies the same offset.
        if (State.Choice.JoinedPeopleCount >= 0)
        {
            string tempString = State.Choice.JoinedPeopleCount + " " + _FriendsJoined;
            _ViewModel._JoinedPlayers.text = tempString;
            RectTransform imageTransform = (RectTransform)_ViewModel._JoinedPlayers.rectTransform.GetChild(0);
            if (_LocalizationManager.GetActiveLanguage()  == "lang_hind")
            {
                imageTransform.anchoredPosition = new Vector2(0, -10);
            }
            else
            {
                imageTransform.anchoredPosition = new Vector2(0, 0);
            }
        }
    }

    /// <summary>
    /// With show true and online multiplayer, swaps the generic loading elements for the online
    /// layout, picks the two- or four-player panel and fills in the local player's card. For other
    /// setup types both panels keep their previous state. Every other call restores the generic
    /// layout.
    /// </summary>
    public void HandleNewOnlineMode(bool show = true)
    {
        if (show)
        {
            if (State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
            {
                _ViewModel._ExceptOnlineModeLoadingElements.gameObject.SetActive(false);
                _ViewModel._OnlineModeLoadingElements.gameObject.SetActive(true);

                if (State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)
                {
                    _ViewModel._2PPanel.gameObject.SetActive(true);
                    _ViewModel._4PPanel.gameObject.SetActive(false);
                    
                }
                else if(State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
                {
                    _ViewModel._2PPanel.gameObject.SetActive(false);
                    _ViewModel._4PPanel.gameObject.SetActive(true);
                }

                UpdateProfileInfoForYou();
            }
            else
            {
                _ViewModel._ExceptOnlineModeLoadingElements.gameObject.SetActive(true);
                _ViewModel._OnlineModeLoadingElements.gameObject.SetActive(false);
            }
        }
        else
        {
            _ViewModel._ExceptOnlineModeLoadingElements.gameObject.SetActive(true);
            _ViewModel._OnlineModeLoadingElements.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills in the local player's picture and name on the panel for the setup type, using the info
    /// from FacebookLoginHandler. Any other setup type leaves both panels untouched.
    /// </summary>
    private void UpdateProfileInfoForYou()
    {
        if (State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)
        {
            _ViewModel._2P_You_Pic.sprite = FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().ProfilePic;
            _ViewModel._2P_You_Name.text = FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().Name;
        }
        else if (State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
        {
            _ViewModel._4P_You_Pic.sprite = FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().ProfilePic;
            _ViewModel._4P_You_Name.text = FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().Name;
        }
    }

    /// <summary>
    /// Marks an opponent slot as found. In two-player mode every id goes to the single slot. In
    /// four-player mode ids 1 to 3 pick the matching slot, and any other id is ignored.
    /// </summary>
    public void UpdateParticipantInfo(int id, string name)
    {
        if (State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)
        {
            _ViewModel._2P_MatchMakingTicker_1.SetTickAndName(name, id);
        }
        else if (State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
        {
            if (id == 1)
            {
                _ViewModel._4P_MatchMakingTicker_1.SetTickAndName(name, id);
            }
            if (id == 2)
            {
                _ViewModel._4P_MatchMakingTicker_2.SetTickAndName(name, id);
            }
            if (id == 3)
            {
                _ViewModel._4P_MatchMakingTicker_3.SetTickAndName(name, id);
            }
        }
    }

    /// <summary>
    /// Acts on the matchmaker state. Stopped resets the ticker and countdown. Completed shows the
    /// match result and later hides this overlay. NotShowing opens the overlay and starts the
    /// searching animation and audio. Any other state changes nothing.
    /// </summary>
    public void HandleOnlineMatchMaking()
    {
        if (State.onlineModeLoaderState.matchMakerState == OnlineModeLoaderState.MatchMakerStates.Stopped)
        {
            _ViewModel._MatchMakingTicker.ResetTicker();
            MatchMakingSeconds.Dispose();
            LudoLogger.LogCustomMessages("MatchMaking Reset");
        }
        else if (State.onlineModeLoaderState.matchMakerState == OnlineModeLoaderState.MatchMakerStates.Completed)
        {
            // Completion cancels both the countdown and any pending apology, so the timeout branch
            // cannot send the player away after a match was found.
            MatchMakingSeconds.Dispose();
            MatchMakingVoiceOverDisosable.Dispose();

            ringerDisposable.Dispose();
            // Plays the call-start clip unless it is already the current clip, and passes 2.5 as
            // the duration for the action that stops music. The previous ringer is disposed first
            // so repeats do not overlap.
            ringerDisposable = Utilities.StartAndEndTimerActions(() =>
            {
                if (AudioHandler.GetInstance().GetCurrentClipName() != AudioHandler.CALL_START_CLIP)
                {
                    AudioHandler.GetInstance().StopMusic();
                    AudioHandler.GetInstance().PlaySFX(AudioHandler.CALL_START_CLIP);
                }
            }, () =>
            {
                AudioHandler.GetInstance().StopMusic();
            }
                , 2.5f);
            // Marks the first matchmaking as done, which makes later timeouts skip the apology
            // path.
            PersistentDB.getInstance().Set<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, true);

            // The callback receives the stored opponent texture, and a null texture shows the
            // result without a picture. The sprite covers the whole texture, with its pivot at (1,
            // 1), the top-right corner.
            ImageFetchActions((tex) =>
            {
                LudoLogger.LogCustomMessages("MatchMaking image fetch success");
                if (tex != null)
                {
                    Sprite tempSprite = UnityEngine.Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(1, 1));
                    _ViewModel._MatchMakingTicker.SetMatchMakingResult(true, tempSprite);
                }
                else
                {
                    _ViewModel._MatchMakingTicker.SetMatchMakingResult(true);
                }

                // The "diwali_active" config flag picks one of two tip strings.
                bool isDiwaliActive = CoMaClient.getInstance(
                    UniversalStaticConfiguration.getInstance()).Get<bool>("diwali_active");

                if (isDiwaliActive)
                {
                    _ViewModel._TipText.text =
                        _LocalizationManager.GetActionMap()[_LocalizationManager.GetActiveLanguage()](LocalizationManager.Translate(
                            languageDictionary[language]["DIWALI_LOADING_TIP_PLAY_TALK"]));
                }
                else
                {
                    _ViewModel._TipText.text =
                        _LocalizationManager.GetActionMap()[_LocalizationManager.GetActiveLanguage()](LocalizationManager.Translate(
                            languageDictionary[language]["LOADING_TIP_PLAY_TALK"]));
                }
                _ViewModel._BetterWithHP.gameObject.SetActive(false);

                // Swaps the finding-match block for the let's-play block.
                _ViewModel._Finding_Match_Holder.gameObject.SetActive(false);
                _ViewModel._Lets_Play_Holder.gameObject.SetActive(true);

                PostMatchMakingMoVeToNextScreenDelay.Dispose();
                // After POST_MATCHMAKING_LOAD_DELAY seconds, the side effects in Do stop the
                // music, hide this overlay and show the in-game header, and Subscribe is what
                // starts the timer. FIRST_SESSION_MATCH_STARTED is logged only while neither
                // first-game flag is set.
                PostMatchMakingMoVeToNextScreenDelay = Observable.Timer(System.TimeSpan.FromSeconds(FacebookLoginHandler.POST_MATCHMAKING_LOAD_DELAY))
                .Do(_ =>
                {
                    AudioHandler.GetInstance().StopMusic();
                    gameObject.SetActive(false);

                    bool isFTUEGameFailed = PersistentDB.getInstance().Get<bool>(ConfigSettings.FTUE_GAME_FAILED, false);
                    bool isFTUEGamePlayed = PersistentDB.getInstance().Get<bool>(ConfigSettings.FTUE_GAME_COMPLETE, false);
                    if (!isFTUEGameFailed && !isFTUEGamePlayed)
                    {
                        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FIRST_SESSION_MATCH_STARTED);
                        LudoLogger.LogCustomMessages("MatchMaking Completed");
                    }

                    InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
                })
                .Subscribe();
            });
        }
        else if (State.onlineModeLoaderState.matchMakerState == OnlineModeLoaderState.MatchMakerStates.NotShowing)
            //starting matchmaking ... app will show match loading screen upon reaching first screen and first event comes in sequence
        {
            // Start of a search: shows the overlay in its searching layout, then resets and
            // replays each opponent ticker for the setup type, so the animation starts clean on
            // every new search.
            gameObject.SetActive(true);
            _ViewModel._Matchmaking.gameObject.SetActive(true);
            _ViewModel._StartingChat.gameObject.SetActive(false);

            _ViewModel._BetterWithHP.gameObject.SetActive(true);
            _ViewModel._Finding_Match_Holder.gameObject.SetActive(true);
            _ViewModel._Lets_Play_Holder.gameObject.SetActive(false);

            if (State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
            {
                _ViewModel._4P_MatchMakingTicker_1.ResetTicker();
                _ViewModel._4P_MatchMakingTicker_2.ResetTicker();
                _ViewModel._4P_MatchMakingTicker_3.ResetTicker();
                _ViewModel._4P_MatchMakingTicker_1.PlayTicker();
                _ViewModel._4P_MatchMakingTicker_2.PlayTicker();
                _ViewModel._4P_MatchMakingTicker_3.PlayTicker();
            }
            else if (State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)
            {
                _ViewModel._2P_MatchMakingTicker_1.ResetTicker();
                _ViewModel._2P_MatchMakingTicker_1.PlayTicker();
            }
            LudoLogger.LogCustomMessages("MatchMaking started");

            // A first attempt plays a waiting clip and logs an event in the first action. The
            // second action fills AnalyticsState with the mode (short if the game started in short
            // mode, otherwise classic), choice, player count and origin, logs the initiation
            // events and switches to the matchmaking music. The handle joins _OnClickDisposable,
            // so Dispose cancels it. Later attempts go straight to the matchmaking music.
            bool isFTUEGamePlayedAlready =
                PersistentDB.getInstance().Get<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, false);

            if (!isFTUEGamePlayedAlready)
            {
                Utilities.StartAndEndTimerActions(() =>
                {
                    AudioHandler.GetInstance().PlayMusic(AudioHandler.WAITING);
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FTUE_WAITING_INITIATED);
                    LudoLogger.LogCustomMessages("MatchMaking FTUE_WAITING_INITIATED");
                }
                , () =>
                {
                    AnalyticsState.getInstance()._CurrentMode =
                        State.Mode.StartWithMode == ModesState.Modes.SHORT ? ModesState.Modes.SHORT : ModesState.Modes.CLASSIC;
                    AnalyticsState.getInstance()._CurrentChoice = ChoiceState.Choices.ONLINE_MULTIPLAYER;
                    AnalyticsState.getInstance()._totalPlayersCount = Utilities.GetPlayerCount();
                    AnalyticsState.getInstance()._CurrentChoiceDetail =
                        State.PlayerSetupType.CurrentPlayerSetupType;
                    AnalyticsState.getInstance()._gameStartOrigin = AnalyticsConstant.Values.ORIGIN_NORMAL;
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FTUE_MATCHMAKING_INITIATED);
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
                    LudoLogger.LogCustomMessages("MatchMaking FTUE_ENTERTAINMENT_INITIATED");
                    AudioHandler.GetInstance().PlayMusic(AudioHandler.Matchmaking_BGM);
                }
                , AudioHandler.WAITING_CLIP_DURATION).AddTo(_OnClickDisposable);
            }
            else
            {
                LudoLogger.LogCustomMessages("MatchMaking ENTERTAINMENT_INITIATED");
                AudioHandler.GetInstance().PlayMusic(AudioHandler.Matchmaking_BGM);
            }
            // Resets the tip to the default loading tip, replacing any completion or try-again
            // text left from a previous search.
            _ViewModel._TipText.text = _LocalizationManager.GetActionMap()[_LocalizationManager.GetActiveLanguage()](LocalizationManager.Translate(
                languageDictionary[language]["LOADING_TIPTEXT"]));
            InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
        }
    }

    /// <summary>
    /// Mirrors State.LoadingSceneTint.show onto the tint object.
    /// </summary>
    public void DisplayTintActions()
    {
        if (State.LoadingSceneTint.show)
        {
            _ViewModel._LoadingTint.gameObject.SetActive(true);
            
        }
        else
        {
            _ViewModel._LoadingTint.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Passes the stored opponent picture to the callback. Because the callback runs inside the
    /// try, an exception from the fetch or from the callback itself is logged and dropped, and the
    /// rest of the callback is skipped.
    /// </summary>
    private void ImageFetchActions(Action<Texture2D> onImageFetchedAction)
    {
        try
        {
            onImageFetchedAction(FacebookLoginHandler.GetInstance().GetGlobalOnlineOpponentProfilePicHolder());
        }
        catch (Exception e)
        {
            LudoLogger.LogCustomMessages("MatchMaking image fetch fail");
        }
    }

    /// <summary>
    /// For a private table with a created room code, shows the code, the share button and the code
    /// header. A private table without a code changes nothing, and any other choice hides the share
    /// button.
    /// </summary>
    public void PrivateChoiceStateChange()
    {
        if (State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
        {
            if (State.Choice.CreatedRoomCode != string.Empty)
            {
                _ViewModel._TableCode.text = State.Choice.CreatedRoomCode;
                _ViewModel._ShareButton.gameObject.SetActive(true);

                _ViewModel._HeaderText.text =
                    _LocalizationManager.GetActionMap()[_LocalizationManager.GetActiveLanguage()](LocalizationManager.Translate(
                        languageDictionary[language]["LOADING_TABLE_CODE_CASE"]));
            }
        }
        else
        {
            _ViewModel._ShareButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Entry point for network state changes, checked in order. Auto-reconnect shows the reconnect
    /// layout. A finished scene load hides the overlay unless a search is still running. An ongoing
    /// load shows the layout for the setup type. Each branch that shows the overlay restarts the
    /// dice, the matchmaking countdown and the share countdown.
    /// </summary>
    public void UpdateOnNetworkStateChange()
    {
        if (State.Network.IsAutoReconnect)
        {
            DiceAnimation();
            StartMatchMakingTimer();
            StartShareCodeTimer();

            gameObject.SetActive(true);
            _ViewModel._HeaderTextAudio.gameObject.SetActive(false);

            LoadingScreenOnlineModeActions.DispatchShowLoadingSceneTintAction();
            _ViewModel._HeaderText.text =
                _LocalizationManager.GetActionMap()[_LocalizationManager.GetActiveLanguage()](LocalizationManager.Translate(
                    languageDictionary[language]["DISCONNECTION_RECONNECT"]));

            // Reconnect layout: only the dice, the active-in-multiplayer banner and the normal
            // header are shown.
            ResetLoadingElements(false, false, false, false, true, true, true, false, false, false);
        }
        else if (!State.Network.IsGameSceneLoading)
        {
            // Keeps the overlay up only during an online search that is neither resuming nor
            // Completed or Stopped. Otherwise it hides the overlay, the confirm dialog and the
            // popup tint. The loading tint, countdown and apology are stopped in every case.
            if (State.Choice.CurrentChoice != ChoiceState.Choices.ONLINE_MULTIPLAYER ||
                    State.GameResumeAndAutoPlayState.ShouldOnlineResume ||
                    State.onlineModeLoaderState.matchMakerState == OnlineModeLoaderState.MatchMakerStates.Completed ||
                    State.onlineModeLoaderState.matchMakerState == OnlineModeLoaderState.MatchMakerStates.Stopped)
            {
                gameObject.SetActive(false);
                InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();
                InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
            }

            LoadingScreenOnlineModeActions.DispatchHideLoadingSceneTintAction();
            MatchMakingSeconds.Dispose();
            MatchMakingVoiceOverDisosable.Dispose();

            // Once FIRST_TIME_INTRO_COMPLETE is set, any finished load also marks the first
            // matchmaking flow as done.
            bool isFTUEDone =
                PersistentDB.getInstance().Get<bool>(ConfigSettings.FIRST_TIME_INTRO_COMPLETE, false);
            if (isFTUEDone)
            {
                PersistentDB.getInstance().Set<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, true);
            }
        }
        else if (State.Network.IsGameSceneLoading)
        {
            DiceAnimation();
            StartMatchMakingTimer();
            StartShareCodeTimer();

            gameObject.SetActive(true);
            LoadingScreenOnlineModeActions.DispatchShowLoadingSceneTintAction();

            if (State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE)
            {
                _ViewModel._HeaderText.text =
                    _LocalizationManager.GetActionMap()[_LocalizationManager.GetActiveLanguage()](LocalizationManager.Translate(
                        languageDictionary[language]["LOADING_TABLE_CODE"]));

                // Creating a private table shows the start button, joined counter, share button,
                // table code, normal header and share timer.
                ResetLoadingElements(true, true, true, true, false, false, true, false, false, true);
            }
            else if (State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.JOIN_PRIVATE)
            {
                _ViewModel._HeaderText.text =
                    _LocalizationManager.GetActionMap()[_LocalizationManager.GetActiveLanguage()](LocalizationManager.Translate(
                        languageDictionary[language]["LOADING_MATCH_LOADING"]));

                // Joining a private table shows the joined counter, share button, table code,
                // active banner, audio header and share timer.
                ResetLoadingElements(false, true, true, true, false, true, false, true, false, true);
            }
            else
            {
                _ViewModel._HeaderText.text =
                    _LocalizationManager.GetActionMap()[_LocalizationManager.GetActiveLanguage()](LocalizationManager.Translate(
                        languageDictionary[language]["LOADING_MATCH_LOADING"]));

                if (State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
                {
                    // An online search shows the dice, active banner, audio header and match
                    // timer. Any other choice shows only the dice and the normal header.
                    ResetLoadingElements(false, false, false, false, true, true, false, true, true, false);
                }
                else
                {
                    ResetLoadingElements(false, false, false, false, true, false, true, false, false, false);
                }
            }
        }
    }

    private void ClearMatchTimerText()
    {
        _ViewModel._MatchTimerSeconds.text = string.Empty;
    }

    private void ClearShareTimerText()
    {
        _ViewModel._ShareTimerSeconds.text = string.Empty;
    }

    /// <summary>
    /// Spins the three dice 200 degrees per second about their local z axis, scaled by frame time
    /// so the speed does not depend on frame rate. The old spin is disposed first, and the new one
    /// also joins _OnClickDisposable.
    /// </summary>
    private void DiceAnimation()
    {
        LoadingDicesDisposable.Dispose();
        LoadingDicesDisposable = Observable.EveryUpdate().Subscribe(_ =>
        {
            _ViewModel._DiceOne.gameObject.transform.Rotate(0f, 0f, Time.deltaTime * -200, Space.Self);
            _ViewModel._DiceTwo.gameObject.transform.Rotate(0f, 0f, Time.deltaTime * -200, Space.Self);
            _ViewModel._DiceThree.gameObject.transform.Rotate(0f, 0f, Time.deltaTime * -200, Space.Self);
        }).AddTo(_OnClickDisposable);
    }

    /// <summary>
    /// Sets each element's visibility from the matching argument, in order. Both timer labels are
    /// cleared first so a new layout never shows a stale count. Callers pass all ten flags by
    /// position, so adding an element means updating every call.
    /// </summary>
    private void ResetLoadingElements(bool showStartPvtButton, bool showJoinedPlayer, bool showShareButton, bool showTableCode, bool showLoadingDices, bool isActiveAudio, bool normalHeaderActive, bool audioHeaderActive, bool showMatchTimer, bool showShareTimer)
    {
        ClearMatchTimerText();
        ClearShareTimerText();

        _ViewModel._StartPvtButton.gameObject.SetActive(showStartPvtButton);
        _ViewModel._JoinedPlayers.gameObject.SetActive(showJoinedPlayer);
        _ViewModel._ShareButton.gameObject.SetActive(showShareButton);
        _ViewModel._TableCode.gameObject.SetActive(showTableCode);
        _ViewModel._LoadingDices.gameObject.SetActive(showLoadingDices);
        _ViewModel._ActiveInMultiplayerStateBanner.gameObject.SetActive(isActiveAudio);
        _ViewModel._HeaderText.gameObject.SetActive(normalHeaderActive);
        _ViewModel._HeaderTextAudio.gameObject.SetActive(audioHeaderActive);
        _ViewModel._MatchTimerSeconds.gameObject.SetActive(showMatchTimer);
        _ViewModel._ShareTimerSeconds.gameObject.SetActive(showShareTimer);
    }

    /// <summary>
    /// Sets every static text on the overlay for languageKey. Each string is looked up in the
    /// "lang_eng" table, passed through LocalizationManager.Translate and then through the
    /// action-map delegate for languageKey, and a missing key in either map throws. It also
    /// refreshes _FriendsJoined, which the joined counter uses.
    /// </summary>
    public void Localize(string languageKey)
    {
        bool isDiwaliActive = CoMaClient.getInstance(
            UniversalStaticConfiguration.getInstance()).Get<bool>("diwali_active");
        _ViewModel._StartPrivateButtonText.text =
            _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(
                languageDictionary[language]["LOADING_START_MATCH"]));

        _ViewModel._ShareCodeButtonText.text =
            _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(
                languageDictionary[language]["LOADING_SHARE_CODE"]));

        _ViewModel._HeaderTextAudio.text =
            _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(
                languageDictionary[language]["LOADING_MATCH_LOADING"]));

        _ViewModel._BetterWithHPText.text =
            _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(
                languageDictionary[language]["REMATCH_BETTER_WITH_HP"]));

        _ViewModel._Rematch_Pitch_New.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(languageDictionary[language]["REMATCH_PITCH_NEW"]));
        _ViewModel._Rematch_Pitch_New_Shdw.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(languageDictionary[language]["REMATCH_PITCH_NEW"]));

        _ViewModel._Rematch_Pitch_Short.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(languageDictionary[language]["REMATCH_PITCH_SHORT"]));
        _ViewModel._Rematch_Pitch_Long.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(languageDictionary[language]["REMATCH_PITCH_LONG"]));
        
        _ViewModel._Text_Finding_Match.text = _LocalizationManager.GetActionMap()[languageKey](
            LocalizationManager.Translate(languageDictionary[language]["LOADING_FINDING_FRIENDS"]));

        _ViewModel._Lets_Text.text = _LocalizationManager.GetActionMap()[languageKey](
            LocalizationManager.Translate(languageDictionary[language]["REMATCH_LETS_PLAY_1"]));
        _ViewModel._Play_Text.text = _LocalizationManager.GetActionMap()[languageKey](
            LocalizationManager.Translate(languageDictionary[language]["REMATCH_LETS_PLAY_2"]));

        if (isDiwaliActive)
        {
            _ViewModel._TipText.text =
                _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(
                    languageDictionary[language]["DIWALI_LOADING_TIPTEXT"]));
        }
        else
        {
            _ViewModel._TipText.text =
                _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(
                    languageDictionary[language]["LOADING_TIPTEXT"]));
        }

        _ViewModel._TextBetter.text =
            _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(
                languageDictionary[language]["LOADING_BETTER_WITH_HEADPHONE"]));
        // ForceMeshUpdate makes textBounds reflect the new text before the rect is sized to the
        // text width, with the height fixed at 100. This runs only when a material is assigned.
        if (_ViewModel._TextBetter.material != null)
        {
            _ViewModel._TextBetter.ForceMeshUpdate();
            _ViewModel._TextBetter.rectTransform.sizeDelta = new UnityEngine.Vector2(_ViewModel._TextBetter.textBounds.size.x, 100f);
        }
        _ViewModel._TextSearching.text =
            _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(
                languageDictionary[language]["LOADING_SEARCHING_FRIEND"]));
        // Private tables show no permission text.
        if (State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
        {
            _ViewModel._PermissionText.text = string.Empty;
        }
        else
        {
            _ViewModel._PermissionText.text =
            _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(
                languageDictionary[language]["LOADING_AUDIO_PERMISSION"]));
        }
        _ViewModel._StartingAudioChat.text =
            _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(
                languageDictionary[language]["LOADING_CHAT_ABOUT_TO_START"]));
        // Kept for NonPrivateChoiceStateChange, which rebuilds the counter text whenever the count
        // changes.
        _FriendsJoined =
            _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(
                languageDictionary[language]["LOADING_FRIENDS_JOINED_NEW"]));
        _ViewModel._JoinedPlayers.text = State.Choice.JoinedPeopleCount + " " + _FriendsJoined;

        RectTransform imageTransform = (RectTransform)_ViewModel._JoinedPlayers.rectTransform.GetChild(0);
        if (_LocalizationManager.GetActiveLanguage() == "lang_hind")
        {
            imageTransform.anchoredPosition = new Vector2(0, -10);
        }
        else
        {
            imageTransform.anchoredPosition = new Vector2(0, 0);
        }
    }

    /// <summary>
    /// Wires the two buttons once, from Start. Both subscriptions join _OnClickDisposable.
    /// </summary>
    private void LoadingScreenButtonHandler()
    {
        _ViewModel._StartPvtButton.OnClickAsObservable().Subscribe(_ =>
        {
            // The start press acts only when at least one player has joined: it dispatches the
            // room-created action, hides the button and drops the tint.
            if (State.Choice.JoinedPeopleCount > 0)
            {
                GameNetworkActions.DispatchRoomCreatedAction(true);
                _ViewModel._StartPvtButton.gameObject.SetActive(false);
                LoadingScreenOnlineModeActions.DispatchHideLoadingSceneTintAction();
            }
        })
        .AddTo(_OnClickDisposable);

        _ViewModel._ShareButton.OnClickAsObservable().Subscribe(_ =>
        {
            // Shares the room code together with the current mode name, and only once a code
            // exists.
            if (State.Choice.CreatedRoomCode != string.Empty)
            {
                Sharing.ShareCode(State.Mode.CurrentMode.ToString(), State.Choice.CreatedRoomCode);
            }
        })
        .AddTo(_OnClickDisposable);
    }

    /// <summary>
    /// Releases the click subscriptions, the dice spin and the first-time waiting sequence. The
    /// countdowns and completion timers held in their own fields are not part of it.
    /// </summary>
    public void Dispose()
    {
        _OnClickDisposable.Dispose();
    }
}
