/*
 * Drives one overlay that shows one of many disconnection, error, language-and-terms and
 * maintenance banners held by an injected view model. Each public handler reads one flag from the
 * global LPStore state. Most handlers first hide the shared banner set through
 * ResetDisconnectionDisplay, then enable their own banner and this GameObject. The hide branch of
 * every banner handler deactivates the whole GameObject. Start localizes the texts, picks the
 * canvas scaling axis, applies the first-run language and wires every button to store actions,
 * navigation or a Facebook login retry through UniRx subscriptions. Each reconnect flow waits on
 * an asynchronous internet check in which -1 means offline.
 */
using System;
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using UniRx;
using static LPUnidux;
using System.Collections.Generic;
using TeldaLio;
using TMPro;
using LudoCommon.Localisation;

//MVP
public class DisconnectionScreenPresenter : MonoBehaviour
{

    /// <summary>
    /// View model that holds every banner, button and text this presenter toggles; Zenject injects
    /// it before Start runs, and all handlers assume it is set.
    /// </summary>
    [Inject]
    private DisconnectionScreenViewModel _ViewModel;

    /// <summary>
    /// Holds every button-click subscription made in SetupButtonHandlers; it is created in Start,
    /// so no click is handled before Start has run.
    /// </summary>
    private CompositeDisposable _OnClickDisposables;

    /// <summary>
    /// Canvas scaler picked out by its Zenject id; Start sets its width/height match from the
    /// screen aspect ratio.
    /// </summary>
    [Inject(Id = "DisconnectCanvasScalar")]
    private CanvasScaler _scalar;

    /// <summary>
    /// Supplies the active language, the language map and the per-language text transforms used by
    /// Localize and by the language buttons.
    /// </summary>
    [Inject] private RLocalizationManager _LocalizationManager;

    /// <summary>
    /// Performs the Facebook login started from the FB reconnect button in TryAttemptToFbLogin.
    /// </summary>
    [Inject] private FacebookLoginHandler _FacebookLoginHandler;

    private String TnCURL = "http://studio.example/terms_and_conditions.html";
    private string PrivacyURL = "http://studio.example/privacy/";

    /// <summary>
    /// Handle to the running server-side-messaging countdown; it starts as Disposable.Empty so the
    /// first Dispose call is harmless, and it is replaced on each restart.
    /// </summary>
    private System.IDisposable _smTimer = Disposable.Empty;

    void Start()
    {
        // Must exist before SetupButtonHandlers, because every subscription there is added to this
        // collection.
        _OnClickDisposables = new CompositeDisposable();
        // Texts are filled once here with the language active at start; a later language change
        // only updates them if something calls Localize again.
        Localize(_LocalizationManager.GetActiveLanguage());
        SetupButtonHandlers();
        float test = UnityEngine.Screen.width;
        float test2 = UnityEngine.Screen.height;
        // Width over height, so portrait screens give values below 1, e.g. 1080x1920 gives 0.5625.
        float ratio = test / test2;    
        // A ratio of 0.57 or more (e.g. 1080x1800 = 0.6) matches height (1); anything below (e.g.
        // 0.5625) matches width (0). Exactly 0.57 takes this first branch.
        if (ratio >= 0.57f)
        {
            _scalar.matchWidthOrHeight = 1f;
        }
        else if (ratio <= 0.57f)
        {
            _scalar.matchWidthOrHeight = 0f;
        }
        // Runs after Localize, so on a first run the stored default language is applied on top of
        // the texts set above.
        FirstTineLanguagePopupDefaultLanguage();
    }
    /// <summary>
    /// Shows the resume-online-game banner when the store flag is set; hiding only deactivates the
    /// root and leaves the banner object enabled for next time.
    /// </summary>
    public void OnlineGameResumeDisplayHandler()
    {
        if (LPStore.State.OnlineGameResumeDisplayStatus.show)
        {
            // Clears the other banners so only the resume banner is visible.
            ResetDisconnectionDisplay(false);
            _ViewModel._DisconnectionOnlineBanner.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the Facebook disconnection banner with the popup tint and hides the exit-to-lobby
    /// button while it is up; hiding restores the button and removes the tint.
    /// </summary>
    public void FBDisconnectionDisplayHandler()
    {
        if (LPStore.State.fbDisconnectionStatus.show)
        {
            ResetDisconnectionDisplay(false);
            _ViewModel._FbDisconnectionBanner.gameObject.SetActive(true);
            // The banner offers no way back to the lobby; the else branch turns the button back
            // on.
            _ViewModel._ExitToLobbyButton.gameObject.SetActive(false);
            InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
            gameObject.SetActive(true);
        }
        else
        {
            InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
            _ViewModel._ExitToLobbyButton.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }
        
    }
    /// <summary>
    /// Shows the matchmaking disconnection banner with the tint; the hide branch also turns the
    /// banner off explicitly, unlike the simpler handlers.
    /// </summary>
    public void MatchMakingDisconnectionDisplayHandler()
    {
        if (LPStore.State.matchMakingDisconnection.show)
        {
            ResetDisconnectionDisplay(false);
            InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
            _ViewModel._MatchMakingDisconnectionBanner.gameObject.SetActive(true); 
            gameObject.SetActive(true);
        }
        else
        {
            InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
            gameObject.SetActive(false);
            _ViewModel._MatchMakingDisconnectionBanner.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Shows the rematch disconnection banner with the tint and no exit-to-lobby button. It skips
    /// ResetDisconnectionDisplay, so any banner already shown stays visible beside it.
    /// </summary>
    public void RematchDisconnectionDisplayHandler()
    {
        if (LPStore.State.rematchDisconnection.show)
        {
            _ViewModel._RematchDisconnectionBanner.gameObject.SetActive(true);
            gameObject.SetActive(true);
            _ViewModel._ExitToLobbyButton.gameObject.SetActive(false);
            InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
        }
        else
        {
            _ViewModel._RematchDisconnectionBanner.gameObject.SetActive(false);
            gameObject.SetActive(false);
            _ViewModel._ExitToLobbyButton.gameObject.SetActive(true);
            InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
        }
            
    }
    /// <summary>
    /// Shows the reconnection-timeout banner with the tint; hiding removes the tint, the root and
    /// the banner.
    /// </summary>
    public void ReconnectionPopupBannerDisplayHandler()
    {
        if (LPStore.State.reconnectionTimeoutBannerState.show)
        {
            ResetDisconnectionDisplay(false);
            InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
            _ViewModel._ReconnectionTimeoutBanner.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
        else
        {
            InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
            gameObject.SetActive(false);
            _ViewModel._ReconnectionTimeoutBanner.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the exit-from-game banner with the tint; hiding also restores the exit-to-lobby button
    /// that other handlers may have turned off.
    /// </summary>
    public void ExitGamePopupHandler()
    {
        if (LPStore.State.ExitGameStatus.show)
        {
            ResetDisconnectionDisplay(false); 
            InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
            gameObject.SetActive(true);
            _ViewModel._ExitFromGameBanner.gameObject.SetActive(true);
           
        }
        else
        {
            InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
            _ViewModel._ExitToLobbyButton.gameObject.SetActive(true);
            gameObject.SetActive(false);
            _ViewModel._ExitFromGameBanner.gameObject.SetActive(false);
        }
            
    }



    /// <summary>
    /// Shows the insufficient-balance banner; hiding only deactivates the root.
    /// </summary>
    public void InsufficientDisplayHandler()
    {
        if (LPStore.State.InsufficientState.show)
        {
            ResetDisconnectionDisplay(false);
            _ViewModel._InsufficientBanner.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the private-table-full banner; hiding only deactivates the root.
    /// </summary>
    public void PrivateTableFullStateHandler()
    {
        if (LPStore.State.PrivateTableFullState.show)
        {
            ResetDisconnectionDisplay(false);
            _ViewModel._PvtTableFullBanner.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the banner for a private table whose creator has left; hiding only deactivates the
    /// root.
    /// </summary>
    public void PvtTableCreaterLeftHandler()
    {
        if (LPStore.State.PrivateTableCreatorLeftState.show)
        {
            ResetDisconnectionDisplay(false);
            _ViewModel._PvtCreatorLeftBanner.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the no-internet banner; hiding only deactivates the root.
    /// </summary>
    public void NoInternetStateHandler()
    {
        if (LPStore.State.NoInternetState.show)
        {
            ResetDisconnectionDisplay(false);
            _ViewModel._NoInternetConnectionBanner.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the session-timeout banner; hiding only deactivates the root.
    /// </summary>
    public void SessionTimeoutStateHandler()
    {
        if (LPStore.State.SessionTimedOutState.show)
        {
            ResetDisconnectionDisplay(false);
            _ViewModel._SessionTimeoutBanner.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows or hides the general disconnection banner, then sets the FB reconnect button's
    /// interactability from a second flag in the same state slice.
    /// </summary>
    public void DisconnectionStateChangeHandler()
    {
        if (LPStore.State.DisconnectionState.show)
        {
            ResetDisconnectionDisplay(false);
            _ViewModel._DisconnectionBanner.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
        // This runs whether or not the banner is shown, so the button state always follows
        // DisableAutoReconnect: true makes the button non-interactable.
        if (LPStore.State.DisconnectionState.DisableAutoReconnect)
        {
            _ViewModel._FBreconnectButton.interactable = false;
        }
        else
        {
            _ViewModel._FBreconnectButton.interactable = true;
        }
    }
    /// <summary>
    /// Shows the language-and-terms banner unless a rematch is showing; in that case the call
    /// returns early and leaves the display as it is.
    /// </summary>
    public void LSTCDisplayHandler()
    {
        if (LPStore.State.LSTCBannerStatus.show)
        {
            // When a rematch is showing, the banner is not shown and nothing is hidden, so
            // whatever was on screen stays.
            if (LPState.rematchState.show)
            {
                return;
            }
            ResetDisconnectionDisplay(false);
            _ViewModel._LSTCBanner.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
        else
        {
            _ViewModel._LSTCBanner.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Toggles only the full-screen tint raycast blocker; the root GameObject and the banners are
    /// left unchanged.
    /// </summary>
    public void HandleTintOverlay()
    {
        if (LPStore.State.DisconnectionGenericOverlayState.show)
        {
            _ViewModel._TintRaycast.gameObject.SetActive(true);
        }
        else
        {
            _ViewModel._TintRaycast.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Shows the maintenance popup with a countdown, or stops the countdown and hides it; the show
    /// flag is applied to the popup and the root together at the end.
    /// </summary>
    public void ServerMessagingHandler()
    {
        bool isShow = false;
        if (LPStore.State.ServerSideMessaging.Show)
        {
            MiviVo.Error(new object[] { "SSM SHOWED" });
            ResetDisconnectionDisplay(false);
            // Restarts the countdown from the time in the store on every show, so a repeated show
            // does not stack timers.
            StartServerSideMessagingTimer(LPStore.State.ServerSideMessaging.Time);
            isShow = true;
        }
        else
        {
            MiviVo.Error(new object[] { "SSM DISPOSED" });
            // Stops the countdown so it can no longer update the text or fire its end callback
            // after the popup is hidden.
            _smTimer.Dispose();
        }

        MiviVo.Error(new object[] { "SHOW:" + isShow });
        _ViewModel._ServerMessagingPopup.gameObject.SetActive(isShow);
        gameObject.SetActive(isShow);
        MiviVo.Error(new object[] { "(NOT)SHOWED" });
    }

    /// <summary>
    /// Any running countdown is disposed first, then a new one is started; each tick's string goes
    /// to UpdateTimerMessage, and completion calls EndServerSideMessagingTimer.
    /// </summary>
    private void StartServerSideMessagingTimer(long time)
    {
        _smTimer.Dispose();
        _smTimer = Utilities.CreateTimer(time, UpdateTimerMessage)
            .DoOnCompleted(EndServerSideMessagingTimer).Subscribe();
    }

    /// <summary>
    /// Writes the countdown string from the timer into the popup's timer label.
    /// </summary>
    private void UpdateTimerMessage(string s)
    {
        _ViewModel._ServerMessagingTimer.text = s;
    }

    /// <summary>
    /// Dispatches a hide with time 0 through ServerMessagingPopupStatus; the popup's ok button uses
    /// this same path.
    /// </summary>
    private void EndServerSideMessagingTimer()
    {
        ServerMessagingPopupStatus.ShowServerMessagingPopup(false, 0);
    }

    /// <summary>
    /// Turns off the shared set of banners so that a handler can then show its own one alone. Every
    /// caller in this class passes false.
    /// </summary>
    private void ResetDisconnectionDisplay(bool show)
    {
        _ViewModel._DisconnectionBanner.gameObject.SetActive(show);
        _ViewModel._PvtCreatorLeftBanner.gameObject.SetActive(show);
        _ViewModel._PvtTableFullBanner.gameObject.SetActive(show);
        _ViewModel._SessionTimeoutBanner.gameObject.SetActive(show);
        _ViewModel._NoInternetConnectionBanner.gameObject.SetActive(show);
        _ViewModel._DisconnectionOnlineBanner.gameObject.SetActive(show);
        _ViewModel._LSTCBanner.gameObject.SetActive(show);
        _ViewModel._FbDisconnectionBanner.gameObject.SetActive(show);
        // Uses the literal false instead of show, so the insufficient banner is turned off
        // whatever is passed.
        _ViewModel._InsufficientBanner.gameObject.SetActive(false);
        _ViewModel._ServerMessagingPopup.gameObject.SetActive(show);
    }

    /// <summary>
    /// Shows one visible state per language button: choosing English passes (true, false, false,
    /// true), so English appears selected and Hindi unselected; Hindi passes the mirror values.
    /// </summary>
    private void ResetLSTCLanguageButtons(bool englishSelected,bool hindiSelected,bool englishUnselected, bool hindiUnselecteed)
    {

        _ViewModel._LSTCEnglishSelected.gameObject.SetActive(englishSelected);
        _ViewModel._LSTCHindiSelected.gameObject.SetActive(hindiSelected);
        _ViewModel._LSTCEnglishUnSelected.gameObject.SetActive(englishUnselected);
        _ViewModel._LSTCHindiUnSelected.gameObject.SetActive(hindiUnselecteed);
    }

    /// <summary>
    /// Runs only while no terms-accepted key is stored. It reads the default language from the
    /// remote config client (falling back to lang_eng) and applies it to the buttons and the
    /// localization manager.
    /// </summary>
    private void FirstTineLanguagePopupDefaultLanguage()
    {
        // Only checks that the key exists, not its value; the accept button stores true under this
        // key.
        if (!PersistentDB.getInstance().Has("tnc_accepted", true, "DEFAULT"))
        {
            var defaultLanguage = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get("default_lang", string.Empty, "lang_eng");
            // Any value other than lang_eng or lang_hind leaves the buttons and the language
            // unchanged.
            if (defaultLanguage == "lang_eng")
            {
                ResetLSTCLanguageButtons(true, false, false, true);
                LocalisationCOMAMapUtils.SelectLanguage("lang_eng", _LocalizationManager);
            }
            else if (defaultLanguage == "lang_hind")
            {
                ResetLSTCLanguageButtons(false, true, true, false);
                LocalisationCOMAMapUtils.SelectLanguage("lang_hind", _LocalizationManager);
            }
        }
    }

    /// <summary>
    /// Subscribes each view-model button to its click action and adds every subscription to
    /// _OnClickDisposables.
    /// </summary>
    private void SetupButtonHandlers()
    {
        _ViewModel._ReconnectButton.OnClickAsObservable()
        .Subscribe(_ =>
        {

            // The banner is hidden before the internet check starts; if the check reports offline,
            // the callback shows it again.
            DisconnectionDisplayActions.DispatchHideDisconnectionAction();

            TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(isInternetAvailable =>
            {
                // Any value other than -1 counts as online: this starts a reconnect, marks it as
                // the last reconnection, turns auto-reconnect off and shows game loading.
                if (isInternetAvailable != -1L)
                {
                    GameNetworkActions.DispatchReconnectAction(true);
                    GameNetworkActions.DispatchLastReconnectionAction(true);
                    GameNetworkActions.DispatchAutoReconnectAction(false);
                    DisconnectionDisplayActions.DispatchHideDisconnectionAction();
                    GameNetworkActions.DispatchGameLoadingAction(true);
                }
                else
                {
                    DisconnectionDisplayActions.DispatchShowDisconnectionAction();
                }
            });
        })
        .AddTo(_OnClickDisposables);


        // Resumes the last online game: both banners are hidden, then, once online, the stored
        // mode, variant and player setup are put back into the store before routing to that mode's
        // game scene.
        _ViewModel._ReconnectOnlineButton.OnClickAsObservable()
        .Subscribe(_ =>
        {

            DisconnectionDisplayActions.DispatchHideDisconnectionAction();
            OnlineGameResumeDisplayActions.Hide();
            TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(isInternetAvailable =>
            {
                if (isInternetAvailable != -1L)
                {
                    ModesState.Modes lastGameMode = PersistentSessionManager.getInstance().GetLastMode();
                    ChoiceState.Choices lastGameVariant = PersistentSessionManager.getInstance().GetLastChoice();
                    PlayerSetTypeState.PlayerSetupType lastPlayerChoice =
                        PersistentSessionManager.getInstance().GetLastPlayerChoice();
                    NewGameResume.SetShouldOnlineResume(true);
                    // The rule and the mode are both set from the stored last mode value.
                    LPStore.Dispatch(new SetGameRule.Action{SelectedRule = lastGameMode});
                    LPStore.Dispatch(new SetGameMode.Action{SelectedMode = lastGameMode});
                    LPStore.Dispatch(new NewSetGameChoice.Action{SelectedChoice = lastGameVariant});
                    LPStore.Dispatch(new NewSetPlayerSetupType.Action{PlayerSetupType = lastPlayerChoice});
                    // Only CLASSIC, SHORT, CRICKET and TREASURE have a route here; any other
                    // stored mode updates the store without navigating.
                    if (lastGameMode == ModesState.Modes.CLASSIC)
                    {
                       Router.NavigateTo("./game", new Dictionary<string, object>());
                    }
                    else  if (lastGameMode == ModesState.Modes.SHORT)
                    {
                        Router.NavigateTo("./short-ludo-game", new Dictionary<string, object>());
                    }
                    else if (lastGameMode == ModesState.Modes.CRICKET)
                    {
                        Router.NavigateTo("./cricket-game", new Dictionary<string, object>());
                    }
                    else if (lastGameMode == ModesState.Modes.TREASURE)
                    {
                        Router.NavigateTo("./treasure-game", new Dictionary<string, object>());
                    }
                    // reload last game
                }
                else
                {
                    // Offline: the resume banner is shown again so the user can retry.
                    OnlineGameResumeDisplayActions.Show();
                    Debug.Log("no internet connection so closing the app");
                }
            });
        })
        .AddTo(_OnClickDisposables);

        // Retries after a reconnection timeout. Reconnection is re-enabled before the check and
        // disabled again if the check reports offline.
        _ViewModel._ReconnectionTimeoutButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                ReconnectBannerDisplayStatus.DisableReconnectBanner();
                GameNetworkActions.DispatchDisableReconnectionAction(false);
                TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(isInternetAvailable =>
                {
                    if (isInternetAvailable != -1L)
                    {
                        GameNetworkActions.DispatchReconnectAction(true);
                        GameNetworkActions.DispatchLastReconnectionAction(true);
                        GameNetworkActions.DispatchAutoReconnectAction(false);
                        DisconnectionDisplayActions.DispatchHideDisconnectionAction();
                        GameNetworkActions.DispatchGameLoadingAction(true);
                    }
                    else
                    {
                        GameNetworkActions.DispatchDisableReconnectionAction(true);
                    }
                });
            })
            .AddTo(_OnClickDisposables);

        // Leaves the game for the lobby: it hides every disconnection-related popup, tags
        // analytics with the disconnected source, hides the current mode's scene, then resets the
        // game and clears saved session data.
        _ViewModel._ExitToLobbyButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                NavigateFromInGameHeader.NavigateToLobby();
                DisconnectionDisplayActions.DispatchHideDisconnectionAction();
                SessionTimedOutDisplayActions.DispatchHideAction();
                WrongCodeDisplayActions.DispatchHideWrongCodeAction();
                PrivateTableCreatorLeftDisplayActions.DispatchHideAction();
                PrivateTableFullDisplayActions.DispatchHideAction();
                NoInternetConnectionDisplayActions.DispatchHideAction();
                GameNetworkActions.DispatchGameLoadingAction(false);
                OnlineGameResumeDisplayActions.Hide();
                HeaderDisplayActions.DispatchHideHeaderSceneAction();
                InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
                InGameHeaderDisplayActions.DispatchHideAbuseReportAction();
                InGameHeaderDisplayActions.DispatchHideAbuseReportConfirmAction();
                AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_DISCONNECTED;
                MatchMakingDisconnectionPopupDisplayActions.Hide();

                // The scene hide and navigation are picked from the current mode; a mode outside
                // these four gets only the header navigation done above.
                if(LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
                {
                    GameDisplayActions.DispatchHideClassicGameSceneAction();
                    NavigateFromGame.NavigateToLobby();
                }
                else if(LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
                {
                    ShortLudoGameDisplayActions.DispatchHideShortLudoGameSceneAction();
                    NavigateFromShortLudoGame.NavigateToLobby();
                }
                else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET)
                {
                    CricketGameDisplayActions.DispatchHideCricketGameSceneAction();
                    NavigateFromCricketGame.NavigateToLobby();
                }
                else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE)
                {
                    TreasureGameDisplayActions.DispatchHideTreasureGameSceneAction();
                    NavigateFromTreasureGame.NavigateToLobby();
                }

                // Runs after navigation for every mode. Clearing last-session data here means the
                // resume-online path has nothing stored to restore after this exit.
                PresenterUtils.ResetGame();
                PersistenceManagement.ClearLastSessionData();
                AudioActionDispatcher.HideAudioChatItems();
            }).
            AddTo(_OnClickDisposables);

        // Goes home from a rematch: it clears rematch state and the rematch connection, hides the
        // current mode's scene and turns off online resume. Unlike exit-to-lobby, it keeps the
        // saved session data.
        _ViewModel._RematchGoHomeButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                Debug.Log("_RematchHomeButton is clicked");
                RematchActionDispatcher.SetState(false);
                RematchActionDispatcher.HidePanel();
                RematchActionDispatcher.WsCleanup(true);
                AudioActionDispatcher.HideAudioChatItems();

                if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
                {
                    GameDisplayActions.DispatchHideClassicGameSceneAction();
                    NavigateFromGame.NavigateToLobby();
                }
                else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
                {
                    ShortLudoGameDisplayActions.DispatchHideShortLudoGameSceneAction();
                    NavigateFromShortLudoGame.NavigateToLobby();
                }
                else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET)
                {
                    CricketGameDisplayActions.DispatchHideCricketGameSceneAction();
                    NavigateFromCricketGame.NavigateToLobby();
                }
                else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE)
                {
                    TreasureGameDisplayActions.DispatchHideTreasureGameSceneAction();
                    NavigateFromTreasureGame.NavigateToLobby();
                }

                // Turns off online resume so the next session does not try to rejoin this game.
                NewGameResume.SetShouldOnlineResume(false);
                PresenterUtils.ResetGame();
                AudioActionDispatcher.HideAudioChatItems();
                RematchActionDispatcher.HidePanel();
                RematchDisconnectionPopupDisplayActions.Hide();
                
            }).
            AddTo(_OnClickDisposables);

        // Each of the two English buttons and each of the two Hindi buttons applies its language,
        // whichever visual state was clicked, so clicking the already-selected one just applies it
        // again.
        _ViewModel._LSTCEnglishSelected.OnClickAsObservable()
            .Subscribe(_ =>
            {
                ResetLSTCLanguageButtons(true,false,false,true);
                LocalisationCOMAMapUtils.SelectLanguage("lang_eng",_LocalizationManager);
            }).
            AddTo(_OnClickDisposables);

        _ViewModel._LSTCEnglishUnSelected.OnClickAsObservable()
            .Subscribe(_ =>
            {
                ResetLSTCLanguageButtons(true, false, false, true);
                LocalisationCOMAMapUtils.SelectLanguage("lang_eng",_LocalizationManager);
            }).
            AddTo(_OnClickDisposables);

        _ViewModel._LSTCHindiSelected.OnClickAsObservable()
            .Subscribe(_ =>
            {
                ResetLSTCLanguageButtons(false, true, true, false);
                LocalisationCOMAMapUtils.SelectLanguage("lang_hind",_LocalizationManager);
            }).
            AddTo(_OnClickDisposables);

        _ViewModel._LSTCHindiUnSelected.OnClickAsObservable()
            .Subscribe(_ =>
            {
                ResetLSTCLanguageButtons(false, true, true, false);
                LocalisationCOMAMapUtils.SelectLanguage("lang_hind",_LocalizationManager);
            }).
            AddTo(_OnClickDisposables);

        // Stores acceptance under the same key FirstTineLanguagePopupDefaultLanguage and the FB
        // login path check, so neither the first-run default nor the banner returns once it is
        // set.
        _ViewModel._LSTCAcceptButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                PersistentDB.getInstance().Set<bool>("tnc_accepted", true, true, "DEFAULT");
                LSTCBannerDisplayActions.DispatchHideAction();
                gameObject.SetActive(false);
            }).
            AddTo(_OnClickDisposables);

        // The FB reconnect button may be non-interactable; see DisconnectionStateChangeHandler.
        _ViewModel._FBreconnectButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                TryAttemptToFbLogin();
            }).
            AddTo(_OnClickDisposables);

        _ViewModel._ExitFromGameButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                // The exit-from-game banner offers only a full restart through
                // Utilities.RestartGame.
                Utilities.RestartGame();
            }).
            AddTo(_OnClickDisposables);
        // Retries after a matchmaking disconnect: the banner is hidden while the internet check
        // runs and shown again if offline. Once online, it routes by the current store mode, not
        // the persisted one.
        _ViewModel._MatchMakingReconnectButton.OnClickAsObservable()
           .Subscribe(_ =>
           {
               MatchMakingDisconnectionPopupDisplayActions.Hide();
               TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(isInternetAvailable =>
               {
                   if (isInternetAvailable != -1L)
                   {
                       ModesState.Modes lastGameMode = LPStore.State.Mode.CurrentMode;
                       MatchMakingDisconnectionPopupDisplayActions.Hide();
                       HeaderDisplayActions.DispatchHideHeaderSceneAction();
                       DisconnectionDisplayActions.DispatchHideDisconnectionAction();
                       // Only CLASSIC, CRICKET and SHORT are routed here; any other mode hides the
                       // banners without navigating.
                       if (lastGameMode == ModesState.Modes.CLASSIC)
                       {
                           Router.NavigateTo("./game", new Dictionary<string, object>());
                       }
                       else if (lastGameMode == ModesState.Modes.CRICKET)
                       {
                           Router.NavigateTo("./cricket-game", new Dictionary<string, object>());
                       }
                       else if (lastGameMode == ModesState.Modes.SHORT)
                       {
                           Router.NavigateTo("./short-ludo-game", new Dictionary<string, object>());
                       }

                       // reload last game
                   }
                   else
                   {
                       MatchMakingDisconnectionPopupDisplayActions.Show();
                   }
               });
           }).
           AddTo(_OnClickDisposables);

        // Ends the maintenance countdown early through the same callback as timer completion.
        _ViewModel._ServerMessagingButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                EndServerSideMessagingTimer();
            }).
            AddTo(_OnClickDisposables);
    }

    /// <summary>
    /// Seconds since 1970-01-01 measured on the local clock. It is used only to subtract two
    /// readings (e.g. 1007 - 1000 = 7 seconds logged), so the local offset cancels out.
    /// </summary>
    private long GetEpochTimeForCurrent()
    {
        var epochDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
        long epochTimeNow = (long)(DateTime.Now - epochDate).TotalSeconds;
        return epochTimeNow;
    }

    /// <summary>
    /// Runs the Facebook re-login: it shows a progress bar (25, then 75, then 100) and pauses
    /// auto-reconnect while the login runs. On success it routes to choice selection or the intro
    /// after one second; on offline failure it resets through retry.
    /// </summary>
    private void TryAttemptToFbLogin()
    {
        long fbLoginStartTime = GetEpochTimeForCurrent();
        FbLoginScreenBarDisplayActions.DispatchShowFbloginBarScreenAction();
        FbLoginProgressPercentageActions.SetFbLoginProgressPercentageActions(25f);
        DisconnectionUiStatus.DisableAutoReconnectStatus();
        // Shared reset for the offline cases: it hides the bar, zeroes progress, shows the FB
        // disconnection banner again, restores auto-reconnect and stores login-complete as false.
        Action retry = () =>
        {
            long fblogintime = GetEpochTimeForCurrent();
            long itimeout = fblogintime - fbLoginStartTime;
            Debug.Log(" disconnection time: " + itimeout);
            FbLoginScreenBarDisplayActions.DispatchHideFbloginBarScreenAction();
            FbLoginProgressPercentageActions.SetFbLoginProgressPercentageActions(0f);
            FbDisconnectionDisplayActions.Show();
            DisconnectionUiStatus.EnableAutoReconnectStatus();
            PersistentDB.getInstance().Set<bool>(FacebookLoginHandler.FACEBOOK_LOGIN_COMPLETE, false, true,
                "DEFAULT");
        };
        // Offline at the first check goes straight to retry, with no login attempt.
        TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(isInternetAvailable => 
        {
            if (isInternetAvailable != -1L)
            {
                DisconnectionUiStatus.DisableAutoReconnectStatus();
                GameNetworkActions.DispatchReconnectAction(true);
                GameNetworkActions.DispatchAutoReconnectAction(false);
                FbDisconnectionDisplayActions.Hide();
                FbLoginProgressPercentageActions.SetFbLoginProgressPercentageActions(75f);
                // The first callback handles success and the second handles failure; both can run
                // only after this online check has passed.
                _FacebookLoginHandler.AttemptToLogin(() =>
                {
                    long fblogintime = GetEpochTimeForCurrent();
                    long itimeout = fblogintime - fbLoginStartTime;
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FB_LOGIN_COMPLETED);
                    FbLoginProgressPercentageActions.SetFbLoginProgressPercentageActions(100f);
                    InGameHeaderDisplayActions.DispatchUpdatedProfilepanel();
                    DisconnectionUiStatus.EnableAutoReconnectStatus();
                    PersistentDB.getInstance().Set<bool>(FacebookLoginHandler.FACEBOOK_LOGIN_COMPLETE, true, true, "DEFAULT");
                    

                    // The one-second delay lets the 100 progress and the profile update show
                    // before navigating.
                    Observable.Timer(TimeSpan.FromSeconds(1)).Do((x) =>
                    {
                       
                        // If the first-time intro is already complete, go to choice selection and
                        // show the terms banner if acceptance was never stored; otherwise log an
                        // analytics event and go to the intro.
                        bool isFirstTimeLanguageSelectedAndTncAccepted = PersistentDB.getInstance().Get<bool>(ConfigSettings.FIRST_TIME_INTRO_COMPLETE, false, true,"DEFAULT");
                        if (isFirstTimeLanguageSelectedAndTncAccepted)
                        {
                            Router.NavigateTo("/new-choice-selection", new Dictionary<string, object>());

                            if (!PersistentDB.getInstance().Has("tnc_accepted", true, "DEFAULT"))
                            {
                                LSTCBannerDisplayActions.DispatchShowAction();
                            }
                        }
                        else
                        {
                            LPAppsFlyerAnalytics.GetInstance().SafeLogEvents(LPAppsFlyerAnalytics.AF_FB_LOGIN_COMPLETE_EVENT, new Dictionary<string, string>());
                            Router.NavigateTo("/Intro", new Dictionary<string, object>());
                        }
                    }).Subscribe();

                }, () =>
                {
                    // On failure, the connection is checked again to tell a login error from a
                    // dropped network.
                    TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(InternetAvailable =>
                    {
                        long fblogintime = GetEpochTimeForCurrent();
                        long itimeout = fblogintime - fbLoginStartTime;
                        Debug.Log("fblogin failure time  " + itimeout);
                        // Online: the bar is reset and auto-reconnect restored, but the FB
                        // disconnection banner is not shown again. Offline: retry shows it again.
                        if (InternetAvailable != -1L)
                        {
                            FbLoginScreenBarDisplayActions.DispatchHideFbloginBarScreenAction();
                            FbLoginProgressPercentageActions.SetFbLoginProgressPercentageActions(0f);
                            PersistentDB.getInstance().Set<bool>(FacebookLoginHandler.FACEBOOK_LOGIN_COMPLETE, false, true, "DEFAULT");
                            DisconnectionUiStatus.EnableAutoReconnectStatus();
                        }
                        else
                        {
                            PersistentDB.getInstance().Set<bool>(FacebookLoginHandler.FACEBOOK_LOGIN_COMPLETE, false, true, "DEFAULT");
                            retry();
                           
                        }
                        // Logged after either branch, so every failed login is recorded once.
                        LudoLogger.LogFBLogin(new Dictionary<string, object>(){{"event","login failed"}});
                    });
                });
            }
            else
            {
                retry();
            }
        });
    }
    /// <summary>
    /// Fills every banner text. Each source string is always read from the lang_eng entry of the
    /// language map, passed through LocalizationManager.Translate, then through the transform that
    /// languageKey selects from the action map.
    /// </summary>
    public void Localize(string languageKey)
    {
        Dictionary<string, Dictionary<string, string>> langMap = _LocalizationManager.GetlangMap();
        // Fixed source-language key for every lookup below; only the transform depends on
        // languageKey.
        string _languageCode = "lang_eng";
        // A key missing from the lang_eng map makes the Dictionary indexer throw, and the texts
        // after it are then not set.
        _ViewModel._ButtonText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_RETURN_HOME"]));
        _ViewModel._DisconnectionHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_DISCONNECTED"]));
        _ViewModel._PvtCreatorLeftHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_SORRY"]));
        _ViewModel._PvtCreatorLeftSubText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_HOST_LEFT"]));
        _ViewModel._PvtTableFullHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_SORRY"]));
        _ViewModel._PvtTableFullSubText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_TABLE_FULL"]));
        _ViewModel._SessionTimeoutHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_SESSION_TIMEOUT"]));
        _ViewModel._NoInternetConnectionHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_NO_INTERNET"]));
        _ViewModel._ReconnectText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_RECONNECT"]));
        _ViewModel._InsufficientHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_SORRY"]));
        _ViewModel._InsufficientSubText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_INSUFFICIENT_BALANCE"]));
        _ViewModel._DisconnectionOnlineHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_DISCONNECTED"]));
        _ViewModel._ReconnectOnlineText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_RECONNECT"]));
        _ViewModel._LSTCHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["LANGUAGE_SELECT_TERMS_AND_CONDITIONS_HEADER"]));
        _ViewModel._LSTCAcceptButtonText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["LANGUAGE_SELECT_TERMS_AND_CONDITIONS_ACCEPT"]));
        _ViewModel._ExitFromGameButtonText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["FIRST_RESTART"]));
        _ViewModel._MatchMakingDisconnectionHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_DISCONNECTED"]));
        _ViewModel._MathMakingReconnectTextt.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["RETRY"]));
        _ViewModel._ExitFromGameBannerText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_DISCONNECTED"]));
        _ViewModel._FBReconnectText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["FIRST_RESTART"]));
        _ViewModel._FBDisconnectionHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_DISCONNECTED"]));
        _ViewModel._ReconnectionTimeoutText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_RECONNECT"]));
        _ViewModel._ReconnectionTimeoutHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["DISCONNECTION_RECONNECT"]));
        _ViewModel._ServerMessagingHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["MAINTENANCE"]));
        _ViewModel._ServerMessagingMessageText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["SSM_MESSAGE"]));
        _ViewModel._ServerMessagingTimerText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["MAINTENANCE_ENDS_IN"]));
        _ViewModel._ServerMessagingButtonText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(langMap[_languageCode]["OKAY"]));
    }

}
