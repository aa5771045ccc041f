/*
 * Owns the app's single Unidux store for LPUIState as a singleton MonoBehaviour. Static properties
 * go through Instance and create the state, the store and the scene router lazily, each with a ??=
 * style assignment on first access. The store is built from LPState and the reducer array when
 * LPStore is first read. Dispatch, State and StoreObject all reach that same store. Unity's
 * per-frame Update hands the store its tick, so the object must be alive in the scene for the
 * store to advance.
 */
using System;
using UniRx;
using Unidux;

public class LPUnidux : SingletonMonoBehaviour<LPUnidux>, IStoreAccessor
{
    /// <summary>
    /// Stores all the data values which are used to maintain states of popups throughout the Experience and Choice Scene
    /// </summary>
    /// <returns>The current values of all the UI states in the form of a State Object</returns>
    private LPUIState _state;

    /// <summary>
    /// On first read _state is null, so a new LPUIState is created and stored; later reads reassign
    /// the same instance. This reads the field directly, while State reads through the store.
    /// </summary>
    public static LPUIState LPState
    {
        get => (Instance._state = Instance._state ?? new LPUIState());
    }

    /// <summary>
    /// Action Reducer
    /// </summary>
    /// <returns>The action to be performed on a particular reducer</returns>
    public static Unidux.IReducer[] Reducers
    {
        // Builds a new array of reducer instances on every read. LPStore reads it only when it
        // first creates the store, so a reducer for a new action must be added here before the
        // store is created.
        get
        {
            return new Unidux.IReducer[]
            {
                new SetGameMode.Reducer(),
                new SetPlayerSetupType.Reducer(),
                new SetGameChoice.Reducer(),
                new SetNetworkStates.Reducer(),
                new SetGameRule.Reducer(),
                new SetRoomCode.Reducer(),
                new ToggleClassicGameDisplay.Reducer(),
                new ToggleCricketGameDisplay.Reducer(),
                new ToggleGameSummaryDisplay.Reducer(),
                new ToggleHeaderDisplay.Reducer(),
                new ToggleInGameHeaderDisplay.Reducer(),
                new ToggleInGameHeaderOptionsDisplay.Reducer(),
                new ToggleInGameAreYouSurePanelDisplay.Reducer(),
                new ToggleModeClickThreshold.Reducer(),
                new QATestingSessionId.Reducer(),
                new SetJoinButtonStatus.Reducer(),
                new SetCreatedRoomCode.Reducer(),
                new ToggleGameSound.Reducer(),
                new SetJoinedPlayersCount.Reducer(),
                new DisconnectionDisplay.Reducer(),
                new SessionTimedOutDisplay.Reducer(),
                new ShowProgress.Reducer(),
                new WrongCodeDisplay.Reducer(),
                new LocalPopupDisplay.Reducer(),
                new VsComputerPopupDisplay.Reducer(),
                new OnlinePopupDisplay.Reducer(),
                new PrivatePopupDisplay.Reducer(),
                new PrivateEnterCodePopupDisplay.Reducer(),
                new PrivateTableFullDisplay.Reducer(),
                new ShowRuleContextual.Reducer(),
                new ModeDisplayAction.Reducer(),
                new ChoiceDisplayAction.Reducer(),
                new PrivateTableCreatorLeftDisplay.Reducer(),
                new ToggleTreasureGameDisplay.Reducer(),
                new SetShouldGameResume.Reducer(),
                new SetShouldOnlineGameResume.Reducer(),
                new ResumePopupDisplay.Reducer(),
                new NoInternetConnectionDisplay.Reducer(),
                new OnlineGameResumeDisplay.Reducer(),
                new SetIsAutoPlayOn.Reducer(),
                new UpdateCoinHud.Reducer(),
                new BetAmountAction.Reducer(),
                new InsufficientDisplay.Reducer(),
                new FreeCoinPanelDisplay.Reducer(),
                new RewardCoinPanelDisplay.Reducer(),
                new LanguageSelectReducer.Reducer(),
                new BettingPopupDisplay.Reducer(),
                new AudioChatToggler.Reducer(),
                new LSTCBannerDisplay.Reducer(),
                new TogglePermissionAudioChat.Reducer(),
                new ProfilePanelDisplay.Reducer(),
                new PopUpTintPanelDisplay.Reducer(),
                new ToggleTintOverlayStatusForLoadingScene.Reducer(),
                new ShowAbuseConfirmReport.Reducer(),
                new ShowAbuseReport.Reducer(),
                new NewChoiceDisplayAction.Reducer(),
                new NewSetGameChoice.Reducer(),
                new NewSetGameMode.Reducer(),
                new NewModeDisplay.Reducer(),
                new ShowFbLoginScreen.Reducer(),
                new NewPrivatePopupDisplay.Reducer(),
                new NewPrivateEnterCodePopupDisplay.Reducer(),
                new NewResumePopupDisplay.Reducer(),
                new NewSetShouldGameResume.Reducer(),
                new NewSetShouldOnlineGameResume.Reducer(),
                new NewSetIsAutoPlayOn.Reducer(),
                new NewSetCreatedRoomCode.Reducer(),
                new NewSetRoomCode.Reducer(),
                new NewSetJoinedPlayersCount.Reducer(),
                new NewSetJoinButtonStatus.Reducer(),
                new NewSetPlayerSetupType.Reducer(),
                new NewBetAmountAction.Reducer(),
                new FbDisconnectionPopUpDisplay.Reducer(),
                new SetBarPercentageForFbLogin.Reducer(),
                new ShowFbLoginSceneBar.Reducer(),
                new ToggleReconnectionStatus.Reducer(),
                new ExitGamePopupDisplay.Reducer(),
                new GameSummaryPulseEffectDisplay.Reducer(),
                new OnlineMatcmakingStateDisplay.Reducer(),
                new OnlineMatchmakingCompletedStateDisplay.Reducer(),
                new IntroSceneAction.Reducer(),
                new MatchMakingDisconnectionPopUpDisplay.Reducer(),
                new LoadingSceneTintStateDisplay.Reducer(),
                new HeaderTintPanelDisplay.Reducer(),
                new ReconnectionTimeoutBannerDisplay.Reducer(),
                new SetSoftLoaderState.Reducer(),
                new WebSocketStatusUpdate.Reducer(),
                new SetSoftLoaderLoadingBarState.Reducer(),
                new SharePopUp.Reducer(),
                new RematchStateDisplay.Reducer(),
                new RematchPanelDisplay.Reducer(),
                new RematchWsCleanup.Reducer(),
                new RematchMatchFound.Reducer(),
                new RematchDisconnectionPopUpDisplay.Reducer(),
                new RematchStateDisplayer.Reducer(),
                new PlayerAudioChatStatus.Reducer(),
                new ToggleShortLudoGameDisplay.Reducer(),
                new ClassicOrShort.Reducer(),
                new ToggleGameSfx.Reducer(),
                new OnlineParticipantFoundDisplay.Reducer(),
                new ShowForceUpdatePopup.Reducer(),
                new ServerMessagingPopupDisplay.Reducer()
            };
        }
    }

    private Unidux.Store<LPUIState> _store;

    public static Unidux.Store<LPUIState> LPStore
    {
        // On first access this creates the store from LPState, which itself may be created at that
        // moment, and from Reducers. After that the cached store is returned, so the reducer list
        // is fixed for the store's lifetime.
        get => (Instance._store = Instance._store ?? new Unidux.Store<LPUIState>(LPState, Reducers));
    }

    public static LPUIState State
    {
        // Going through LPStore means reading State also creates the store if it does not exist
        // yet.
        get => LPStore.State;
    }

    public static object Dispatch<TAction>(TAction action)
    {
        // Passes the action straight to the store and returns whatever the store's Dispatch
        // returns, typed as object.
        return LPStore.Dispatch(action);
    }

    
    SceneNavigationManager _router;

    public static SceneNavigationManager Router
    {
        // Caches the result of SceneNavigationManager.getInstance() on first access, so later
        // reads skip that call.
        get => (Instance._router = Instance._router ?? SceneNavigationManager.getInstance());
    }

    void Update()
    {
        // Runs once per frame and gives the store its update tick; it also forces the store to be
        // created if no earlier code touched it.
        LPStore.Update();
    }

    public IStoreObject StoreObject
    {
        // Implements IStoreAccessor by returning the same lazily created store that LPStore
        // returns.
        get { return LPStore; }
    }
    
    ReplaySubject<LPUIState> _subject;
    
}
