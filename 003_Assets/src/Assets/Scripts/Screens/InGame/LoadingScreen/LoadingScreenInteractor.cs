/*
 * Serves as the "loading" router endpoint and forwards store changes to LoadingScreenPresenter.
 * Create and resume set the game-loading flag when any of the four experience-engine displays is
 * showing. Pause, destroy and back press clear that flag, and pause and destroy also dispose the
 * presenter's matchmaking timers. Start looks up the presenter, registers the endpoint and
 * subscribes to network, choice, matchmaking-loader, header, tint and participant changes, each
 * calling presenter methods. The network handler chooses between the new online-mode loader and
 * the plain one, based on choice, resume flag and matchmaker state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaLio;
using MMRemote;
using UniRx;
using UnityEngine;
using Zenject;

public class LoadingScreenInteractor : MonoBehaviour, INavigable {
    [Inject]
    private RLocalizationManager _LocalizationManager;
    /// <summary>
    /// These handles start as empty disposables, so Start can dispose them before reassigning them.
    /// </summary>
    private IDisposable _DisposableNetwork = UniRx.Disposable.Empty;
    private IDisposable _DisposableChoicePrivate = UniRx.Disposable.Empty;
    private IDisposable _DisposableChoice = UniRx.Disposable.Empty;
    private LoadingScreenPresenter _LoadingScreenPresenter;
    #region Navigable interface
    public string EndPoint() {
        return "loading";
    }
    public bool HistoryEnabled() {
        return true;
    }
    public bool IsFullscreenAndOpaque() {
        return true;
    }

    public void OnCreate(Dictionary<string, object> context) {
        // For example, if only the cricket engine is showing, the flag is set true. If none is
        // showing, nothing is dispatched and the flag keeps its earlier value.
        if (LPUnidux.LPStore.State.ClassicExperienceEngineDisplayState.show ||
            LPUnidux.LPStore.State.CricketExperienceEngineDisplayState.show ||
            LPUnidux.LPStore.State.TreasureExperienceEngineDisplayState.show ||
            LPUnidux.LPStore.State.ShortLudoExperienceEngineDisplayState.show) {
            GameNetworkActions.DispatchGameLoadingAction(true);
        }
    }

    public void OnResume(Dictionary<string, object> context) {
        if (LPUnidux.LPStore.State.ClassicExperienceEngineDisplayState.show ||
            LPUnidux.LPStore.State.CricketExperienceEngineDisplayState.show ||
            LPUnidux.LPStore.State.TreasureExperienceEngineDisplayState.show ||
            LPUnidux.LPStore.State.ShortLudoExperienceEngineDisplayState.show) {
            GameNetworkActions.DispatchGameLoadingAction(true);
        }
    }

    void INavigable.OnDestroy(Dictionary<string, object> context) {
        // Needs Start to have run first, because the presenter is looked up there.
        _LoadingScreenPresenter.MatchMakingSeconds.Dispose();
        _LoadingScreenPresenter.MatchMakingVoiceOverDisosable.Dispose();
        GameNetworkActions.DispatchGameLoadingAction(false);
    }



    public void OnPause(bool safeToHide, Dictionary<string, object> context) {
        _LoadingScreenPresenter.MatchMakingSeconds.Dispose();
        _LoadingScreenPresenter.MatchMakingVoiceOverDisosable.Dispose();
        // Only OnPause also disposes PostMatchMakingMoVeToNextScreenDelay; OnDestroy leaves it
        // alone.
        _LoadingScreenPresenter.PostMatchMakingMoVeToNextScreenDelay.Dispose();
        GameNetworkActions.DispatchGameLoadingAction(false);
    }

    /// <summary>
    /// Back press only clears the loading flag; the timers are left running.
    /// </summary>
    public bool OnBackPressed(Dictionary<string, object> context) {
        GameNetworkActions.DispatchGameLoadingAction(false);
        return true;
    }

    public IEnumerator OnPrepare(Dictionary<string, object> context, System.Action<bool> onCompleteCallback) {
        throw new NotSupportedException();
    }
    #endregion

    private void Start() {
        _LoadingScreenPresenter = GetComponentInChildren<LoadingScreenPresenter>();
        // The loading tint starts hidden, and the helper hides the header tint with it.
        LoadingScreenOnlineModeActions.DispatchHideLoadingSceneTintAction();
        LPUnidux.Router.RegisterEndpoint(this);
        // Disposing the initial empty values does nothing. These calls only end earlier
        // subscriptions before the fields are reassigned.
        _DisposableNetwork.Dispose();
        _DisposableChoicePrivate.Dispose();
        _DisposableChoice.Dispose();
        GameNetworkActions.DispatchGameLoadingAction(false);

        _DisposableNetwork = LPUnidux.LPStore.Subject
            .Where(state => state.Network.IsStateChanged)
            .Subscribe(state => {
                //Only display when from online mode
                if (LPUnidux.LPStore.State.Choice.CurrentChoice ==  ChoiceState.Choices.ONLINE_MULTIPLAYER && !LPUnidux.LPState.GameResumeAndAutoPlayState.ShouldOnlineResume) {
                   // Reached only for online multiplayer when no online resume is pending. Stopped
                   // or NotShowing turns on the new online loader before updating. Any other
                   // matcher state, such as Running, updates first and then turns the new loader
                   // off.
                   if (LPUnidux.LPStore.State.onlineModeLoaderState.matchMakerState == OnlineModeLoaderState.MatchMakerStates.Stopped ||
                       LPUnidux.LPStore.State.onlineModeLoaderState.matchMakerState == OnlineModeLoaderState.MatchMakerStates.NotShowing) {
                        _LoadingScreenPresenter.HandleNewOnlineMode(true);
                    _LoadingScreenPresenter.UpdateOnNetworkStateChange();
                    // Inside this branch the state is Stopped or NotShowing, so only Stopped with
                    // a loading game scene dispatches Running. For example, Stopped plus
                    // IsGameSceneLoading moves the matcher to Running, while NotShowing does not.
                    if (LPUnidux.LPStore.State.Network.IsGameSceneLoading && LPUnidux.LPStore.State.onlineModeLoaderState.matchMakerState != OnlineModeLoaderState.MatchMakerStates.NotShowing) {
                        LoadingScreenOnlineModeActions.DispatchMatchMakingInProgress();
                    }
                   }
                   else {
                    _LoadingScreenPresenter.UpdateOnNetworkStateChange();
                    _LoadingScreenPresenter.HandleNewOnlineMode(false);
                   }
                }
                else {
                    _LoadingScreenPresenter.UpdateOnNetworkStateChange();
                    _LoadingScreenPresenter.HandleNewOnlineMode(false);
                }
            });
        //Private Choice loader state
        _DisposableChoicePrivate = LPUnidux.LPStore.Subject
            .Where(state => state.Choice.IsStateChanged)
            .Subscribe(state => { 
                
                // Both choice handlers fire on each Choice change, one for the private loader and
                // one for the public loader.
                _LoadingScreenPresenter.PrivateChoiceStateChange();
                
            });
        //Public choice loader state
        _DisposableChoice = LPUnidux.LPStore.Subject
            .Where(state => state.Choice.IsStateChanged)
            .Subscribe(state => { 
                
                _LoadingScreenPresenter.NonPrivateChoiceStateChange();
                
                
            });
        _DisposableChoice = LPUnidux.LPStore.Subject
            .Where(state => state.Choice.IsStateChanged)
            .Subscribe(state => { 
                
                
                
            });
        _DisposableChoice = LPUnidux.LPStore.Subject
            .Where(state => state.onlineModeLoaderState.IsStateChanged)
            .Subscribe(state => { 
                
                // Reacts to matcher state changes, which LoadingScreenOnlineModeActions
                // dispatches.
                _LoadingScreenPresenter.HandleOnlineMatchMaking();
                
                
            });
        LPUnidux.LPStore.Subject
            .Where(state => state.HeaderDisplayState.IsStateChanged)
            .Subscribe(state => {
               var displayLanguage = _LocalizationManager.GetActiveLanguage();
                    // Relocalizes to the active language on header display changes.
                    _LoadingScreenPresenter.Localize(displayLanguage);
            });
        LPUnidux.LPStore.Subject
            .Where((state) => state.LoadingSceneTint.IsStateChanged)
            .Subscribe((state) =>
            {
                // Applies the LoadingSceneTint show flag set by the tint actions.
                _LoadingScreenPresenter.DisplayTintActions();
            });
        LPUnidux.LPStore.Subject
            .Where((state) => state.OnlineMatchMakingParticipantFoundDisplay.IsStateChanged)
            .Subscribe((state) =>
            {
                // Reads the id and name back from the store state that
                // OnlineParticipantFoundDisplay's reducer wrote.
                _LoadingScreenPresenter.UpdateParticipantInfo(state.OnlineMatchMakingParticipantFoundDisplay.participantAddedId, state.OnlineMatchMakingParticipantFoundDisplay.name);
            });
    }
}
