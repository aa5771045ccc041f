/*
 * Acts as the "game" router endpoint and turns store state into a running game. On resume, the
 * current mode, choice and player setup are mapped to a GameMode and PlayerSetupType. A controller
 * from the factory is then driven through initialize, PrepareToShow and TakeControl callbacks
 * before the scene is shown and a rematch controller is set up. Store subscriptions made in Awake
 * start private-room games, start the private game once a room exists, replace players on
 * reconnect, and close the connection on rematch cleanup. All of these share the GameController
 * field. Back press and both destroy paths dispatch hide actions and return to the lobby.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static LPUnidux;
using TeldaLio;
using UniRx;
using UnityEngine;
using Zenject;

public class GameInteractor : MonoBehaviour, INavigable

{
    /// <summary>
    /// Null until the first start. Each StartGameFromInteractor replaces it, and the store
    /// subscriptions and teardown code read it.
    /// </summary>
    private IGameController GameController;

    [Inject]
    private GameControllerFactory _GameControllerFactory;

    /// <summary>
    /// Assigned after TakeControl finishes and also in the autoplay branch, so the latest
    /// assignment wins.
    /// </summary>
    private IRematchController RematchController;

    [Inject]
    private RematchControllerFactory _RematchControllerfactory;

    /// <summary>
    /// The previous controller's connection is closed before the field is overwritten, so it is not
    /// left open. roomCode defaults to empty and is passed on to PrepareToShow.
    /// </summary>
    void StartGameFromInteractor(GameMode gm, PlayerSetupType pst, string roomCode = "") 
    {
        if (GameController != null)
        {
            GameController.CloseConnection();
        }
        
        AnalyticsState.getInstance()._roomCode = roomCode;
        // Incremented on every start, including restarts triggered by subscriptions.
        AnalyticsState.getInstance()._sessionGamesPlayed++;
        NewRoomCodeActions.SetCreatedRoomCode(" ");

        // The loading indicator is dispatched only for a non-rematch start.
        if (!LPStore.State.rematchState.isRematch){
            GameNetworkActions.DispatchGameLoadingAction(true);
        }
        
        
        GameController = _GameControllerFactory.Create(gm, pst);
        
        // Each step runs inside the previous step's callback, so the classic scene is shown only
        // after initialization, PrepareToShow and TakeControl have all reported success. A false
        // result from PrepareToShow or TakeControl dispatches the no-internet popup instead.
        GameController.InitializeEnginesAndPlayerControllers(() => {

            GameController.PrepareToShow((didShow, errorOnShow) => {
                if (didShow) {
                    GameController.TakeControl((didTakeControl) => {
                        if (didTakeControl) {
                            GameDisplayActions.DispatchShowClassicGameSceneAction();
                            Debug.Log("Game controller took control");
                        }
                        else {
                            Debug.LogError("Game Controller failed to take control. No cleanup is implemented!");
                            NoInternetConnectionDisplayActions.DispatchShowAction();
                        }

                        // Runs whether or not TakeControl succeeded.
                        RematchController = _RematchControllerfactory.Create();
                        RematchController.InitializeRematchControllers(()=> {
                            Debug.LogError("rematch controllers created");
                        });

                        RematchController.Register();

                    });
                }
                else {
                    Debug.LogError("PrepareToShow returned false with error = " + errorOnShow);
                    NoInternetConnectionDisplayActions.DispatchShowAction();
                }
            }, roomCode);
            
            // Sits in the initialization callback but outside the PrepareToShow callback, so it
            // does not depend on PrepareToShow succeeding.
            if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            {
                RematchController = _RematchControllerfactory.Create();
                RematchController.InitializeRematchControllers(() => {
                    Debug.LogError("rematch controllers created");
                });

                RematchController.Register();
            }
           
           

        });
    }

    public string EndPoint() { return "game"; }
    public bool HistoryEnabled() { return true; }
    public bool IsFullscreenAndOpaque() { return false; }

    /// <summary>
    /// Only shows the scene and hides the header options. The game itself is started from OnResume.
    /// </summary>
    public void OnCreate(Dictionary<string, object> context)
    {
        Debug.Log("Classic scene on Create called");
        GameDisplayActions.DispatchShowClassicGameSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();

    }

    /// <summary>
    /// The header is shown when the context has no should_show_header key or when the key converts
    /// to true. For example, a value of "false" goes through Convert.ToBoolean to false, and the
    /// header stays as it was.
    /// </summary>
    public void OnResume(Dictionary<string, object> context)
    {
        if (context.ContainsKey("should_show_header"))
        {
            bool shouldOpenHeader = Convert.ToBoolean(context["should_show_header"]);
            if (shouldOpenHeader)
            {
                InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
            }
        }
        else
        {
            InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
        }
        InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();

        // Every resume resets the rematch state to none before any new game starts.
        RematchActionDispatcher.SetRematchState(RematchState.states.rematch_none);

        // In a CREATE_PRIVATE setup nothing starts here. The PlayerSetupType subscription in Awake
        // starts that game instead.
        if(LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE )
        {
            Debug.Log("===Classic Pvt Mode On Resume called===");
        }
        else
        {
            Debug.Log("Classic scene on resume called");
            var firstTime = TeldaLio.PersistentDB.getInstance().Get<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, false, true);
            // If the first matchmaking flow has not been completed and no online resume is
            // pending, the start is handed to Utilities.StartAndEndTimerActions together with a
            // loading dispatch and AudioHandler.WAITING_CLIP_DURATION. Otherwise the game starts
            // at once.
            if (firstTime == false  && !LPState.GameResumeAndAutoPlayState.ShouldOnlineResume)
            {
                Utilities.StartAndEndTimerActions(
                () => { GameNetworkActions.DispatchGameLoadingAction(true); },
                () => {
                    AudioHandler.GetInstance().StopMusic();
                    StartGameFromInteractor(GetGameMode(), GetPlayerSetupType(), GetRoomCode());
                },
                AudioHandler.WAITING_CLIP_DURATION);
            }
            else
            {
                StartGameFromInteractor(GetGameMode(), GetPlayerSetupType(), GetRoomCode());
            }
        }
    }

    /// <summary>
    /// Explicit INavigable member, separate from Unity's OnDestroy below. It hides the scene,
    /// header and in-game panels, stops auto-move and player VFX, and leaves the controller's
    /// connection untouched.
    /// </summary>
    void INavigable.OnDestroy(Dictionary<string, object> context)
    {
        Debug.Log("===Classic scene on Destroy called===");
        
        GameDisplayActions.DispatchHideClassicGameSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
        InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
        GameController?.DisposeAutoMoveObservable();
        GameController?.DestroyActivePlayerVFX();
        AudioHandler.GetInstance().StopMusic();

        
    }

    
    /// <summary>
    /// Unlike the navigation destroy, this leaves the header and the in-game panels as they are.
    /// </summary>
    public void OnPause(bool safeToHide, Dictionary<string, object> context) {
        Debug.Log("===Classic scene on Pause called===");

        GameDisplayActions.DispatchHideClassicGameSceneAction();
        GameController?.DisposeAutoMoveObservable();
        AudioHandler.GetInstance().StopMusic();

    }

    /// <summary>
    /// Always returns true, so the press is consumed in every branch. The checks run in order. If
    /// the first matchmaking flow is not done, or the matchmaker is running, nothing happens. If a
    /// wrong-code or disconnection popup is shown, every popup is closed and the game returns to
    /// the lobby. If the rules are shown, they are hidden. Otherwise the are-you-sure panel opens.
    /// </summary>
    bool INavigable.OnBackPressed(Dictionary<string, object> context) {

        var firstTime = TeldaLio.PersistentDB.getInstance().Get<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, false, true);
        if (firstTime == false)
        {
            return true;
        }

        if (LPStore.State.onlineModeLoaderState.matchMakerState == OnlineModeLoaderState.MatchMakerStates.Running)
        {
            return true;
        }    
        else
        {
          Debug.Log("backpress called for classic");
          
          if(LPStore.State.WrongCodeState.show || LPStore.State.DisconnectionState.show)
          {
                // The header lobby navigation and popup hides run first. The mode-specific hide
                // and navigation follow, then ResetGame.
                NavigateFromInGameHeader.NavigateToLobby();
                WrongCodeDisplayActions.DispatchHideWrongCodeAction();
                DisconnectionDisplayActions.DispatchHideDisconnectionAction();
                NoInternetConnectionDisplayActions.DispatchHideAction();
                SessionTimedOutDisplayActions.DispatchHideAction();
                OnlineGameResumeDisplayActions.Hide();
                PrivateTableCreatorLeftDisplayActions.DispatchHideAction();
                PrivateTableFullDisplayActions.DispatchHideAction();
                GameNetworkActions.DispatchGameLoadingAction(false);
                AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_DISCONNECTED;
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
                    ShortLudoGameDisplayActions.DispatchHideShortLudoGameSceneAction();
                    NavigateFromShortLudoGame.NavigateToLobby();
                }
                PresenterUtils.ResetGame();

            }

          else if(LPStore.State.RuleState.Show)
          {
                RuleScreenDisplayActions.DispatchHideRuleSceneAction();
          }
          else
          {
                InGameHeaderDisplayActions.DispatchHideAbuseReportAction();
                InGameHeaderDisplayActions.DispatchHideAbuseReportConfirmAction();
                InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
                InGameHeaderDisplayActions.DispatchShowInGameAreYouSureAction();
                InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
            }
           
        }
        
        return true;
    }

    /// <summary>
    /// Finishes immediately and never calls onCompleteCallback.
    /// </summary>
    public IEnumerator OnPrepare(Dictionary<string, object> context, Action<bool> onCompleteCallback) { yield break; }

    //Unity Scene Loading cycle
    private void Awake() {
        
        // AddTo(this) ties each subscription below to this component, so UniRx disposes them when
        // it is destroyed.
        LPUnidux.Router.RegisterEndpoint(this);
        LPStore.Subject.Where(state => state.PlayerSetupType.IsStateChanged).Subscribe(state => {
            // As host of a private table in CLASSIC mode, a change of player setup starts the
            // game, and that start creates the controller used when the room is reported.
            if (state.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE)
            {
                if (state.Mode.CurrentMode == ModesState.Modes.CLASSIC)
                {
                    AnalyticsState.getInstance()._isPrivateHost = true;
                    StartGameFromInteractor(GetGameMode(), GetPlayerSetupType(), GetRoomCode());
                    Debug.Log("====Create Room Called ====");
                }
            }
        }).AddTo(this);

        LPStore.Subject.Where(state => state.Network.IsStateChanged).Subscribe(state => {

            // Calls StartPrivateGame on the controller created by an earlier start.
            if (state.Network.IsRoomCreated == true)
            {
                if (state.Mode.CurrentMode == ModesState.Modes.CLASSIC)
                {
                    GameController.StartPrivateGame();
                    Debug.Log("====Room Created====");
                }
            }
        }).AddTo(this);

        LPStore.Subject.Where(state => state.Network.IsStateChanged).Subscribe(state => {

            if (state.Network.IsReconnect == true)
            {
                // The reconnect flag is cleared before the player is replaced. That dispatch emits
                // another Network change, but IsReconnect is then false, so this handler does not
                // run again.
                GameNetworkActions.DispatchReconnectAction(false);
                Debug.Log("====Replace Player====");
                if (GameController != null)
                {
                    GameController.ReplacePlayer();
                }
            }
        }).AddTo(this);

        LPStore.Subject.Where(state => state.Network.IsStateChanged).Subscribe(state => {

            if (state.Network.IsDisposeLoading == true)
            {
                if (GameController != null)
                {
                }
            }
        }).AddTo(this);

        LPStore.Subject.Where(state => state.rematchState.IsStateChanged).Subscribe(state => {

            // Reads LPStore.State rather than the emitted state.
            if(LPStore.State.rematchState.wsCleanup)
            GameController.CloseConnection();

        }).AddTo(this);
    }

    /// <summary>
    /// Unity teardown. The connection is closed only while Choice.show is set. The disconnection
    /// popup is hidden only when the "tnc_accepted" key exists. Loading, the created room code and
    /// new-mode popups are cleared, then the endpoint is unregistered and unused assets are
    /// unloaded.
    /// </summary>
    private void OnDestroy() {

        if (GameController != null)
        {
            GameController.DisposeAutoMoveObservable();
            if(LPStore.State.Choice.show)
            {
                GameController.CloseConnection();
            }
        }    

        GameDisplayActions.DispatchHideClassicGameSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
        InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();

        if (TeldaLio.PersistentDB.getInstance().Has("tnc_accepted", true))
        {
            DisconnectionDisplayActions.DispatchHideDisconnectionAction();
        }

        GameNetworkActions.DispatchGameLoadingAction(false);
        NewRoomCodeActions.SetCreatedRoomCode(String.Empty);
        NewModePopupBulkControl.CloseAll();
        LPUnidux.Router.UnregisterEndpoint(this);
        Resources.UnloadUnusedAssets();
    }

    void Start()
    {
        // Start runs after Awake, so the scene stays hidden until the router calls OnCreate or
        // OnResume.
        GameDisplayActions.DispatchHideClassicGameSceneAction();
    }

    private bool IsLocalMultiplayerChoice()
    {
        return LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.LOCAL_MULTIPLAYER;
    }

    private bool IsOnlineMultiplayerChoice()
    {
        return LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER;
    }

    private bool IsVsComputerChoice()
    {
        return LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.VS_COMPUTER;
    }

    private bool IsPrivateTableChoice()
    {
        return LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE;
    }

    private bool Is2PPlayerSetupType()
    {
        return LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.TWO_PLAYER;
    }

    private bool Is3PPlayerSetupType()
    {
        return LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.THREE_PLAYER;
    }

    private bool Is4PPlayerSetupType()
    {
        return LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER;
    }

    private bool IsCreatePrivateSetupType()
    {
        return LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE;
    }

    private bool IsJoinPrivateSetupType()
    {
        return LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.JOIN_PRIVATE;
    }

    /// <summary>
    /// Any mode other than the four listed, including NONE, yields GameMode.NONE.
    /// </summary>
    private GameMode GetGameMode()
    {
        if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
        {
            return GameMode.SIMPLE_LUDO_v1;
        }
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET)
        {
            return GameMode.CRICKET_LUDO_v1;
        }
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE)
        {
            return GameMode.TREASURE_LUDO_v1;
        }
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
        {
            return GameMode.SHORT_LUDO_v1;
        }
         return GameMode.NONE;
    }

    private String GetRoomCode()
    {
        return LPStore.State.Choice.RoomCode;
    }

    /// <summary>
    /// Combines Choice with PlayerSetupType. For example, ONLINE_MULTIPLAYER with FOUR_PLAYER gives
    /// ONLINE_4P. Combinations not listed, such as PRIVATE_TABLE with TWO_PLAYER, fall through to
    /// NONE.
    /// </summary>
    private PlayerSetupType GetPlayerSetupType()
    {
        if (IsLocalMultiplayerChoice() && Is2PPlayerSetupType())
        {
            return PlayerSetupType.HOTSEAT_2P;
        }
        else if (IsLocalMultiplayerChoice() && Is3PPlayerSetupType())
        {
            return PlayerSetupType.HOTSEAT_3P;
        }
        else if (IsLocalMultiplayerChoice() && Is4PPlayerSetupType())
        {
            return PlayerSetupType.HOTSEAT_4P;
        }
        else if (IsOnlineMultiplayerChoice() && Is2PPlayerSetupType())
        {
            return PlayerSetupType.ONLINE_2P;
        }
        else if (IsOnlineMultiplayerChoice() && Is4PPlayerSetupType())
        {
            return PlayerSetupType.ONLINE_4P;
        }
        else if (IsOnlineMultiplayerChoice() && Is3PPlayerSetupType())
        {
            return PlayerSetupType.ONLINE_3P;
        }
        else if (IsVsComputerChoice() && Is2PPlayerSetupType())
        {
            return PlayerSetupType.VS_COMPUTER_2P;
        }
        else if (IsVsComputerChoice() && Is3PPlayerSetupType())
        {
            return PlayerSetupType.VS_COMPUTER_3P;
        }
        else if (IsVsComputerChoice() && Is4PPlayerSetupType())
        {
            return PlayerSetupType.VS_COMPUTER_4P;
        }
        else if (IsPrivateTableChoice() && IsCreatePrivateSetupType())
        {
            return PlayerSetupType.PRIVATE_TABLE_CREATE;
        }
        else if (IsPrivateTableChoice() && IsJoinPrivateSetupType())
        {
            return PlayerSetupType.PRIVATE_TABLE_JOIN;
        }
        else
        {
            return PlayerSetupType.NONE;
        }
    }

}
