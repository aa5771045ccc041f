/*
 * Runs the short Ludo game screen as a Router endpoint named "short-ludo-game", driven by Router
 * lifecycle callbacks and LPStore subscriptions. When a game starts, it reads the mode, choice and
 * player setup from the store and maps them to a GameMode and a PlayerSetupType. It then asks the
 * injected factory for a game controller and steps it through initialize, prepare-to-show and
 * take-control, each step running in the previous one's callback. After that it creates and
 * registers a rematch controller. The single GameController field is shared by the lifecycle
 * callbacks, back handling and store subscriptions. Each of these checks it for null or acts on
 * whichever controller the latest start created.
 */
using System.Collections.Generic;
using static LPUnidux;
using TeldaLio;
using UniRx;
using Unidux;
using UnityEngine;
using Zenject;
using UnityEngine.SceneManagement;

/** This class handles the communication between the Ludo game engine and the                                                                                                                                      
 *. The Interactor subscribes to the LPStore and gets  notified whenever the LPState changes. 
 * The Interactor is responsible for the following: 
 * 
 * * Starting the appropriate game 
 * * Other basic functionality like closing and pausing the game 
 * * Implement the INavigable interface which allows it to get navigated to and perform basic operations
 * like listening for back button presses during the ludo game.
 */
public partial class ShortLudoGameInteractor : MonoBehaviour, INavigable
{
    /// <summary>
    /// Null until the first start and replaced on every start, so most callers check it for null
    /// before use.
    /// </summary>
    private IGameController GameController;
    /// <summary>
    /// Overwritten each time a rematch controller is created, so it holds only the most recent one.
    /// </summary>
    private IRematchController RematchController;
    
    /// <summary>
    /// Injected by Zenject; StartGameFromInteractor calls Create(gm, pst) on it to build a
    /// controller for the chosen mode and setup.
    /// </summary>
    [Inject]
    private GameControllerFactory _GameControllerFactory;
    [Inject]
    private RematchControllerFactory _RematchControllerfactory;

    /// <summary>
    /// Starts a game by building a new controller and chaining its setup through callbacks. Callers
    /// pass values read from the store through GetGameMode, GetPlayerSetupType and GetRoomCode.
    /// </summary>
    private void StartGameFromInteractor(GameMode gm,PlayerSetupType pst,string roomCode="")
    {
        
        // Closes the previous controller's connection before the field is replaced, so a restart
        // does not leave the old connection open.
        if (GameController != null)
        {
            GameController.CloseConnection();
        }
        AnalyticsState.getInstance()._roomCode = roomCode;
        // Each call counts as one game played this session, including restarts from OnResume or
        // the private-create subscription.
        AnalyticsState.getInstance()._sessionGamesPlayed ++;
        NewRoomCodeActions.SetCreatedRoomCode(" ");
        // During a rematch the loading indicator is not shown again.
        if (!LPUnidux.LPStore.State.rematchState.isRematch)
            GameNetworkActions.DispatchGameLoadingAction(true);
        GameController = _GameControllerFactory.Create(gm, pst);
        // Preparing to show waits for initialization to finish, and taking control waits for a
        // successful prepare. The room code goes to PrepareToShow.
        GameController.InitializeEnginesAndPlayerControllers(() =>
        {
            GameController.PrepareToShow((bool didShow, string errorOnShow) =>
            {
                if (didShow == true)
                {
                    GameController.TakeControl((bool didTakeControl) =>
                    {
                        // On success the scene is shown. On failure the no-internet popup is shown
                        // and nothing is torn down.
                        if (didTakeControl == true)
                        {
                            ShortLudoGameDisplayActions.DispatchShowShortLudoGameSceneAction();
                            Debug.Log("Game controller took control");   
                        }
                        else 
                        {
                            Debug.LogError("Game Controller failed to take control. No cleanup is implemented!");
                            NoInternetConnectionDisplayActions.DispatchShowAction();
                        }
                        // Runs whatever the take-control result was, so a rematch controller is
                        // created and registered after both success and failure.
                        RematchController = _RematchControllerfactory.Create();
                        RematchController.InitializeRematchControllers(() =>
                        {
                            Debug.LogError("rematch controllers created");
                        });
                        RematchController.Register();
                    });
                }
                else 
                {
                    // When prepare fails, TakeControl is never called, so this path creates no
                    // rematch controller.
                    NoInternetConnectionDisplayActions.DispatchShowAction();
                    Debug.LogError("PrepareToShow returned false with error = " + errorOnShow);
                }
            },roomCode);
            
            // This check runs once PrepareToShow has been called, inside the initialization
            // callback but not inside PrepareToShow's callback. With autoplay on, a rematch
            // controller is created here as well as in the take-control path, and whichever is
            // created last stays in the field.
            if (LPUnidux.LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            {
                RematchController = _RematchControllerfactory.Create();
                RematchController.InitializeRematchControllers(() =>
                {
                    Debug.LogError("rematch controllers created");
                });
                RematchController.Register();
            }
            
            
        }); 
        
    }

    #region INavigable

    /// <summary>
    /// The Router uses this name for the endpoint that Awake registers.
    /// </summary>
    public string EndPoint()
    {
        return "short-ludo-game";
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
    /// Only shows the scene and hides the header options. The game itself starts in OnResume or
    /// through the private-create subscription in Awake.
    /// </summary>
    public void OnCreate(Dictionary<string, object> context)
    {
        Debug.Log("===ShortLudo scene on Create called===");
        ShortLudoGameDisplayActions.DispatchShowShortLudoGameSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
    }

    public void OnResume(Dictionary<string, object> context)
    {
        Debug.Log("===ShortLudo scene on Resume called===");
        InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
        // Clears any rematch state before deciding how to start.
        RematchActionDispatcher.SetRematchState(RematchState.states.rematch_none);
        // For a private table creator, nothing starts here. The PlayerSetupType subscription in
        // Awake starts that game.
        if (LPUnidux.LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE)
        {
            Debug.Log("===ShortLudo Pvt Mode On Resume called===");
        }
        else 
        {
            Debug.Log("ShortLudo scene on resume called");
            
            // Read with a default of false, so a missing key is treated as a first-time
            // matchmaking flow.
            bool flag = PersistentDB.getInstance().Get<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, false, true);
            // On a first-time flow that is not an online resume, the start goes through a timer of
            // AudioHandler.WAITING_CLIP_DURATION. The loading indicator is dispatched in the first
            // action, and the music stop plus game start happen in the second.
            if ((flag == false) &&(LPUnidux.LPState.GameResumeAndAutoPlayState.ShouldOnlineResume == false))
            {
                Utilities.StartAndEndTimerActions(()=>{
                    GameNetworkActions.DispatchGameLoadingAction(true);
                },()=>{
                    AudioHandler.GetInstance().StopMusic();
                    StartGameFromInteractor(GetGameMode(), GetPlayerSetupType(), GetRoomCode());
                },AudioHandler.WAITING_CLIP_DURATION);
            }
            else
            {
                // Every other case, including an online resume, starts the game straight away.
                StartGameFromInteractor(GetGameMode(), GetPlayerSetupType(), GetRoomCode());
            }
        }
    }

    /// <summary>
    /// Router-side teardown, separate from Unity's OnDestroy below. It hides the scene and header
    /// overlays and stops the controller's auto-move and active-player effects, but it does not
    /// close the connection.
    /// </summary>
    void INavigable.OnDestroy(Dictionary<string, object> context)
    {
        Debug.Log("===ShortLudo scene on Destroy called===");
        ShortLudoGameDisplayActions.DispatchHideShortLudoGameSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
        if (GameController != null)
        {
            GameController.DisposeAutoMoveObservable();
            GameController.DestroyActivePlayerVFX();
        }
    }

    /// <summary>
    /// Hides the scene and stops auto-move, leaving the connection open. The safeToHide argument is
    /// not read.
    /// </summary>
    public void OnPause(bool safeToHide, Dictionary<string, object> context)
    {
        Debug.Log("===ShortLudo scene on Pause called===");
        ShortLudoGameDisplayActions.DispatchHideShortLudoGameSceneAction();
        if (GameController != null)
            GameController.DisposeAutoMoveObservable();
    }

    /// <summary>
    /// Handles back in three priority tiers and always returns true.
    /// </summary>
    bool INavigable.OnBackPressed(Dictionary<string, object> context)
    {
        // If a wrong-code or disconnection popup is open, back leaves the game. It first navigates
        // to the lobby through the in-game header, hides every error popup, clears loading and
        // tags the analytics source. It then hides the current mode's scene and navigates again
        // through that mode's router before resetting the game.
        if (LPUnidux.LPStore.State.WrongCodeState.show || LPUnidux.LPStore.State.DisconnectionState.show) {
            NavigateFromInGameHeader.NavigateToLobby();
            WrongCodeDisplayActions.DispatchHideWrongCodeAction();
            DisconnectionDisplayActions.DispatchHideDisconnectionAction();
            SessionTimedOutDisplayActions.DispatchHideAction();
            NoInternetConnectionDisplayActions.DispatchHideAction();
            OnlineGameResumeDisplayActions.Hide();
            PrivateTableCreatorLeftDisplayActions.DispatchHideAction();
            PrivateTableFullDisplayActions.DispatchHideAction();
            GameNetworkActions.DispatchGameLoadingAction(false);
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_DISCONNECTED;
            // A mode that matches none of the four branches skips the per-mode hide and
            // navigation, but PresenterUtils.ResetGame still runs.
            if(LPUnidux.LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
            {
                GameDisplayActions.DispatchHideClassicGameSceneAction();
                NavigateFromGame.NavigateToLobby();
            }                
            else if(LPUnidux.LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET)
            {
                CricketGameDisplayActions.DispatchHideCricketGameSceneAction();
                NavigateFromCricketGame.NavigateToLobby();
            }
            else if(LPUnidux.LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE)
            {
                TreasureGameDisplayActions.DispatchHideTreasureGameSceneAction();
                NavigateFromTreasureGame.NavigateToLobby();
            }
            else if (LPUnidux.LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
            {
                ShortLudoGameDisplayActions.DispatchHideShortLudoGameSceneAction();
                NavigateFromShortLudoGame.NavigateToLobby();
            }
            PresenterUtils.ResetGame();
        } 
        else if(LPUnidux.LPStore.State.RuleState.Show)
        {
            RuleScreenDisplayActions.DispatchHideRuleSceneAction();
        }
        else 
        {
            // Otherwise any abuse-report or options overlay is closed and the quit confirmation is
            // opened over a tint panel.
            InGameHeaderDisplayActions.DispatchHideAbuseReportAction();
            InGameHeaderDisplayActions.DispatchHideAbuseReportConfirmAction();
            InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
            InGameHeaderDisplayActions.DispatchShowInGameAreYouSureAction();
            InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();      
        }
        
        return true;
    }

    #endregion INavigable

    private void Awake()
    {
        // Registering here, before any Router callback, lets the Router reach this endpoint.
        // OnDestroy unregisters it.
        Router.RegisterEndpoint(this);
        // Each subscription is bound with AddTo(this), so it ends when this GameObject is
        // destroyed. This one starts a private game as host when the setup type changes to
        // CREATE_PRIVATE in SHORT mode.
        LPStore.Subject.Where(state => state.PlayerSetupType.IsStateChanged).Subscribe((state) =>
        {
            if (state.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE &&            
                state.Mode.CurrentMode == ModesState.Modes.SHORT)
            {
                AnalyticsState.getInstance()._isPrivateHost = true;
                StartGameFromInteractor(GetGameMode(), GetPlayerSetupType(),GetRoomCode());
                Debug.Log("====Create Room Called ====");
            }
        }).AddTo(this);

        // Once the room exists in SHORT mode, the private game is started on the controller
        // created by the private-create subscription above.
        LPStore.Subject.Where(state => state.Network.IsStateChanged).Subscribe((state) => 
        {
            if (state.Network.IsRoomCreated && state.Mode.CurrentMode == ModesState.Modes.SHORT)
            {       
                GameController.StartPrivateGame();
                Debug.Log("====Room Created====");
            }
        }).AddTo(this);  

        // Dispatches the reconnect action with false, then asks any existing controller to replace
        // the player. This subscription does not check the mode.
        LPStore.Subject.Where(state =>  state.Network.IsStateChanged).Subscribe((state) => 
        {
            if (state.Network.IsReconnect) {
                GameNetworkActions.DispatchReconnectAction(false);
                Debug.Log("====Replace Player====");
               if(GameController != null)
                    GameController.ReplacePlayer();
            } 

        }).AddTo(this);  

        // When a rematch-state change carries wsCleanup, the current controller's connection is
        // closed.
        LPStore.Subject.Where(state =>  state.rematchState.IsStateChanged).Subscribe((state) => 
        {
            if(LPStore.State.rematchState.wsCleanup)
            {
                GameController.CloseConnection();
            }
        }).AddTo(this);
    }

    /// <summary>
    /// Unity teardown. The connection is closed only when the choice screen is showing. Overlays,
    /// loading and disconnection state are then cleared, the created room code is set to empty,
    /// new-mode popups are closed and the endpoint is unregistered.
    /// </summary>
    private void OnDestroy()
    {
        if(GameController != null)
        {
            GameController.DisposeAutoMoveObservable();
            if(LPUnidux.LPStore.State.Choice.show) 
            {
                GameController.CloseConnection();
            }
        }
            
        ShortLudoGameDisplayActions.DispatchHideShortLudoGameSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
        GameNetworkActions.DispatchGameLoadingAction(false);
        DisconnectionDisplayActions.DispatchHideDisconnectionAction();
        NewRoomCodeActions.SetCreatedRoomCode(string.Empty);
        NewModePopupBulkControl.CloseAll();
        Router.UnregisterEndpoint(this);
        // Frees assets that nothing references any more once the scene's objects are gone.
        Resources.UnloadUnusedAssets();
    }

    private void Start()
    {
        // Keeps the scene hidden at load until OnCreate or a successful take-control shows it.
        ShortLudoGameDisplayActions.DispatchHideShortLudoGameSceneAction();
    }

    
    /*
     * Methods which will the state of the game 
     */
    private bool IsLocalMultiplayerChoice()
    {
        // Each predicate compares one store field with one enum value. GetPlayerSetupType combines
        // them in pairs.
        return LPUnidux.LPStore.State.Choice.CurrentChoice == 
            ChoiceState.Choices.LOCAL_MULTIPLAYER;
    }

    private bool IsOnlineMultiplayerChoice()
    {
        return LPUnidux.LPStore.State.Choice.CurrentChoice == 
            ChoiceState.Choices.ONLINE_MULTIPLAYER;
    }

    private bool IsVsComputerChoice()
    {
        return LPUnidux.LPStore.State.Choice.CurrentChoice == 
            ChoiceState.Choices.VS_COMPUTER;
    }

    private bool IsPrivateTableChoice()
    {
        return LPUnidux.LPStore.State.Choice.CurrentChoice == 
            ChoiceState.Choices.PRIVATE_TABLE;
    }

    private bool Is2PPlayerSetupType()
    {
        return LPUnidux.LPStore.State.PlayerSetupType.CurrentPlayerSetupType == 
            PlayerSetTypeState.PlayerSetupType.TWO_PLAYER;
    }

    private bool Is3PPlayerSetupType()
    {
        return LPUnidux.LPStore.State.PlayerSetupType.CurrentPlayerSetupType == 
            PlayerSetTypeState.PlayerSetupType.THREE_PLAYER;
    }

    private bool Is4PPlayerSetupType()
    {
        return LPUnidux.LPStore.State.PlayerSetupType.CurrentPlayerSetupType == 
            PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER;
    }

    private bool IsCreatePrivateSetupType()
    {
        return LPUnidux.LPStore.State.PlayerSetupType.CurrentPlayerSetupType == 
            PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE;
    }

    private bool IsJoinPrivateSetupType()
    {
        return LPUnidux.LPStore.State.PlayerSetupType.CurrentPlayerSetupType == 
            PlayerSetTypeState.PlayerSetupType.JOIN_PRIVATE;
    }

    /// <summary>
    /// Maps the store mode to an engine mode, for example SHORT to SHORT_LUDO_v1. Any other mode
    /// gives NONE.
    /// </summary>
    private GameMode GetGameMode()
    {
        if(LPUnidux.LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC) {
            return GameMode.SIMPLE_LUDO_v1;
        } else if(LPUnidux.LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET) {
            return GameMode.CRICKET_LUDO_v1;
        } else if(LPUnidux.LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE) {
            return GameMode.TREASURE_LUDO_v1;
        } else if(LPUnidux.LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT) {
            return GameMode.SHORT_LUDO_v1;
        }
        return GameMode.NONE;
    }

    /// <summary>
    /// Passed to StartGameFromInteractor, which stores it for analytics and hands it to
    /// PrepareToShow.
    /// </summary>
    private string GetRoomCode()
    {
        return LPUnidux.LPStore.State.Choice.RoomCode;
    }

    /// <summary>
    /// Returns the first matching pair of choice and setup. For example, ONLINE_MULTIPLAYER with
    /// THREE_PLAYER gives ONLINE_3P. PRIVATE_TABLE with TWO_PLAYER matches no branch and gives
    /// NONE, because private table is paired only with create or join.
    /// </summary>
    private PlayerSetupType GetPlayerSetupType()
    {
        if(IsLocalMultiplayerChoice() && Is2PPlayerSetupType())
        {
            return PlayerSetupType.HOTSEAT_2P;
        }
        else if(IsLocalMultiplayerChoice() && Is3PPlayerSetupType())
        {
            return PlayerSetupType.HOTSEAT_3P;
        }
        else if(IsLocalMultiplayerChoice() && Is4PPlayerSetupType())
        {
            return PlayerSetupType.HOTSEAT_4P;
        }
        else if(IsOnlineMultiplayerChoice() && Is2PPlayerSetupType())
        {
            return PlayerSetupType.ONLINE_2P;
        }
         else if(IsOnlineMultiplayerChoice() && Is3PPlayerSetupType())
        {
            return PlayerSetupType.ONLINE_3P;
        }
         else if(IsOnlineMultiplayerChoice() && Is4PPlayerSetupType())
        {
            return PlayerSetupType.ONLINE_4P;
        }
         else if(IsVsComputerChoice() && Is2PPlayerSetupType())
        {
            return PlayerSetupType.VS_COMPUTER_2P;
        }
        else if(IsVsComputerChoice() && Is3PPlayerSetupType())
        {
            return PlayerSetupType.VS_COMPUTER_3P;
        }
        else if(IsVsComputerChoice() && Is4PPlayerSetupType())
        {
            return PlayerSetupType.VS_COMPUTER_4P;
        }
        else if(IsPrivateTableChoice() && IsCreatePrivateSetupType())
        {
            return PlayerSetupType.PRIVATE_TABLE_CREATE;
        }
        else if(IsPrivateTableChoice() && IsJoinPrivateSetupType())
        {
            return PlayerSetupType.PRIVATE_TABLE_JOIN;
        }
        
        return PlayerSetupType.NONE;
    }   
}
