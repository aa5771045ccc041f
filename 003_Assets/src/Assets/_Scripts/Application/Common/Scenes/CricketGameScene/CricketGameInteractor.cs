/*
 * Hosts a ludo game session behind the "cricket-game" router endpoint. Router callbacks and store
 * subscriptions decide when to build a game controller from the current Mode, Choice and
 * PlayerSetupType state. StartGameFromInteractor then drives that controller through its
 * initialise, prepare and take-control steps using nested callbacks. GameController is the state
 * shared by these callbacks, the store subscriptions and Unity teardown, and it stays null until
 * the first start, so several callers null-check it. Awake registers the endpoint and
 * subscriptions, tied to this object's lifetime by AddTo. The Unity OnDestroy unregisters the
 * endpoint.
 */
using System;
using UnityEngine;
using UniRx;
using System.Collections.Generic;
using TeldaLio;
using static LPUnidux;
using Zenject;
public class CricketGameInteractor : MonoBehaviour, INavigable
{
    /// <summary>
    /// Replaced on each start; StartGameFromInteractor closes the previous controller's connection
    /// before creating the new one.
    /// </summary>
    private IGameController GameController;

	private IRematchController RematchController;

	[Inject]
	private GameControllerFactory _GameControllerFactory;
	[Inject]
	private RematchControllerFactory _RematchControllerfactory;

    /// <summary>
    /// Steps run in this order: analytics counters are updated, any previous controller's
    /// connection is closed, the created room code is set to a single space, and the loading
    /// indicator is shown unless this is a rematch. The new controller is then created from gm and
    /// pst and started through nested callbacks. For example, if PrepareToShow fails, the
    /// no-internet overlay is shown and TakeControl is never called.
    /// </summary>
    private void StartGameFromInteractor(GameMode gm, PlayerSetupType pst, string roomCode = "") {
		AnalyticsState.getInstance()._roomCode = roomCode;
		AnalyticsState.getInstance()._sessionGamesPlayed += 1;
		if (GameController != null)	{
			this.GameController.CloseConnection();
		}
		NewRoomCodeActions.SetCreatedRoomCode(" ");

		if(!LPStore.State.rematchState.isRematch)
			GameNetworkActions.DispatchGameLoadingAction (true);

		this.GameController = _GameControllerFactory.Create(gm, pst);

		GameController.InitializeEnginesAndPlayerControllers(() => {
			GameController.PrepareToShow((didShow, errorOnShow) => {
				if (didShow) {
					GameController.TakeControl((didTakeControl) => {
						if (didTakeControl) {
							CricketGameDisplayActions.DispatchShowCricketGameSceneAction ();
							Debug.Log ("Game controller took control");
						} else {
							Debug.LogError ("Game Controller failed to take control. No cleanup is implemented!");
							NoInternetConnectionDisplayActions.DispatchShowAction ();
						}

						// The rematch controller is created once TakeControl's callback runs,
						// whether or not control was taken.
						RematchController = _RematchControllerfactory.Create();
						RematchController.InitializeRematchControllers(()=>{
							Debug.LogError("rematch controllers created");
						});

						RematchController.Register();

					});
				} else {
					NoInternetConnectionDisplayActions.DispatchShowAction ();
					Debug.LogError ("PrepareToShow returned false with error = " + errorOnShow);
				}
			}, roomCode);

			// This check runs right after PrepareToShow is called, inside the initialise callback
			// but outside PrepareToShow's callback. With auto-play on, a rematch controller is
			// created here, and another is created if TakeControl's callback runs. The field keeps
			// whichever was created last.
			if( LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn){
				RematchController = _RematchControllerfactory.Create();
				RematchController.InitializeRematchControllers(()=>{
					Debug.LogError("rematch controllers created");
				});
				
				RematchController.Register();
			}

		});
	}
    public string EndPoint()
	{
		return "cricket-game";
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
		Debug.Log("===Cricket scene on Create called===");
		CricketGameDisplayActions.DispatchShowCricketGameSceneAction();
		InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction ();
	}

	public void OnResume(Dictionary<string, object> context)
	{
		Debug.Log("===Cricket scene on Resume called===");
		// A missing should_show_header key counts as true, so only an explicit false keeps the
		// in-game header hidden. Convert.ToBoolean also accepts the strings "true" and "false".
		if (context.ContainsKey("should_show_header"))
		{
			bool shouldShowHeader = Convert.ToBoolean(context["should_show_header"]);
			if (shouldShowHeader)
			{
				InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
			}
		} else {
			InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
		}

		InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction ();

		// Rematch state is reset to none on every resume, before any new game starts.
		RematchActionDispatcher.SetRematchState(RematchState.states.rematch_none);

		// For CREATE_PRIVATE nothing is started here, because the PlayerSetupType subscription in
		// Awake starts that game. Every other setup type starts a game from the else branch.
		if (LPStore.State.PlayerSetupType.CurrentPlayerSetupType ==
			PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE)
		{
			Debug.Log("===Cricket Pvt Mode On Resume called===");
		}
		else
		{
			Debug.Log("Cricket scene on resume called");

		// The stored flag defaults to false when absent. When it is false and no online resume is
		// pending, the first callback dispatches the loader, and the second stops music and starts
		// the game, with WAITING_CLIP_DURATION passed as the timer length. Otherwise the game
		// starts at once.
		bool firstTimeFlow = PersistentDB.getInstance ().Get<bool> (ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, false,true);
        // Check if Player has completed first time flow
        if (!firstTimeFlow && !LPState.GameResumeAndAutoPlayState.ShouldOnlineResume) {
            // Dispatch matchmake loader
            Utilities.StartAndEndTimerActions(() =>
            {
                GameNetworkActions.DispatchGameLoadingAction (true);
            }, () =>
            {
                AudioHandler.GetInstance().StopMusic();
                StartGameFromInteractor(GetGameMode(), GetPlayerSetupType(), GetRoomCode());
            }, AudioHandler.WAITING_CLIP_DURATION);
        }
        else {
            // Start game
            StartGameFromInteractor(GetGameMode(), GetPlayerSetupType(), GetRoomCode());
        }

        }

	}

	void INavigable.OnDestroy(Dictionary<string, object> context)
	{
		Debug.Log("===Cricket scene on Destroy called===");

		CricketGameDisplayActions.DispatchHideCricketGameSceneAction();
		InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
		InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction ();
		InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();

		// Uses ?. because this can run before any game was started.
		GameController?.DisposeAutoMoveObservable();


		GameController?.DestroyActivePlayerVFX();
	}

	public void OnPause(bool safeToHide, Dictionary<string, object> context)
	{
		Debug.Log ("===Cricket scene on Pause called===");
		CricketGameDisplayActions.DispatchHideCricketGameSceneAction();
		GameController?.DisposeAutoMoveObservable();
	}

	bool INavigable.OnBackPressed(Dictionary<string, object> context)
	{
       

        // Conditions are checked in priority order. An open wrong-code or disconnection overlay
        // sends the player to the lobby and clears every error overlay. Otherwise an open rule
        // screen is closed. Otherwise the header options and abuse popups are hidden and the
        // are-you-sure popup is shown over the tint panel.
        if (LPUnidux.LPStore.State.WrongCodeState.show||LPUnidux.LPStore.State.DisconnectionState.show)
        {
             NavigateFromInGameHeader.NavigateToLobby();
             WrongCodeDisplayActions.DispatchHideWrongCodeAction();
             DisconnectionDisplayActions.DispatchHideDisconnectionAction();
             SessionTimedOutDisplayActions.DispatchHideAction();
             NoInternetConnectionDisplayActions.DispatchHideAction();
             OnlineGameResumeDisplayActions.Hide();
             PrivateTableCreatorLeftDisplayActions.DispatchHideAction();
             PrivateTableFullDisplayActions.DispatchHideAction();
             GameNetworkActions.DispatchGameLoadingAction (false);
             AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_DISCONNECTED;
             // The current Mode chooses which game scene to hide and which navigator goes to the
             // lobby. SHORT and any unlisted mode match no branch, so only the shared reset runs.
             if (LPUnidux.LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC ){
                 GameDisplayActions.DispatchHideClassicGameSceneAction ();
                 NavigateFromGame.NavigateToLobby();    
             }
             else if(LPUnidux.LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET)
             {
                 CricketGameDisplayActions.DispatchHideCricketGameSceneAction ();
                 NavigateFromCricketGame.NavigateToLobby();    
             }
             else if(LPUnidux.LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE)
             {
                 TreasureGameDisplayActions.DispatchHideTreasureGameSceneAction ();
                 NavigateFromTreasureGame.NavigateToLobby();    
             }
             PresenterUtils.ResetGame();

        }else if(LPUnidux.LPStore.State.RuleState.Show){
			RuleScreenDisplayActions.DispatchHideRuleSceneAction();
		}
		else {
			InGameHeaderDisplayActions.DispatchHideAbuseReportAction ();
			InGameHeaderDisplayActions.DispatchHideAbuseReportConfirmAction ();
			InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction ();
			InGameHeaderDisplayActions.DispatchShowInGameAreYouSureAction ();
			InGameHeaderDisplayActions.DispatchShowPopUpTintPanel ();
		}
		return true;
	}

	private void Awake()
	{
		Router.RegisterEndpoint(this);

		// Fires on every PlayerSetupType change but starts a game only for CREATE_PRIVATE in
		// CRICKET mode, marking the player as private host for analytics.
		LPStore.Subject
			.Where(state => state.PlayerSetupType.IsStateChanged)
			.Subscribe(state =>
			{
				if (state.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE && state.Mode.CurrentMode == ModesState.Modes.CRICKET)
				{
					AnalyticsState.getInstance()._isPrivateHost = true;
				   StartGameFromInteractor(GetGameMode(),GetPlayerSetupType(),GetRoomCode());
                    Debug.Log("====Create Room Called ====");
				}
			})
			.AddTo(this);

		LPStore.Subject
			.Where(state => state.Network.IsStateChanged)
			.Subscribe(state =>
			{
				// Once the store reports the room as created in CRICKET mode, the controller built
				// for CREATE_PRIVATE starts the private game.
				if (state.Network.IsRoomCreated && state.Mode.CurrentMode == ModesState.Modes.CRICKET) {
                    GameController.StartPrivateGame();
                   Debug.Log("====Room Created====");
				}
			})
			.AddTo(this);

		LPStore.Subject
			.Where(state => state.Network.IsStateChanged)
			.Subscribe(state => {
				// The reconnect flag is dispatched back to false before the player is replaced, so
				// it does not stay set for later Network changes.
				if (state.Network.IsReconnect) {
					GameNetworkActions.DispatchReconnectAction (false);
					Debug.Log("====Replace Player====");
					if (GameController != null) {
						GameController.ReplacePlayer ();
					}
				}
			}).AddTo (this);

		LPStore.Subject.Where(state => state.rematchState.IsStateChanged).Subscribe(state =>
		{
			// Any rematch state change with wsCleanup set closes the current controller's
			// connection.
			if (LPStore.State.rematchState.wsCleanup) {
				GameController.CloseConnection ();
			}
		}).AddTo (this);
	}

    private void OnDestroy()
    {
        if (GameController != null)
        {
            GameController.DisposeAutoMoveObservable();
            // The connection is closed only if the choice screen is showing at teardown.
            if (LPUnidux.LPStore.State.Choice.show)
            {
				GameController.CloseConnection();
            }
        }

        CricketGameDisplayActions.DispatchHideCricketGameSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
		GameNetworkActions.DispatchGameLoadingAction (false);
		DisconnectionDisplayActions.DispatchHideDisconnectionAction ();
        NewRoomCodeActions.SetCreatedRoomCode(string.Empty);
        NewModePopupBulkControl.CloseAll();
		Router.UnregisterEndpoint(this);
		// Runs last, after the hide dispatches and the endpoint unregistration.
		Resources.UnloadUnusedAssets ();
    }

    /// <summary>
    /// Hides the game scene when Unity starts this component.
    /// </summary>
    void Start () {
		CricketGameDisplayActions.DispatchHideCricketGameSceneAction ();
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
    /// Maps Mode to GameMode. For example, TREASURE gives TREASURE_LUDO_v1, and any mode not listed
    /// gives GameMode.NONE.
    /// </summary>
    private GameMode GetGameMode() {
        if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC) {
            return GameMode.SIMPLE_LUDO_v1;
        }
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET) {
            return GameMode.CRICKET_LUDO_v1;
        }
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE) {
			return GameMode.TREASURE_LUDO_v1;
        }
		else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT) {
			return GameMode.SHORT_LUDO_v1;
		}

        return GameMode.NONE;
    }

	private string GetRoomCode() {
		string roomCode = LPStore.State.Choice.RoomCode;
		return roomCode;
	}

	/// <summary>
	/// Combines Choice with PlayerSetupType. For example, ONLINE_MULTIPLAYER with THREE_PLAYER
	/// gives ONLINE_3P. Private table pairs only with CREATE_PRIVATE or JOIN_PRIVATE, and an
	/// unmatched pair such as PRIVATE_TABLE with TWO_PLAYER gives NONE.
	/// </summary>
	private PlayerSetupType GetPlayerSetupType()
	{
		if (IsLocalMultiplayerChoice() && Is2PPlayerSetupType())
		{
			return PlayerSetupType.HOTSEAT_2P;
		}
		if (IsLocalMultiplayerChoice() && Is3PPlayerSetupType())
		{
			return PlayerSetupType.HOTSEAT_3P;
		}
		if (IsLocalMultiplayerChoice() && Is4PPlayerSetupType())
		{
			return PlayerSetupType.HOTSEAT_4P;
		}
		if (IsOnlineMultiplayerChoice() && Is2PPlayerSetupType())
		{
			return PlayerSetupType.ONLINE_2P;
		}
		if (IsOnlineMultiplayerChoice() && Is3PPlayerSetupType())
		{
			return PlayerSetupType.ONLINE_3P;
		}
		if (IsOnlineMultiplayerChoice() && Is4PPlayerSetupType())
		{
			return PlayerSetupType.ONLINE_4P;
		}
		if (IsVsComputerChoice() && Is2PPlayerSetupType())
		{
			return PlayerSetupType.VS_COMPUTER_2P;
		}
		if (IsVsComputerChoice() && Is3PPlayerSetupType())
		{
			return PlayerSetupType.VS_COMPUTER_3P;
		}
		if (IsVsComputerChoice() && Is4PPlayerSetupType())
		{
			return PlayerSetupType.VS_COMPUTER_4P;
		}
		if (IsPrivateTableChoice() && IsCreatePrivateSetupType()) {
			return PlayerSetupType.PRIVATE_TABLE_CREATE;
		}
		if (IsPrivateTableChoice() && IsJoinPrivateSetupType()) {
			return PlayerSetupType.PRIVATE_TABLE_JOIN;
		}
		return PlayerSetupType.NONE;
	}
}
