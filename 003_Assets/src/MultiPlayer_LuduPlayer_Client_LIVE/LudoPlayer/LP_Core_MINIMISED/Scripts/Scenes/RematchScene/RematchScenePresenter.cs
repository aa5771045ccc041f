/*
 * Runs the post-game rematch panel. SetData fills the two- or four-player cards, starts a
 * countdown and marks the rematch as waiting. The three buttons then either call the rematch
 * callback or shut the session down and navigate away. When the rematch_2P config flag is on,
 * scene and player states go to the RematchPanelHandler, and the two UpdateState participant
 * methods move the canvas animator through connecting, connected, game-over and connection-failed.
 * When the flag is off, scene updates are ignored and a separate countdown ends the match. Start
 * must run before SetData, because it creates the handler, the button subscriptions and the player
 * card references.
 */
using System;
using System.Collections.Generic;
using static LPUnidux;
using LudoPlayerStates.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class RematchScenePresenter : MonoBehaviour,
	IRematchParticipant<RematchStatesForScene>,
	IRematchParticipant<RematchStatesForPlayer>
{
	/// <summary>
	/// Scaler for the rematch canvas; Start picks its width-or-height match from the screen aspect
	/// ratio.
	/// </summary>
	[Inject(Id = "RematchCanvasScalar")]
	private CanvasScaler _scalar;

	[Inject] private RematchSceneViewModel _ViewModel;

	[Inject] private RLocalizationManager _LocalizationManager;

	/// <summary>
	/// Handle for the per-second rematch countdown started in SetData; it is disposed when the
	/// rematch is accepted or the panel is left, which stops the timeout from firing.
	/// </summary>
	IDisposable _ButtonTimerDisposable = Disposable.Empty;

	/// <summary>
	/// Handle for the connection fallback timer started on entering the connecting state; it is
	/// cancelled once the connected state begins.
	/// </summary>
	IDisposable _FallBackDisposble = Disposable.Empty;

	/// <summary>
	/// Handle returned by GoToCompletedState; the failure paths dispose it to cancel a pending
	/// connected sequence.
	/// </summary>
	IDisposable _RematchConnectedDisposable = Disposable.Empty;

	/// <summary>
	/// Callback from outside this class, run by the rematch button with a player id and the
	/// PlayerIDMapping instance.
	/// </summary>
	private Action<int, PlayerIDMapping> RematchActionDelegate;

	/// <summary>
	/// Cleanup callback from outside this class, run when the player leaves through Home or New
	/// Match, or when the scene moves on.
	/// </summary>
	private Action RematchCleanUpDelegate;

	private Action RematchWsCleanUp;

	/// <summary>
	/// Holds the three button click subscriptions so that DisposeAll can end them together.
	/// </summary>
	private CompositeDisposable _OnClickDisposables;

	private RematchPanelHandler handler;

	private EachRematchPlayerPrefabScript _2P_player1;

	private EachRematchPlayerPrefabScript _2P_player2;

	private EachRematchPlayerPrefabScript _4P_player1;

	private EachRematchPlayerPrefabScript _4P_player2;

	private EachRematchPlayerPrefabScript _4P_player3;

	private EachRematchPlayerPrefabScript _4P_player4;

	/// <summary>
	/// Shared gate for all three buttons. Each click blocker sets it to false when it starts and
	/// back to true when it finishes, so a click that lands while any blocker is running is
	/// dropped.
	/// </summary>
	bool allowClick = true;

	/// <summary>
	/// Seconds to wait in the connecting state before the handler is sent Rematch_Connection_Lost.
	/// </summary>
	long FALLBACK_TIMEOUT = 20;

	/// <summary>
	/// Countdown length in seconds; SetData adds one, so the visible count starts at 21.
	/// </summary>
	long BUTTON_TIMER = 20;

	/// <summary>
	/// Each click blocker kind has its own handle, and it is disposed before it is replaced, so at
	/// most one blocker of each kind runs at a time. Disposing a blocker before it finishes skips
	/// its completion action, so allowClick stays false until another blocker completes or SetData
	/// sets it back to true.
	/// </summary>
	IDisposable clickeBlockerRematch = Disposable.Empty;

	IDisposable clickeBlockerNewMatch = Disposable.Empty;

	IDisposable clickeBlockerHome = Disposable.Empty;

	IDisposable clickeBlockerConnecting = Disposable.Empty;

	IDisposable clickeBlockerTimeOver = Disposable.Empty;
	IDisposable NoRematchTimerDisposable = Disposable.Empty;

	/// <summary>
	/// While true, click blockers stop counting down their time, so the buttons stay locked for as
	/// long as the pause lasts.
	/// </summary>
	bool pause = false;

	TeldaLio.CoMaClient _cm;

	/// <summary>
	/// Read from remote config in SetData; it defaults to false and switches between the two-player
	/// rematch flow and the no-rematch countdown.
	/// </summary>
	bool ShouldEnable2PRematch = false;

	/// <summary>
	/// Chooses the canvas scaling, subscribes the buttons, resolves the player cards, publishes the
	/// static instance and creates the handler with its listeners; SetData relies on all of these
	/// being done first.
	/// </summary>
	void Start()
	{
		float _width = Screen.width;
		float _height = Screen.height;
		var ratio = _width/_height;

		// Ratio is width over height. For 1080x1920 it is 0.5625, so the scaler matches width (0);
		// for 1080x1620 it is about 0.667, so it matches height (1).
		if (ratio >= 0.57f)
		{
			_scalar.matchWidthOrHeight = 1.0f;
		}
		else if (ratio <= 0.57f)
		{
			_scalar.matchWidthOrHeight = 0.0f;
		}

		_OnClickDisposables = new CompositeDisposable();

		ConfigureButtons();
		ConfigurePrefabs();

		_instance = this;

		handler = new RematchPanelHandler();
		handler.SetUpListeners();
	}
	
	/// <summary>
	/// With the flag off, this shows the call-ends text and disables the canvas animator, so the
	/// animated rematch states never play; with it on, it does the reverse.
	/// </summary>
	public void HandleVisiblityOfRematch()
	{
		if (!ShouldEnable2PRematch)
		{
			_ViewModel._Call_Ends_Text.gameObject.SetActive(true);
			_ViewModel._CanvasAnimator.enabled = false;
		}
		else
		{
			_ViewModel._Call_Ends_Text.gameObject.SetActive(false);
			_ViewModel._CanvasAnimator.enabled = true;
		}
	}

	/// <summary>
	/// Set in Start, so GetInstance returns null until the first instance has started, and later
	/// instances overwrite it.
	/// </summary>
	private static RematchScenePresenter _instance;

	public static RematchScenePresenter GetInstance()
	{
		return _instance;
	}

	public void SetPause(bool value)
	{
		pause = value;
	}

	bool Pause()
	{
		return pause;
	}


	/// <summary>
	/// Called for each results screen. Card data and panels are chosen by the current player setup
	/// type, and winner is a zero-based seat index. Before new timers start, any running countdowns
	/// are disposed so that two of them never tick at once. The method ends by setting the rematch
	/// state to waiting and opening the click gate.
	/// </summary>
	public void SetData(RematchUserInfo player1info, RematchUserInfo player2info, RematchUserInfo player3info,
		RematchUserInfo player4info, int winner)
	{
		PersistenceManagement.ClearLastSessionData();
		_cm = TeldaLio.CoMaClient.getInstance(UniversalStaticConfiguration.getInstance());
		// The config value is read again on every call, so a change takes effect on the next
		// results screen.
		ShouldEnable2PRematch = _cm.Get<bool>("rematch_2P", string.Empty, false);
		HandleVisiblityOfRematch();

		// ResetScene sends Rematch_Initialise, which UpdateState only acts on when the flag read
		// just above is on.
		ResetScene();

		if (LPState.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)
		{
			_2P_player1.SetData(player1info);
			_2P_player2.SetData(player2info);
		}
		else if (LPState.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
		{
			_4P_player1.SetData(player1info);
			_4P_player2.SetData(player2info);
			_4P_player3.SetData(player3info);
			_4P_player4.SetData(player4info);
		}

		_ButtonTimerDisposable.Dispose();
		NoRematchTimerDisposable.Dispose();
		Localize(_LocalizationManager.GetActiveLanguage());
		// Both branches use BUTTON_TIMER + 1 seconds. With the flag on, the end sends
		// Rematch_TimerOver_Failed through the handler; with it off, the end marks the rematch
		// failed and cleans up the socket and audio chat directly.
		if (ShouldEnable2PRematch)
		{
		_ButtonTimerDisposable = HandleConfigureTimer(BUTTON_TIMER + 1, () =>
		{
			handler.SendSceneEvent(-1, RematchStatesForScene.Rematch_TimerOver_Failed);
		});
		}
		else
		{
		NoRematchTimerDisposable = HandleTimeOverForNoRematch(BUTTON_TIMER + 1,()=>
			{
				RematchActionDispatcher.SetRematchState(RematchState.states.rematch_failed);
				RematchActionDispatcher.WsCleanup(true);
				AudioActionDispatcher.HideAudioChatItems();
			});
		}

		if (LPState.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)
		{
			_ViewModel._2PPanel.gameObject.SetActive(true);
			_ViewModel._4PPanel.gameObject.SetActive(false);
		}
		else if (LPState.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
		{
			_ViewModel._2PPanel.gameObject.SetActive(false);
			_ViewModel._4PPanel.gameObject.SetActive(true);
		}
		ShowWinnerVfx(winner);

		SetMicStatus();
		RematchActionDispatcher.SetRematchState(RematchState.states.remath_waiting);
		allowClick = true;
	}

	/// <summary>
	/// Runs the socket cleanup callback if one has been registered; it does nothing otherwise.
	/// </summary>
	public void CleanUpWs()
	{
		if (RematchWsCleanUp != null)
		{
			RematchWsCleanUp();
		}
	}

	/// <summary>
	/// Each label takes its English vocabulary entry, runs it through Translate, then passes it
	/// through the action map entry for languageKey. A key missing from either dictionary throws.
	/// Only the two-player cards are localized here. The layout values that follow are set per
	/// language: English gets its own widths, and every other language shares one set.
	/// </summary>
	public void Localize(string languageKey)
	{
		Dictionary<string, Dictionary<string, string>> tmpRawVocab = _LocalizationManager.GetlangMap();
		string lang = "lang_eng";
		_ViewModel._Rematch_Active_Text.text = _LocalizationManager.GetActionMap()[languageKey](
			LocalizationManager.Translate(tmpRawVocab[lang]["REMATCH_MAIN_BUTTON"]));
		_ViewModel._Rematch_Pressed_Text.text = _LocalizationManager.GetActionMap()[languageKey](
			LocalizationManager.Translate(tmpRawVocab[lang]["REMATCH_REQUEST_SENT"]));
		_ViewModel._Rematch_Nudge_Text.text = _LocalizationManager.GetActionMap()[languageKey](
			LocalizationManager.Translate(tmpRawVocab[lang]["REMATCH_MAIN_BUTTON"]));
		_ViewModel._Home_Text.text = _LocalizationManager.GetActionMap()[languageKey](
			LocalizationManager.Translate(tmpRawVocab[lang]["SUMMARY_HOME"]));
		_ViewModel._New_Match_Text.text = _LocalizationManager.GetActionMap()[languageKey](
			LocalizationManager.Translate(tmpRawVocab[lang]["REMATCH_NEW_MATCH"]));
		_ViewModel._Rematch_Success_Text.text = _LocalizationManager.GetActionMap()[languageKey](
			LocalizationManager.Translate(tmpRawVocab[lang]["REMATCH_SUCCESS"]));
		_ViewModel._Game_Over_Text.text = _LocalizationManager.GetActionMap()[languageKey](
			LocalizationManager.Translate(tmpRawVocab[lang]["REMATCH_GAME_OVER"]));
		_ViewModel._Match_Loading_Text.text = _LocalizationManager.GetActionMap()[languageKey](
			LocalizationManager.Translate(tmpRawVocab[lang]["REMATCH_MATCH_LOADING"]));
		_ViewModel._Lets_Text.text = _LocalizationManager.GetActionMap()[languageKey](
			LocalizationManager.Translate(tmpRawVocab[lang]["REMATCH_LETS_PLAY_1"]));
		_ViewModel._PLay_Text.text = _LocalizationManager.GetActionMap()[languageKey](
			LocalizationManager.Translate(tmpRawVocab[lang]["REMATCH_LETS_PLAY_2"]));
		_ViewModel._Connection_Failed_Text.text = _LocalizationManager.GetActionMap()[languageKey](
			LocalizationManager.Translate(tmpRawVocab[lang]["REMATCH_CONNECTION_FAILED"]));
		_2P_player1.Localize(_LocalizationManager, languageKey);
		_2P_player2.Localize(_LocalizationManager, languageKey);
		if (languageKey == "lang_eng")
		{
			_ViewModel._Lets_Text.rectTransform.anchoredPosition = new Vector2(-115f, 0);
			_ViewModel._PLay_Text.rectTransform.anchoredPosition = new Vector2(115f, 0);
			_ViewModel._Rematch_Active_Text.rectTransform.sizeDelta = new Vector2(350f, 80f);
			_ViewModel._Rematch_Pressed_Text.rectTransform.sizeDelta = new Vector2(430f, 80f);
			_ViewModel._Rematch_Nudge_Text.rectTransform.sizeDelta = new Vector2(350f, 80f);
			_ViewModel._Rematch_Success_Text.rectTransform.sizeDelta = new Vector2(600f, 100f);
		}
		else
		{
			_ViewModel._Lets_Text.rectTransform.anchoredPosition = new Vector2(-100f, 0);
			_ViewModel._PLay_Text.rectTransform.anchoredPosition = new Vector2(100f, 0);
			_ViewModel._Rematch_Active_Text.rectTransform.sizeDelta = new Vector2(153f, 80f);
			_ViewModel._Rematch_Pressed_Text.rectTransform.sizeDelta = new Vector2(390f, 80f);
			_ViewModel._Rematch_Nudge_Text.rectTransform.sizeDelta = new Vector2(153f, 80f);
			_ViewModel._Rematch_Success_Text.rectTransform.sizeDelta = new Vector2(410f, 100f);
		}
	}
	/// <summary>
	/// Turns every card's mic off, then turns back on those whose seat index in playerAudioState is
	/// UnMute; index 0 maps to player 1, up to index 3 for player 4.
	/// </summary>
	private void SetMicStatus()
	{
		if (LPState.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)
		{
			_2P_player1.SetMicStatus(false, false);
			_2P_player2.SetMicStatus(false, false);
			if (LPState.AudioChatState.playerAudioState[0] == CallStatus.UnMute)
			{
				Debug.Log("player1 status");
				_2P_player1.SetMicStatus(true,false);
			}

			if (LPState.AudioChatState.playerAudioState[1] == CallStatus.UnMute)
			{
				Debug.Log("player2 status");
				_2P_player2.SetMicStatus(true,false);
			}
		}
		else if (LPState.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
		{
			_4P_player1.SetMicStatus(false, false);
			_4P_player2.SetMicStatus(false, false);
			_4P_player3.SetMicStatus(false, false);
			_4P_player4.SetMicStatus(false, false);

			if (LPState.AudioChatState.playerAudioState[0] == CallStatus.UnMute)
			{
				_4P_player1.SetMicStatus(true,false);
			}

			if (LPState.AudioChatState.playerAudioState[1] == CallStatus.UnMute)
			{
				_4P_player2.SetMicStatus(true,false);
			}

			if (LPState.AudioChatState.playerAudioState[2] == CallStatus.UnMute)
			{
				_4P_player3.SetMicStatus(true,false);
			}

			if (LPState.AudioChatState.playerAudioState[3] == CallStatus.UnMute)
			{
				_4P_player4.SetMicStatus(true,false);
			}
		}
	}

	/// <summary>
	/// In two-player mode, winner 0 highlights player 1 and any other value highlights player 2. In
	/// four-player mode, 0 to 3 pick one card, and any other value leaves every card's VFX as it
	/// was.
	/// </summary>
	private void ShowWinnerVfx(int winner)
	{
		if (LPState.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)
		{
			if (winner == 0)
			{
				_2P_player1.SetWinnerVFX(true);
				_2P_player2.SetWinnerVFX(false);
			}
			else
			{
				_2P_player1.SetWinnerVFX(false);
				_2P_player2.SetWinnerVFX(true);
			}
		}
		else if ((LPState.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER))
		{
			if (winner == 0)
			{
				_4P_player1.SetWinnerVFX(true);
				_4P_player2.SetWinnerVFX(false);
				_4P_player3.SetWinnerVFX(false);
				_4P_player4.SetWinnerVFX(false);
			}
			else if (winner == 1)
			{
				_4P_player1.SetWinnerVFX(false);
				_4P_player2.SetWinnerVFX(true);
				_4P_player3.SetWinnerVFX(false);
				_4P_player4.SetWinnerVFX(false);
			}
			else if (winner == 2)
			{
				_4P_player1.SetWinnerVFX(false);
				_4P_player2.SetWinnerVFX(false);
				_4P_player3.SetWinnerVFX(true);
				_4P_player4.SetWinnerVFX(false);
			}
			else if (winner == 3)
			{
				_4P_player1.SetWinnerVFX(false);
				_4P_player2.SetWinnerVFX(false);
				_4P_player3.SetWinnerVFX(false);
				_4P_player4.SetWinnerVFX(true);
			}
		}
	}

	/// <summary>
	/// The stored scene state is set to Rematch_None first, so the Rematch_Initialise sent next
	/// differs from it and passes the change check in UpdateState. Only player ids 1 and 2 are
	/// reset.
	/// </summary>
	void ResetScene()
	{
		_currentSceneState = RematchStatesForScene.Rematch_None;
		handler.SendSceneEvent(-1, RematchStatesForScene.Rematch_Initialise);
		handler.SendPlayerEvent(1, RematchStatesForPlayer.REMATCH_RESET);
		handler.SendPlayerEvent(2, RematchStatesForPlayer.REMATCH_RESET);
	}

	/// <summary>
	/// Each card is found by its child name under the matching view model transform; if a name is
	/// missing, Find returns null and the GetComponent call throws. The ids are one-based, which
	/// matches the ids used in the player UpdateState.
	/// </summary>
	void ConfigurePrefabs()
	{
		_2P_player1 = _ViewModel._2P_RematchPlayer1.Find("Player_1")
			.GetComponent<EachRematchPlayerPrefabScript>();
		_2P_player2 = _ViewModel._2P_RematchPlayer2.Find("Player_2")
			.GetComponent<EachRematchPlayerPrefabScript>();
		_2P_player1.SetId(1);
		_2P_player2.SetId(2);

		_4P_player1 = _ViewModel._4P_RematchPlayer1.Find("Player_1")
			.GetComponent<EachRematchPlayerPrefabScript>();
		_4P_player2 = _ViewModel._4P_RematchPlayer2.Find("Player_2")
			.GetComponent<EachRematchPlayerPrefabScript>();
		_4P_player3 = _ViewModel._4P_RematchPlayer3.Find("Player_3")
			.GetComponent<EachRematchPlayerPrefabScript>();
		_4P_player4 = _ViewModel._4P_RematchPlayer4.Find("Player_4")
			.GetComponent<EachRematchPlayerPrefabScript>();
		_4P_player1.SetId(1);
		_4P_player2.SetId(2);
		_4P_player3.SetId(3);
		_4P_player4.SetId(4);
	}

	/// <summary>
	/// All three buttons check allowClick first and then start a two-second blocker. Home and New
	/// Match share the same teardown order: cancel the timers, mark the rematch failed, hide the
	/// panel, clean up the socket and audio chat, and run the cleanup callback before navigating.
	/// </summary>
	void ConfigureButtons()
	{
		_ViewModel._RematchButton.OnClickAsObservable()
			.Subscribe(_ =>
			{
				if (!allowClick)
				{
					return;
				}

				clickeBlockerRematch.Dispose();
				clickeBlockerRematch = HandleClickBlocker(2L, Pause, () => { allowClick = false; }, () => { allowClick = true; }).Subscribe();
				Debug.Log("rematch initiated");
				if (RematchActionDelegate != null)
				{
					// The rematch request always passes 0 as the player id.
					int myPlayerID = 0;
					RematchActionDelegate(myPlayerID, PlayerIDMapping.GetInstance());
				}
			})
			.AddTo(_OnClickDisposables);

		_ViewModel._RematchHomeButton.OnClickAsObservable()
			.Subscribe(_ =>
			{
				if (!allowClick)
				{
					return;
				}

				clickeBlockerHome.Dispose();
				clickeBlockerHome = HandleClickBlocker(2L, Pause, () => { allowClick = false; }, () => { allowClick = true; }).Subscribe();
				Debug.Log("_RematchHomeButton is clicked");
				NoRematchTimerDisposable.Dispose();
				RematchActionDispatcher.SetRematchState(RematchState.states.rematch_failed);
				RematchActionDispatcher.SetState(false);
				RematchActionDispatcher.HidePanel();
				RematchActionDispatcher.WsCleanup(true);
				AudioActionDispatcher.HideAudioChatItems();
				_ButtonTimerDisposable.Dispose();
				if (RematchCleanUpDelegate != null)
				{
					RematchCleanUpDelegate();
				}

				// Picks the hide action and lobby navigation for the current game mode; a mode
				// outside these four only gets the reset and panel deactivation that follow.
				if (LPState.Mode.CurrentMode == ModesState.Modes.CLASSIC)
				{
					GameDisplayActions.DispatchHideClassicGameSceneAction();
					NavigateFromGame.NavigateToLobby();
				}
				else if (LPState.Mode.CurrentMode == ModesState.Modes.SHORT)
				{
					ShortLudoGameDisplayActions.DispatchHideShortLudoGameSceneAction();
					NavigateFromShortLudoGame.NavigateToLobby();
				}
				else if (LPState.Mode.CurrentMode == ModesState.Modes.CRICKET)
				{
					CricketGameDisplayActions.DispatchHideCricketGameSceneAction();
					NavigateFromCricketGame.NavigateToLobby();
				}
				else if (LPState.Mode.CurrentMode == ModesState.Modes.TREASURE)
				{
					TreasureGameDisplayActions.DispatchHideTreasureGameSceneAction();
					NavigateFromTreasureGame.NavigateToLobby();
				}

				NewGameResume.SetShouldOnlineResume(false);


				PresenterUtils.ResetGame();

				AudioActionDispatcher.HideAudioChatItems();
				this.gameObject.SetActive(false);
			})
			.AddTo(_OnClickDisposables);

		_ViewModel._NewMatchButton.OnClickAsObservable()
			.Subscribe(_ =>
			{
				if (!allowClick)
				{
					return;
				}
				clickeBlockerNewMatch.Dispose();
				clickeBlockerNewMatch = HandleClickBlocker(2L, Pause,() => { allowClick = false; }, () => { allowClick = true; }).Subscribe();

				Debug.Log("_NewMatchButton is clicked");
				NoRematchTimerDisposable.Dispose();

				AnalyticsState.getInstance()._gameStartOrigin = AnalyticsConstant.Values.ORIGIN_NEW_GAME_RESULT;
				AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);

				RematchActionDispatcher.SetRematchState(RematchState.states.rematch_failed);
				RematchActionDispatcher.SetState(false);
				RematchActionDispatcher.HidePanel();
				RematchActionDispatcher.WsCleanup(true);
				AudioActionDispatcher.HideAudioChatItems();
				_ButtonTimerDisposable.Dispose();
				if (RematchCleanUpDelegate != null)
				{
					RematchCleanUpDelegate();
				}

				// With a minimum of 0, the new match path runs whenever the coin balance is zero
				// or more; only a negative balance shows the insufficient funds display.
				long minAmountToJoin = 0;
				if (PersistentWalletManager.getInstance().GetCurrency(Currency.COIN) >= minAmountToJoin)
				{
					NewGameResume.SetShouldOnlineResume(false);
					AudioActionDispatcher.HideAudioChatItems();
					NavigateFromMode.NavigateToNewMatch();
					LoadingScreenOnlineModeActions.ResetMatchMakingInState();
				}
				else
				{
					InsufficientDisplayActions.DispatchShowAction();
				}

				this.gameObject.SetActive(false);
			}).AddTo(_OnClickDisposables);
	}

	public EachRematchPlayerPrefabScript GetPlayer1Prefab()
	{
		return _2P_player1;
	}

	public EachRematchPlayerPrefabScript GetPlayer2Prefab()
	{
		return _2P_player2;
	}

	/// <summary>
	/// Sends Rematch_Completed to the handler and hides the rematch-found display.
	/// </summary>
	public void RematchFoundHandler()
	{
		handler.SendSceneEvent(-1, RematchStatesForScene.Rematch_Completed);
		RematchActionDispatcher.HideRematchFound();
	}

	/// <summary>
	/// With the flag on, forwards the scene state and both player states from the holder to the
	/// handler; player states go to ids 1 and 2.
	/// </summary>
	public void OnRematchStatusUpate(RematchSceneInfoHolder infoHolder)
	{
		if (!ShouldEnable2PRematch)
		{
			return;
		}
		Debug.Log("rematch staus update");
		handler.SendSceneEvent(-1, infoHolder.GetSceneState());
		handler.SendPlayerEvent(1, infoHolder.GetPlayer1State());
		handler.SendPlayerEvent(2, infoHolder.GetPlayer2State());
	}

	/// <summary>
	/// Sends Rematch_Accepted and stops the countdown, so Rematch_TimerOver_Failed is no longer
	/// sent from it.
	/// </summary>
	public void OnRematchAccepted()
	{
		if (ShouldEnable2PRematch==false)
		{
			return;
		}
		if (ShouldEnable2PRematch==false)
		{
			return;
		}
		
		handler.SendSceneEvent(-1, RematchStatesForScene.Rematch_Accepted);
		_ButtonTimerDisposable.Dispose();
	}

	public void SetUpCallbackForRematchAction(Action<int, PlayerIDMapping> onRematchRequested)
	{
		RematchActionDelegate = onRematchRequested;
	}

	public void SetUpCallbackForRematchTriggerCleanUp(Action onRematchTriggeredCleanUp)
	{
		RematchCleanUpDelegate = onRematchTriggeredCleanUp;
	}

	public void SetUpCallbackForWsCleanUp(Action onRematchWsCleanUp)
	{
		RematchWsCleanUp = onRematchWsCleanUp;
	}

	/// <summary>
	/// Ends only the button click subscriptions; timers and blockers keep their own handles.
	/// </summary>
	public void DisposeAll()
	{
		_OnClickDisposables.Dispose();
	}

	/// <summary>
	/// Disposes the two-player cards that exist and cancels the connection fallback timer.
	/// </summary>
	public void DiposeVfx()
	{
		if (_2P_player1 != null) _2P_player1.Dispose();
		if (_2P_player2 != null) _2P_player2.Dispose();
		_FallBackDisposble.Dispose();
	}

	RematchStatesForScene _currentSceneState;

	/// <summary>
	/// Ignored while the flag is off. A state equal to the stored one is dropped, so repeated
	/// updates trigger each transition only once until ResetScene sets the stored state back to
	/// Rematch_None. Rematch_Move_ToBoard is matched by the first branch that tests it, which calls
	/// ProgressState.
	/// </summary>
	public void UpdateState(int id, RematchStatesForScene t)
	{
		if (ShouldEnable2PRematch==false)
		{
			return;
		}
		if (_currentSceneState != t)
		{
			_currentSceneState = t;
			if (t == RematchStatesForScene.Rematch_Initialise)
			{
				InitialiseScene();
			}
			else if (t == RematchStatesForScene.Rematch_Move_ToBoard)
			{
				ProgressState();
			}
			else if (t == RematchStatesForScene.Rematch_Accepted)
			{
				GoToConectingState();
			}
			else if (t == RematchStatesForScene.Rematch_Completed)
			{
				_RematchConnectedDisposable = GoToCompletedState();
			}
			else if (t == RematchStatesForScene.Rematch_Move_ToBoard)
			{
				MoveToNextScene();
			}
			else if (t == RematchStatesForScene.Rematch_TimerOver_Failed)
			{
				GoToFailStateTimer();
			}
			else if (t == RematchStatesForScene.Rematch_Connection_Lost)
			{
				GoToConnectionLostState();
			}
		}
	}

	private void InitialiseScene()
	{
		Debug.LogError("go to Initialise");
		_ViewModel._RematchCanvasGroup.alpha = 1f;
		_ViewModel._NewMatchCanvasGroup.alpha = 1f;

		_ViewModel._RematchActiveButton.gameObject.SetActive(true);
		_ViewModel._NewMatchNudged.gameObject.SetActive(false);
		_ViewModel._NewMatchActive.gameObject.SetActive(true);
		_ViewModel._RematchPressedButton.gameObject.SetActive(false);
		_ViewModel._RematchNudgedButton.gameObject.SetActive(false);
	}

	private void ProgressState()
	{
		Debug.LogError("Progress s");
	}

	/// <summary>
	/// Locks the buttons for two seconds, plays the Connecting animation and dispatches the rematch
	/// navigation. It then restarts the fallback timer, so Rematch_Connection_Lost follows unless
	/// the connected state stops it within FALLBACK_TIMEOUT seconds.
	/// </summary>
	private void GoToConectingState()
	{

		clickeBlockerConnecting.Dispose();
		clickeBlockerConnecting = HandleClickBlocker(2L, Pause, () => { allowClick = false; }, () => { allowClick = true; }).Subscribe();

		Debug.LogError("go to connecting state");
		_ViewModel._CanvasAnimator.SetTrigger("Connecting");
		NewGameResume.SetShouldOnlineResume(false);
		AudioActionDispatcher.HideAudioChatItems();
		RematchActionDispatcher.SetState(true);
		LoadingScreenOnlineModeActions.DispatchMatchMakingDone();
		NavigateFromMode.NavigateToReMatch();
		RematchActionDispatcher.SetRematchState(RematchState.states.rematch_initiated);
		_FallBackDisposble.Dispose();
		_FallBackDisposble = StartFallBack();
	}

	/// <summary>
	/// When subscribed, this stops the fallback and plays Connected. After one second it plays
	/// music and records a rematch game start. If Bootstrap is loaded, it hides the panel two
	/// seconds later. The inner two-second timer is subscribed on its own, so disposing the
	/// returned handle after the first second does not stop it.
	/// </summary>
	private IDisposable GoToCompletedState()
	{
		// A rematch disconnection popup that is still showing is swapped for the general
		// disconnection display before the rematch state is set to found.
		if (LPUnidux.LPState.rematchDisconnection.show)
		{
			RematchDisconnectionPopupDisplayActions.Hide();
			DisconnectionDisplayActions.DispatchShowDisconnectionAction();
		}

		Debug.LogError("go to completed state");
		RematchActionDispatcher.SetRematchState(RematchState.states.rematch_found);
		return
		Observable.Timer(System.TimeSpan.FromSeconds(1))
			.DoOnSubscribe(() =>
			{
				StopFallBack();
				_ViewModel._CanvasAnimator.SetTrigger("Connected");
			})
			.DoOnCompleted(() =>
			{
				AudioHandler.GetInstance().PlayMusic("lets_play");
				AnalyticsState.getInstance()._gameStartOrigin = AnalyticsConstant.Values.ORIGIN_REMATCH;
				AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
				if (Bootstrap.IsBootStrapLoaded())
				{
					Observable.Timer(System.TimeSpan.FromSeconds(2)).Do(_ =>
					{
						RematchActionDispatcher.HidePanel();
						InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
						InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
						this.gameObject.SetActive(false);
					}).Subscribe();
				}
			}).Subscribe();
		
	}

	void MoveToNextScene()
	{
		RematchActionDispatcher.HidePanel();
		this.gameObject.SetActive(false);
		if (RematchCleanUpDelegate != null)
		{
			RematchCleanUpDelegate();
		}
	}

	/// <summary>
	/// Reached when the countdown ends with no rematch. Socket and audio cleanup, and cancelling
	/// the connected sequence, happen only when Bootstrap is loaded; the game-over animation, the
	/// speech bubble timeouts, the mic reset and the New Match nudge happen either way.
	/// </summary>
	void GoToFailStateTimer()
	{
		RematchActionDispatcher.SetRematchState(RematchState.states.rematch_failed);
		if (Bootstrap.IsBootStrapLoaded())
		{
			RematchActionDispatcher.WsCleanup(true);
			AudioActionDispatcher.HideAudioChatItems();
			_RematchConnectedDisposable.Dispose();
		}

		Debug.LogError("show nudge for new match");
		_ViewModel._CanvasAnimator.SetTrigger("GameOver");
		if(_2P_player1!=null)
		{
			_2P_player1._SpeechBubbleAnimator.SetTrigger("TimeOut");
			_2P_player1.SetMicStatus(false,true);
		}
		if(_2P_player2!=null)
		{
			_2P_player2._SpeechBubbleAnimator.SetTrigger("TimeOut");
			_2P_player2.SetMicStatus(false,true);
		}
		
		_ViewModel._NewMatchActive.gameObject.SetActive(false);
		_ViewModel._NewMatchNudged.gameObject.SetActive(true);
	}

	/// <summary>
	/// Reached from the fallback timer. Like the timeout path, it marks the rematch failed and
	/// cleans up only under Bootstrap, then plays ConnectionFailed and shows the New Match nudge.
	/// </summary>
	void GoToConnectionLostState()
	{
		RematchActionDispatcher.SetRematchState(RematchState.states.rematch_failed);
		if (Bootstrap.IsBootStrapLoaded())
		{
			AudioActionDispatcher.HideAudioChatItems();
			RematchActionDispatcher.WsCleanup(true);
			_RematchConnectedDisposable.Dispose();
		}

		Debug.Log("Connection Lost");
		_ViewModel._CanvasAnimator.SetTrigger("ConnectionFailed");
		_ViewModel._NewMatchActive.gameObject.SetActive(false);
		_ViewModel._NewMatchNudged.gameObject.SetActive(true);
	}

	/// <summary>
	/// Player updates are not gated by the rematch flag. Id 2 requesting shows the rematch nudge,
	/// id 2 rejecting ends the rematch, and id 1 requesting shows the pressed button; any other
	/// combination does nothing.
	/// </summary>
	public void UpdateState(int id, RematchStatesForPlayer t)
	{
		if (id == 2 && t == RematchStatesForPlayer.REMATCH_REQUESTED)
		{
			ShowNudgeForRematch();
		}
		else if (id == 2 && t == RematchStatesForPlayer.REMATCH_REJECTED)
		{
			ShowNudgeForNewMatch();
		}
		else if (id == 1 && t == RematchStatesForPlayer.REMATCH_REQUESTED)
		{
			ShowRematchButtonPressed();
		}
	}

	private void ShowNudgeForRematch()
	{
		Debug.LogError("show nudge for rematch");
		_ViewModel._RematchActiveButton.gameObject.SetActive(false);
		_ViewModel._RematchPressedButton.gameObject.SetActive(false);
		_ViewModel._RematchNudgedButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// A rejection from player 2 ends the rematch the same way as a timeout, but it does not cancel
	/// the connected sequence or touch the player cards.
	/// </summary>
	private void ShowNudgeForNewMatch()
	{
		RematchActionDispatcher.SetRematchState(RematchState.states.rematch_failed);
		if (Bootstrap.IsBootStrapLoaded())
		{
			RematchActionDispatcher.WsCleanup(true);
			AudioActionDispatcher.HideAudioChatItems();
		}

		Debug.LogError("show nudge for new match");
		_ViewModel._CanvasAnimator.SetTrigger("GameOver");
		_ViewModel._NewMatchActive.gameObject.SetActive(false);
		_ViewModel._NewMatchNudged.gameObject.SetActive(true);
	}

	private void ShowRematchButtonPressed()
	{
		_ViewModel._RematchActiveButton.gameObject.SetActive(false);
		_ViewModel._RematchPressedButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// The remaining seconds are shown as soon as this is subscribed, then after each one-second
	/// tick. With duration 21, the labels read 21, 20, ... 1, 0. At 1 a blocker locks the buttons,
	/// and at 0 the action runs and the interval disposes itself. The disposable variable is read
	/// inside the tick, which only happens after Subscribe has assigned it.
	/// </summary>
	IDisposable HandleConfigureTimer(long duration, Action OnCompleteAction)
	{
		long elapsedTime = 0;
		IDisposable disposable = Disposable.Empty;
		disposable = Observable.Interval(System.TimeSpan.FromSeconds(1))
			.DoOnSubscribe(() => { UpdateAllButtonText(duration); }).Do(_ =>
			{
				elapsedTime = (elapsedTime) + 1;
				var currentVal = duration - elapsedTime;
				UpdateAllButtonText(currentVal);
				if (currentVal == 1)
				{
					clickeBlockerTimeOver.Dispose();
					clickeBlockerTimeOver = HandleClickBlocker(2L, Pause,() => { allowClick = false; }, () => { allowClick = true; }).Subscribe();
				}
				if (currentVal == 0)
				{
					OnCompleteAction();
					disposable.Dispose();
				}
			})
			.Subscribe();

		return disposable;
	}

	/// <summary>
	/// Each timer label is rebuilt as "(Ns)", and its mesh is forced to update so that
	/// preferredWidth matches the new text before the label width is set from it; the height stays
	/// at 80.
	/// </summary>
	private void UpdateAllButtonText(long duration)
	{
		_ViewModel._Rematch_Active_Timer.text = "(" + duration.ToString() + "s)";
		_ViewModel._Rematch_Pressed_Timer.text = "(" + duration.ToString() + "s)";
		_ViewModel._Rematch_Nudge_Timer.text = "(" + duration.ToString() + "s)";

		_ViewModel._Rematch_Active_Timer.ForceMeshUpdate();
		_ViewModel._Rematch_Active_Timer.rectTransform.sizeDelta = new Vector2(_ViewModel._Rematch_Active_Timer.preferredWidth, 80);

		_ViewModel._Rematch_Pressed_Timer.ForceMeshUpdate();
		_ViewModel._Rematch_Pressed_Timer.rectTransform.sizeDelta = new Vector2(_ViewModel._Rematch_Pressed_Timer.preferredWidth, 80);

		_ViewModel._Rematch_Nudge_Timer.ForceMeshUpdate();
		_ViewModel._Rematch_Nudge_Timer.rectTransform.sizeDelta = new Vector2(_ViewModel._Rematch_Nudge_Timer.preferredWidth, 80);
	}

	private void UpdateNoRematchPanelText(long duration)
	{
		_ViewModel._Call_Ends_Text.text = $"match ends in {duration} seconds";
	}
	/// <summary>
	/// Uses the same tick counting as HandleConfigureTimer, but each tick writes the call-ends
	/// text. The subscribe step still writes the button timer labels, so the call-ends text first
	/// changes after one second, showing duration minus one.
	/// </summary>
	IDisposable HandleTimeOverForNoRematch(long duration, Action OnCompleteAction)
	{
		long elapsedTime = 0;
		IDisposable disposable = Disposable.Empty;
		disposable = Observable.Interval(System.TimeSpan.FromSeconds(1))
			.DoOnSubscribe(() => { UpdateAllButtonText(duration); }).Do(_ =>
			{
				elapsedTime = (elapsedTime) + 1;
				var currentVal = duration - elapsedTime;
				UpdateNoRematchPanelText(currentVal);
				if (currentVal == 1)
				{
					clickeBlockerTimeOver.Dispose();
						clickeBlockerTimeOver = HandleClickBlocker(2L, Pause,() => { allowClick = false; }, () => { allowClick = true; }).Subscribe();
				}
				if (currentVal == 0)
				{
					OnCompleteAction();
					disposable.Dispose();
				}
			})
			.Subscribe();

		return disposable;
	}

	/// <summary>
	/// A single timer that, after FALLBACK_TIMEOUT seconds, sends Rematch_Connection_Lost through
	/// the handler; its handle is kept in _FallBackDisposble so that StopFallBack can cancel it.
	/// </summary>
	IDisposable StartFallBack()
	{
		return Observable.Timer(System.TimeSpan.FromSeconds(FALLBACK_TIMEOUT)).Do(_ =>
		{
			handler.SendSceneEvent(-1, RematchStatesForScene.Rematch_Connection_Lost);
		}).Subscribe();
	}

	void StopFallBack()
	{
		_FallBackDisposble.Dispose();
	}

	/// <summary>
	/// Runs onStart on subscribe, then every frame subtracts Time.deltaTime from timeLimit unless
	/// pause returns true. It completes, running onComplete, on the first frame after timeLeft
	/// reaches zero; with timeLimit 2 and no pause, that is about two seconds. Nothing happens
	/// until the caller subscribes.
	/// </summary>
	IObservable<long> HandleClickBlocker(long timeLimit, Func<bool> pause, Action onStart, Action onComplete)
    {
        var timeLeft = (float)timeLimit;
        return Observable.EveryUpdate()
        .DoOnSubscribe(() =>
			{
				onStart();
			})
            .Do(_ => {
                if (pause()) return;
                timeLeft -= Time.deltaTime;
            })
            .TakeWhile(_ => timeLeft > 0)
            .DoOnCompleted(onComplete);
    }
}
