/*
 * Connects the global LPStore to a child DisconnectionScreenPresenter for the "disconnected"
 * route. Start registers the endpoint, hides the disconnection overlay, finds the presenter and
 * subscribes to many UI state slices. Whenever one of those slices reports IsStateChanged, the
 * matching presenter handler is called. Router callbacks show the overlay on create or resume
 * while an online or private-table game display is open, and hide it on pause or destroy. Back
 * navigation tears down the current game scene by mode, returns to the lobby and resets the game.
 */
using TeldaLio;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Unity.SceneManagement;
using static LPUnidux;
using Unidux;
using Zenject;


public class DisconnectionScreenInteractor : MonoBehaviour, INavigable
{

    private DisconnectionScreenPresenter _DisconnectionScreenPresenter;
    /// <summary>
    /// Each handle starts as Disposable.Empty, so Start can dispose all seven before subscribing
    /// whether or not an earlier subscription exists.
    /// </summary>
    private IDisposable _DisposableDisconnection = Disposable.Empty;
    private IDisposable _DisposableSession = Disposable.Empty;
    private IDisposable _DisposableNoInternet = Disposable.Empty;
    private IDisposable _DisposablePvtTableCreaterLeft = Disposable.Empty;
    private IDisposable _DisposablePvtTableFull = Disposable.Empty;
    private IDisposable _DisposableOnlineGameResume = Disposable.Empty;
    private IDisposable _DisposableInsufficient = Disposable.Empty;

    /// <summary>
    /// Supplies the active language used to relocalize the presenter when the header display state
    /// changes.
    /// </summary>
    [Inject]
    private RLocalizationManager _LocalisationManager;
   
    public string EndPoint()
    {
        return "disconnected";
    }

    public bool HistoryEnabled()
    {
        return true;
    }

    public bool IsFullscreenAndOpaque()
    {
        return false;
    }

    public void OnCreate(Dictionary<string, object> context)
    {
        // The overlay is only shown for online multiplayer and private-table choices, and only
        // while one of the cricket, classic or short ludo game displays is open. For example, an
        // offline choice with the classic display shown dispatches nothing.
        if (LPState.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER || LPState.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
        {
            if (LPStore.State.CricketExperienceEngineDisplayState.show || LPStore.State.ClassicExperienceEngineDisplayState.show || LPStore.State.ShortLudoExperienceEngineDisplayState.show)
            {
                DisconnectionDisplayActions.DispatchShowDisconnectionAction();
            }
        }
    }

    public void OnResume(Dictionary<string, object> context)
    {
        // The soft loader is hidden on every resume, even when no overlay follows.
        SoftLoaderActions.DispatchHideSoftLoader();
       
        // This only reasserts an overlay that is already flagged as shown. Dispatching show again
        // marks the slice changed and turns the tint back on. Unlike OnCreate, an open short ludo
        // display also passes the choice test here.
        if (LPStore.State.DisconnectionState.show)
        {
            if (LPState.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER || LPState.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE || LPStore.State.ShortLudoExperienceEngineDisplayState.show)
            {
                if (LPStore.State.CricketExperienceEngineDisplayState.show || LPStore.State.ClassicExperienceEngineDisplayState.show || LPStore.State.ShortLudoExperienceEngineDisplayState.show)
                {
                    DisconnectionDisplayActions.DispatchShowDisconnectionAction();
                }
            }
        }
    }

    void INavigable.OnDestroy(Dictionary<string, object> context)
    {
        DisconnectionDisplayActions.DispatchHideDisconnectionAction();
    }

    public void OnPause(bool safeToHide, Dictionary<string, object> context)
    {
        // Like OnDestroy, pausing hides the overlay together with its tint, whatever safeToHide
        // says.
        DisconnectionDisplayActions.DispatchHideDisconnectionAction();
    }
    public void Awake()
    {
        // Forwards every exit-game popup state change to the presenter. The handle of this
        // subscription is not kept.
        LPStore.Subject.Where((state) => state.ExitGameStatus.IsStateChanged).Subscribe((state) =>
        {
            _DisconnectionScreenPresenter.ExitGamePopupHandler();
        });
    }
   

    public bool OnBackPressed(Dictionary<string, object> context)
    {
        // Leaves the in-game header and clears the disconnection overlay, the session-timeout
        // overlay and the loading flag before the mode-specific teardown.
        NavigateFromInGameHeader.NavigateToLobby();
        DisconnectionDisplayActions.DispatchHideDisconnectionAction();

        SessionTimedOutDisplayActions.DispatchHideAction();

        GameNetworkActions.DispatchGameLoadingAction(false);

        // CLASSIC and SHORT share the classic scene teardown. A mode not listed here skips scene
        // teardown and only reaches the reset below.
        if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
        {
            GameDisplayActions.DispatchHideClassicGameSceneAction();
            NavigateFromGame.NavigateToLobby(); 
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
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
        {
            GameDisplayActions.DispatchHideClassicGameSceneAction();
            NavigateFromGame.NavigateToLobby(); 
        }
        
        // The game is reset after navigation in every mode, and the method always returns true.
        PresenterUtils.ResetGame();
        return true;
    }

    public IEnumerator OnPrepare(Dictionary<string, object> context, Action<bool> onCompleteCallback)
    {
        // Nothing needs preparing, so the coroutine ends at once.
        yield break;
    }
    void Start()
    {
        // Registers this screen with the router under EndPoint() before any state wiring.
        Router.RegisterEndpoint(this);

        // The screen starts hidden, and the hide action also turns off the shared tint overlay.
        DisconnectionDisplayActions.DispatchHideDisconnectionAction();

        // Drops any subscriptions left from an earlier Start before new ones are made.
        _DisposableDisconnection.Dispose();
        _DisposableSession.Dispose();
        _DisposableNoInternet.Dispose();
        _DisposablePvtTableCreaterLeft.Dispose();
        _DisposablePvtTableFull.Dispose();
        _DisposableOnlineGameResume.Dispose();
        _DisposableInsufficient.Dispose();

        // The presenter lives on a child object, and every handler below calls into it.
        _DisconnectionScreenPresenter = GetComponentInChildren<DisconnectionScreenPresenter>();

        // Each of these seven subscriptions filters the store stream on one slice's IsStateChanged
        // flag and keeps its handle in the matching field.
        _DisposableDisconnection = LPUnidux.LPStore.Subject.Where((state) => state.DisconnectionState.IsStateChanged).Subscribe((state) => {
            _DisconnectionScreenPresenter.DisconnectionStateChangeHandler();
        });

        _DisposableSession = LPUnidux.LPStore.Subject.Where((state) => state.SessionTimedOutState.IsStateChanged).Subscribe((state) => {
            _DisconnectionScreenPresenter.SessionTimeoutStateHandler();
        });

        _DisposableNoInternet = LPUnidux.LPStore.Subject.Where((state) => state.NoInternetState.IsStateChanged).Subscribe((state) => {
            _DisconnectionScreenPresenter.NoInternetStateHandler();
        });

        _DisposablePvtTableCreaterLeft = LPUnidux.LPStore.Subject.Where((state) => state.PrivateTableCreatorLeftState.IsStateChanged).Subscribe((state) => {
            _DisconnectionScreenPresenter.PvtTableCreaterLeftHandler();
        });

        _DisposablePvtTableFull = LPUnidux.LPStore.Subject.Where((state) => state.PrivateTableFullState.IsStateChanged).Subscribe((state) => {
            _DisconnectionScreenPresenter.PrivateTableFullStateHandler();
        });

        _DisposableOnlineGameResume = LPUnidux.LPStore.Subject.Where((state) => state.OnlineGameResumeDisplayStatus.IsStateChanged).Subscribe((state) => {
            _DisconnectionScreenPresenter.OnlineGameResumeDisplayHandler();
        });

        _DisposableInsufficient = LPUnidux.LPStore.Subject.Where((state) => state.InsufficientState.IsStateChanged).Subscribe((state) => {
            _DisconnectionScreenPresenter.InsufficientDisplayHandler();
        });

        // When the header display changes, the presenter is relocalized to the current language.
        // This subscription and the ones after it are not stored in fields.
        LPUnidux.LPStore.Subject.Where((state) => state.HeaderDisplayState.IsStateChanged).Subscribe((state) => {
            var lang = _LocalisationManager.GetActiveLanguage();
            _DisconnectionScreenPresenter.Localize(lang);
        });
        LPUnidux.LPStore.Subject.Where((state) => state.LSTCBannerStatus.IsStateChanged).Subscribe((state) => {
            _DisconnectionScreenPresenter.LSTCDisplayHandler();
        });

        LPUnidux.LPStore.Subject.Where((state) => state.DisconnectionGenericOverlayState.IsStateChanged).Subscribe((state) => {
            _DisconnectionScreenPresenter.HandleTintOverlay();
        });

        LPUnidux.LPStore.Subject.Where((state) => state.fbDisconnectionStatus.IsStateChanged).Subscribe((state) =>
        {
            _DisconnectionScreenPresenter.FBDisconnectionDisplayHandler();
        });
        LPUnidux.LPStore.Subject.Where((state) => state.matchMakingDisconnection.IsStateChanged).Subscribe((state) =>
        {
            _DisconnectionScreenPresenter.MatchMakingDisconnectionDisplayHandler();
        });
        LPUnidux.LPStore.Subject.Where((state) => state.reconnectionTimeoutBannerState.IsStateChanged).Subscribe((state) =>
        {
            _DisconnectionScreenPresenter.ReconnectionPopupBannerDisplayHandler();
        });
        LPUnidux.LPStore.Subject.Where((state) => state.rematchDisconnection.IsStateChanged).Subscribe((state) =>
        {
            _DisconnectionScreenPresenter.RematchDisconnectionDisplayHandler();
        });
        LPUnidux.LPStore.Subject.Where((state) => state.ServerSideMessaging.IsStateChanged).Subscribe((state) =>
        {
            // Writes an error-level log line before the server messaging handler runs, alongside
            // the log lines in the action helper and the reducer.
            TeldaLio.MiviVo.Error("SSM STATE CHANGED->INVOKING HANDLER");
            _DisconnectionScreenPresenter.ServerMessagingHandler();
        });
    }
}
