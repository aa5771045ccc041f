/*
 * Drives the treasure-mode game screen. It registers with Router as the "treasure-game" endpoint
 * and answers navigation lifecycle calls by dispatching show and hide actions to the shared
 * LPStore. To start a game, it turns store state (mode, choice, player setup and room code) into a
 * GameMode and a PlayerSetupType, then hands them to a controller built by the injected factory. A
 * game starts either on resume or, for a private host, when the store reports a CREATE_PRIVATE
 * setup change in treasure mode. Later store changes for room creation and reconnection go to that
 * same controller.
 */
using System;
using Zenject;
using UnityEngine;
using static LPUnidux;
using System.Collections;
using TeldaLio;
using System.Collections.Generic;
using Unidux;
using UniRx;

public class TreasureGameInteractor : MonoBehaviour, INavigable
{
    /// <summary>
    /// Holds the controller from the most recent StartGameFromInteractor call and is null until a
    /// game has been started, which is why both teardown paths guard it with null checks.
    /// </summary>
    private IGameController GameController;
    [Inject]
    private GameControllerFactory _GameControllerFactory;

    /// <summary>
    /// Starts a game through nested callbacks: first initialize engines and player controllers,
    /// then prepare to show (passing the room code), then take control. The treasure scene is shown
    /// only when every step succeeds, and a failed prepare or take-control shows the no-internet
    /// popup instead. Each call replaces GameController with a new instance from the factory, and
    /// the loading action is dispatched before any controller work begins.
    /// </summary>
    private void StartGameFromInteractor( GameMode gm, PlayerSetupType pst, string roomCode = "")
    {
        // Analytics store the room code passed in and count one more game played in this session
        // before the game is even created.
        AnalyticsState.getInstance()._roomCode = roomCode;
        AnalyticsState.getInstance()._sessionGamesPlayed++;

        GameNetworkActions.DispatchGameLoadingAction(true);
        GameController = _GameControllerFactory.Create(gm, pst);
        GameController.InitializeEnginesAndPlayerControllers(() => {
            GameController.PrepareToShow((didShow, errorOnShow) => {
                if (didShow)
                {
                    GameController.TakeControl((didTakeControl) => {
                        if (didTakeControl)
                        {
                            TreasureGameDisplayActions.DispatchShowTreasureGameSceneAction();
                            Debug.Log("Game controller took control");
                        }
                        else
                        {
                            Debug.LogError("Game Controller failed to take control. No cleanup is implemented!");
                            NoInternetConnectionDisplayActions.DispatchShowAction();
                        }
                    });
                }
                else
                {
                    Debug.LogError("PrepareToShow returned false with error = " +  errorOnShow);
                    NoInternetConnectionDisplayActions.DispatchShowAction();
                }
            }, roomCode);
        });
        
    }

    /// <summary>
    /// The route name Router uses to find this screen; WrongCodeScreenInteractor registers
    /// "wrongcode" the same way.
    /// </summary>
    public string EndPoint()
    {
        return "treasure-game";
    }

    public bool HistoryEnabled()
    {
        return true;
    }

    public bool IsFullscreenAndOpaque()
    {
        return false;
    }

    /// <summary>
    /// No game is started here. Starting happens in OnResume or in the CREATE_PRIVATE subscription
    /// set up in Start.
    /// </summary>
    public void OnCreate(Dictionary<string, object> context)
    {
        Debug.Log("Treasure scene on Create called");
        TreasureGameDisplayActions.DispatchShowTreasureGameSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
    }

    public void OnResume(Dictionary<string, object> context)
    {
       
        InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
        // A private-table host's game is started by the PlayerSetupType subscription in Start, so
        // resuming in CREATE_PRIVATE setup does not start another one. Every other setup starts a
        // fresh game, and creates a fresh controller, on each resume.
        if (LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE)
        {
            Debug.Log("===Treasure Pvt Mode On Resume called===");
        }
        else
        {
            Debug.Log("Treasure scene on resume called");
            StartGameFromInteractor(GetGameMode(), GetPlayerSetupType(), GetRoomCode());
        }
    }

    /// <summary>
    /// Explicit interface implementation kept apart from Unity's own OnDestroy message further
    /// down. It hides the scene, the header overlays and the header itself, and stops auto-move and
    /// player VFX, but it leaves the controller's connection open.
    /// </summary>
    void INavigable.OnDestroy(Dictionary<string, object> context)
    {
        Debug.Log("===Treasure scene on Destroy called===");
        TreasureGameDisplayActions.DispatchHideTreasureGameSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
        InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
        GameController?.DisposeAutoMoveObservable();
        GameController?.DestroyActivePlayerVFX();
    }

    /// <summary>
    /// Pausing hides the scene and stops auto-move but keeps the controller, so a later OnResume
    /// outside CREATE_PRIVATE replaces it with a newly created one.
    /// </summary>
    public void OnPause(bool safeToHide, Dictionary<string, object> context)
    {
        Debug.Log("===Treasure scene on Pause called===");
        TreasureGameDisplayActions.DispatchHideTreasureGameSceneAction();
        GameController?.DisposeAutoMoveObservable();

    }

    /// <summary>
    /// Always returns true. Checks run in priority order. If a wrong-code or disconnection overlay
    /// is showing, it clears every error popup and the loading flag, tags analytics, hides the
    /// current mode's game scene, navigates to the lobby and resets the game. Otherwise, if the
    /// rules panel is open, only that panel closes. Otherwise the are-you-sure confirmation opens
    /// with its tint panel.
    /// </summary>
    bool INavigable.OnBackPressed(Dictionary<string, object> context)
    {
        Debug.Log("backpress called for treasure");
        if (LPStore.State.WrongCodeState.show || LPStore.State.DisconnectionState.show)
        {
            NavigateFromInGameHeader.NavigateToLobby();
            WrongCodeDisplayActions.DispatchHideWrongCodeAction();
            DisconnectionDisplayActions.DispatchHideDisconnectionAction();
            NoInternetConnectionDisplayActions.DispatchHideAction();
            SessionTimedOutDisplayActions.DispatchHideAction();
            OnlineGameResumeDisplayActions.Hide();
            PrivateTableCreatorLeftDisplayActions.DispatchHideAction();
            PrivateTableFullDisplayActions.DispatchHideAction();
            GameNetworkActions.DispatchGameLoadingAction(false);
            // Marks the coming lobby visit as originating from a disconnected game for analytics.
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_DISCONNECTED;
            // Each mode hides its own scene and navigates from its own screen, and SHORT shares
            // the classic scene and navigation. A mode outside these four, such as COMING_SOON,
            // gets neither, but the game is still reset below.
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
            else if(LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE)
            {
                TreasureGameDisplayActions.DispatchHideTreasureGameSceneAction();
                NavigateFromTreasureGame.NavigateToLobby();
            }
            else if(LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT )
            {
                GameDisplayActions.DispatchHideClassicGameSceneAction();
                NavigateFromGame.NavigateToLobby();
            }
            PresenterUtils.ResetGame();
        }
        else if (LPStore.State.RuleState.Show)
        {
            RuleScreenDisplayActions.DispatchHideRuleSceneAction();
        }
        else
        {
            InGameHeaderDisplayActions.DispatchShowInGameAreYouSureAction();
            InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
        }
       
        return true;
    }

    /// <summary>
    /// Nothing needs loading before this screen shows; the coroutine ends at once without invoking
    /// onCompleteCallback.
    /// </summary>
    public IEnumerator OnPrepare(Dictionary<string, object> context, Action<bool> onCompleteCallback)
    {
        yield break;
    }

    /// <summary>
    /// Registering in Awake makes the endpoint known to Router from the moment this component
    /// wakes, before Start subscribes to the store.
    /// </summary>
    private void Awake()
    {
        Router.RegisterEndpoint(this);
    }

    /// <summary>
    /// Unity teardown, distinct from the router's OnDestroy above. It closes the controller's
    /// connection and clears loading, disconnection, created-room-code and new-mode popup state. It
    /// then unregisters from Router, unloads unused assets and resets gameplay analytics.
    /// </summary>
    private void OnDestroy()
    {
        if (GameController != null)
        {
            GameController.DisposeAutoMoveObservable();
            GameController.CloseConnection();
        }
        TreasureGameDisplayActions.DispatchHideTreasureGameSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
        InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();
        GameNetworkActions.DispatchGameLoadingAction(false);
        DisconnectionDisplayActions.DispatchHideDisconnectionAction();
        NewRoomCodeActions.SetCreatedRoomCode(string.Empty);
        NewModePopupBulkControl.CloseAll();
        Router.UnregisterEndpoint(this);
        Resources.UnloadUnusedAssets();
        AnalyticsState.getInstance().ResetGameplayData();
    }
    /// <summary>
    /// Three store subscriptions, each tied to this component's lifetime through AddTo, filter on a
    /// sub-state's IsStateChanged flag. The first starts a private treasure game for a host. The
    /// second and third call straight into GameController, so they expect a game to have been
    /// started already when a room is created or a reconnect is flagged.
    /// </summary>
    private void Start()
    {
        LPStore.Subject.Where(state => state.PlayerSetupType.IsStateChanged)
                 .Subscribe(state => 
                 {
                     // PlayerSetupType is store-wide, so the mode check limits this to treasure
                     // mode; a CREATE_PRIVATE change while another mode is active starts nothing
                     // here.
                     if (state.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE && state.Mode.CurrentMode == ModesState.Modes.TREASURE)
                     {
                         AnalyticsState.getInstance()._isPrivateHost = true;
                         StartGameFromInteractor(GetGameMode(), GetPlayerSetupType(), GetRoomCode());
                         Debug.Log("====Create Room Called ====");
                     }
                 }).AddTo(this);
        LPStore.Subject.Where(state => state.Network.IsStateChanged)
                 .Subscribe(state => {
                     if (state.Network.IsRoomCreated && state.Mode.CurrentMode == ModesState.Modes.TREASURE) {
                         GameController.StartPrivateGame();
                         Debug.Log("====Room Created====");
                     }
                 }).AddTo(this);


        LPStore.Subject.Where(state => state.Network.IsStateChanged)
                 .Subscribe(state => {
                     if (state.Network.IsReconnect) {
                         Debug.Log("====Replace Player====");
                         GameController.ReplacePlayer();
                         // Clears the reconnect flag after replacing the player, so the next
                         // Network change does not replace the player again.
                         GameNetworkActions.DispatchReconnectAction(false);                         
                     }
                 }).AddTo(this);
                 
	    // The scene starts hidden and is shown later by OnCreate or by a controller that
	    // successfully takes control.
	    TreasureGameDisplayActions.DispatchHideTreasureGameSceneAction();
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
    private bool IsPrivateTableChoice() {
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
    /// Maps the store mode to an engine mode: CLASSIC to SIMPLE_LUDO_v1, CRICKET to
    /// CRICKET_LUDO_v1, TREASURE to TREASURE_LUDO_v1 and SHORT to SHORT_LUDO_v1. Anything else, for
    /// example COMING_SOON, gives NONE.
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
        else
        {
            return GameMode.NONE;
        }
    }
    private string GetRoomCode()
    {
        return LPStore.State.Choice.RoomCode;
    }
    /// <summary>
    /// Combines the choice with the setup type, and the first matching pair wins. For example,
    /// ONLINE_MULTIPLAYER with THREE_PLAYER gives ONLINE_3P. Private tables pair only with
    /// CREATE_PRIVATE or JOIN_PRIVATE, and the other choices pair only with a player count. So
    /// PRIVATE_TABLE with TWO_PLAYER, or LOCAL_MULTIPLAYER with JOIN_PRIVATE, falls through to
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
        } else if (IsPrivateTableChoice() && IsCreatePrivateSetupType()){
            return PlayerSetupType.PRIVATE_TABLE_CREATE;
        }else if (IsPrivateTableChoice() && IsJoinPrivateSetupType()){
            return PlayerSetupType.PRIVATE_TABLE_JOIN;
        }
        else
        {
            return PlayerSetupType.NONE;
        }
    }
}
