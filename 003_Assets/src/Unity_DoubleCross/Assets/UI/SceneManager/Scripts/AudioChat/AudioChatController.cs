/*
 * Drives the in-game voice chat UI. It builds one state machine per seat, where seat 0 is the
 * local player and seats 1 to 3 are opponents, and each machine animates a CallStatusControl view.
 * It starts a call through the handler that AudioChatManager provides. The handler's self-user and
 * other-user event streams are turned into store actions, state machine events, toasts and
 * analytics. StartCall or StartCallForRematch must run before SetStatusEvent or OnMouseDown,
 * because only InitializeStateControlFSMs fills playerStatusFSM. Once the handler reports status
 * 1, HandlBeginCallForPlayers builds the static playerIDtoView map. Store subscriptions in Awake
 * and Start relocalize text, and end the call either at once or after a linger timer when
 * AudioChatState.Show turns false.
 */
using Zenject;
using System;
using TMPro;
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using static LPUnidux;

public class AudioChatController : MonoBehaviour
{
	public IAudioChatHandler _audioChatHandler;
	/// <summary>
	/// Static map from client player ID to that player's seat view. It is null until
	/// HandlBeginCallForPlayers replaces it with a new dictionary. Both call-event handlers check
	/// membership here before they update AudioChatManager, toasts or analytics.
	/// </summary>
	public static Dictionary<int, CallStatusControl> playerIDtoView = null;

	/// <summary>
	/// UpdateToggleButtonForLocalPlayer hides all four of these buttons, then shows at most one of
	/// them according to the local player's status.
	/// </summary>
	public GameObject HangUpActive;
	public GameObject CallActive;
	public GameObject CallInactive;
	public GameObject HangUpInactive;

	/// <summary>
	/// Seat views indexed by corner ID through GetPlayerUiForCornerID. player0 drives the local
	/// player's state machine and player1 to player3 drive the opponent machines.
	/// </summary>
	public CallStatusControl player0;
	public CallStatusControl player1;
	public CallStatusControl player2;
	public CallStatusControl player3;

	/// <summary>
	/// Receives the local player's status from TakeActionForEventForSelfUser and from the constant
	/// updater started in StartCall.
	/// </summary>
	public delegate void OnAudioStateChanged (CallStatus state);

	public AudioChatToastDisplayer _audioChatToastDisplayer;
	public OnAudioStateChanged triggerAudioStateChanged;

	private bool clicked = false;

	/// <summary>
	/// Set in Awake. GetInstance hands this object to every CallState created for the state
	/// machines.
	/// </summary>
	private static AudioChatController instance;
	/// <summary>
	/// Toast texts that LocalizeToast overwrites. audio_TurnOff_Status is shown on Mute and
	/// audio_TurnOn_Status on UnMute.
	/// </summary>
	private string audio_TurnOn_Status = "Turned Chat Off";
	private string audio_TurnOff_Status = "Turned Chat On";
	/// <summary>
	/// Android permission string passed to both CheckPermission and RequestPermission.
	/// </summary>
	public const string ANDROID_AUDIOCHAT_PERMISSION = "android.permission.RECORD_AUDIO";

	/// <summary>
	/// Starts as Disposable.Empty, so StartCall can dispose it unconditionally before replacing it.
	/// That keeps at most one disconnection subscription alive.
	/// </summary>
	private IDisposable _disconnectionDisposable = Disposable.Empty;
	public List<string> MMIDs;
	/// <summary>
	/// Filled by Zenject. Both the Awake language subscription and LocalizeToast read it.
	/// </summary>
	[Inject]
	private RLocalizationManager _LocalizationManager;

	public static AudioChatController GetInstance ()
	{
		return instance;
	}

	public void Awake ()
	{
		// The singleton must be set before any state machine is built, because the CallState
		// constructors receive GetInstance().
		instance = this;
		HangUpActive.gameObject.SetActive (true);
		CallActive.gameObject.SetActive (false);
		// Each time the header display state changes, the seat labels and toast strings are
		// reloaded for the active language. AddTo ties the subscription to this component's
		// lifetime.
		LPStore.Subject.Where (state => state.HeaderDisplayState.IsStateChanged).Subscribe (state => {	
			string languageKey = _LocalizationManager.GetActiveLanguage ();
			LocalizeAudioText (languageKey);
			LocalizeToast (languageKey);	
		}).AddTo (this);
		_audioChatToastDisplayer.gameObject.SetActive (false);
		// DisposeAll disposes this field, so it must run after Awake has created it.
		compoistesAudioDisposables = new CompositeDisposable ();
	}

	/// <summary>
	/// Assigned in StartCall. The event handlers use it to translate between client, server and
	/// corner IDs.
	/// </summary>
	public PlayerIDMapping _playerIdMapping;

	/// <summary>
	/// Last local status given to UpdateButtonStatus. The constant updater replays it on every tick
	/// unless it is None.
	/// </summary>
	private static CallStatus _MyUpdatedStatus;
	/// <summary>
	/// Each subscription starts as Disposable.Empty, so Dispose is harmless before the first real
	/// subscription.
	/// </summary>
	IDisposable selfUserDisposable = Disposable.Empty;
	IDisposable otherUserDisposable = Disposable.Empty;
	IDisposable focusListserDisposabe = Disposable.Empty;
	/// <summary>
	/// Holds the linger timer created in Start. Because it starts empty, the immediate end-call
	/// path can dispose it even when no timer ever ran.
	/// </summary>
	IDisposable audioDisposables = Disposable.Empty;
	CompositeDisposable compoistesAudioDisposables;

	public void Start ()
	{
		
		// Reacts only to changes of AudioChatState; when Show is still true nothing happens.
		LPStore.Subject.Where (state => state.AudioChatState.IsStateChanged).Subscribe (state =>	{

			if (!state.AudioChatState.Show)
			{
				TeldaLio.MiviVo.Error ("Endcall called");
				// In online multiplayer the call is kept across the end of a match unless the
				// rematch failed. For example, while a rematch is pending this returns early, and
				// in rematch_failed the call ends.
				if (ShouldNotEndCall())
				{
					return;
				}
				// Lingered ending: the first action starts the pulse effect for duration. The
				// second action runs with a delay of duration + GAMESUMMARY_FORCE_DELAY; with the
				// default duration of 20 that is 20 plus that constant. It plays the call-end clip
				// with a 1f timer, ends the call, disposes the timer itself and hides the pulse.
				if (state.AudioChatState.lingered_end_call)
				{
					audioDisposables = Utilities.StartAndEndTimerActions (() => {
						GameSummaryPulseEffectStatus.ShowPulseEffect (duration);
					}, () => {
						Utilities.StartAndEndTimerActions (() => {
							AudioHandler.GetInstance ().PlayMusic (AudioHandler.CALL_END_CLIP);
						}, () => {
							AudioHandler.GetInstance ().StopMusic ();
						},1f);
						EndCall ();
						audioDisposables.Dispose ();
						GameSummaryPulseEffectStatus.HidePulseEffect ();
					}, duration + AudioChatManager.GAMESUMMARY_FORCE_DELAY);
				}
				else
				{					
					EndCall();
					audioDisposables.Dispose ();
					GameSummaryPulseEffectStatus.HidePulseEffect ();
				}
			}	
		}).AddTo (this);
	}

	private bool ShouldNotEndCall()
	{
		return LPState.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER 
		&& LPStore.State.rematchState.currentState != RematchState.states.rematch_failed;
	}

	/// <summary>
	/// Polls the handler every frame, but only after StartCall or StartCallForRematch has assigned
	/// it.
	/// </summary>
	private void Update ()
	{
		if (_audioChatHandler != null) {
			_audioChatHandler.Poll ();
		}
	}

	/// <summary>
	/// Ignored while any global overlay is up. The branch follows seat 0's current state.
	/// PlayerCallButtonClicked is then always sent to seat 0, and in
	/// CreateStatusControlFSMForPlayer only UnMute, Mute and Disconnected have a transition for it:
	/// to Transition, ReConnecting and Connecting respectively. The click counter is incremented
	/// even in other states.
	/// </summary>
	private void OnMouseDown ()
	{
		if (!GlobalOverlayHandler.IsAnyOverlayActive ()) {
			CallStatus status = playerStatusFSM [ 0 ].GetCurrentState ();
			if (status == CallStatus.UnMute) {//muting
				OnMuteClicked ();
			} else if (status == CallStatus.Mute) {//un-muting
				OnUnMuteClicked ();
			} else if (status == CallStatus.Disconnected) {//reconnecting
				TeldaLio.MiviVo.Error ("clicked on disconnection");
				onDisconnectionClicked ();
			}
			SetStatusEvent (0, CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerCallButtonClicked);
			AnalyticsState.getInstance()._totalAudioClicks++;
		}
	}

	public void OnMuteClicked ()
	{
		// Calls the handler directly, so it is only usable once a call has assigned
		// _audioChatHandler.
		_audioChatHandler.SetMute (true);
		TeldaLio.MiviVo.Error ("OnMute Clicked");
	}

	public void OnUnMuteClicked ()
	{
		_audioChatHandler.SetMute (false);
		TeldaLio.MiviVo.Error ("OnUnMute Clicked");
	}

	public void onDisconnectionClicked ()
	{	
		// Does work only while the store says permission is not enabled. Otherwise the click's
		// PlayerCallButtonClicked event in OnMouseDown is the whole reaction.
		if (!LPStore.State.AudioChatPermissionState.isEnabled) {
			TeldaLio.CommonUtilities.RequestPermission (ANDROID_AUDIOCHAT_PERMISSION, "please enable audio chat permission for using audio chat in game", (float permissionStatus) => {
				Debug.Log ("permission status is:" + permissionStatus);
				// The callback's float is cast to int and 1 is treated as granted. Granting joins
				// the channel. Any other value records the refusal and sends Disconnecting, which
				// the player machine maps from Connecting back to Disconnected.
				if ((int)permissionStatus == 1) {
					TeldaLio.MiviVo.Error ("permission enabled on disconnection");
					AudioChatPermissionActions.DispatchEnableAction ();
					_audioChatHandler.JoinChannel ();
				} else {
					TeldaLio.MiviVo.Error ("permission disabled on disconnection");
					AudioChatPermissionActions.DispatchDisabledAction ();
					SetStatusEvent (0, CallStatusControlFSM<CallStatus>.CallStatusEventType.Disconnecting);
				}
			});
		}
	}

	/// <summary>
	/// Analytics are gated on this, so they are sent only when the handler is the concrete
	/// AudioChatHandler type.
	/// </summary>
	private bool IsValidTalk ()
	{
		if (this._audioChatHandler is AudioChatHandler) {
			return true;
		}
		return false;
	}

	private void ToggleAudioButtonForStateCorrection (CallStatus status)
	{
		UpdateButtonStatus (status);
	}

	/// <summary>
	/// One machine per seat, index 0 to 3 matching corner IDs. Entries stay null until
	/// InitializeStateControlFSMs runs.
	/// </summary>
	private CallStatusControlFSM<CallStatus> [] playerStatusFSM = new CallStatusControlFSM<CallStatus> [ 4 ];

	/// <summary>
	/// Rebuilds the machines and begins the rematch call with an empty callback. It then replays
	/// each seat's status stored in the store, playerAudioState indexes 0 to 3, as machine events,
	/// and finally resyncs the local button to seat 0's stored status.
	/// </summary>
	public void StartCallForRematch (PlayerIDMapping playerIdMapping, List<string> MMIDs, Dictionary<int, int> PlayerStatus, bool isAnyRealPlayerExceptMe)
	{

		InitializeStateControlFSMs ();

		this._audioChatHandler = AudioChatManager.GetAudioChatHandler (isAnyRealPlayerExceptMe);

		this._audioChatHandler.BeginCallForRematch (playerIdMapping, PlayerStatus, (int status) => {
		}); 
		SetStatusEvent (0, GetEventForAudioStatus (0, LPStore.State.AudioChatState.playerAudioState [ 0 ]));
		SetStatusEvent (1, GetEventForAudioStatus (1, LPStore.State.AudioChatState.playerAudioState [ 1 ]));
		SetStatusEvent (2, GetEventForAudioStatus (2, LPStore.State.AudioChatState.playerAudioState [ 2 ]));
		SetStatusEvent (3, GetEventForAudioStatus (3, LPStore.State.AudioChatState.playerAudioState [ 3 ]));
		ToggleAudioButtonForStateCorrection (LPStore.State.AudioChatState.playerAudioState [ 0 ]);
	}


	/// <summary>
	/// For seat 0 only UnMute maps to PlayerConnected; Mute, Disconnected and any other status all
	/// become Disconnecting. For opponents the mapping is one-to-one, with OpponentDisconnected for
	/// anything else, so an opponent stored as Mute gets OpponentMute.
	/// </summary>
	private CallStatusControlFSM<CallStatus>.CallStatusEventType GetEventForAudioStatus (int playerID, CallStatus callstatus)
	{
		if (playerID == 0) {
			switch (callstatus) {
			case CallStatus.Mute:
				return CallStatusControlFSM<CallStatus>.CallStatusEventType.Disconnecting;
			case CallStatus.Disconnected:
				return CallStatusControlFSM<CallStatus>.CallStatusEventType.Disconnecting;
			case CallStatus.UnMute:
				return CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerConnected;
			default:
				return CallStatusControlFSM<CallStatus>.CallStatusEventType.Disconnecting;
			}
		} else {
			switch (callstatus) {//in case someone drops while I am reconnecting ( That player(let says 2 list ) gets struck >>I will get his mmid again(loop) and create again inside other players connected)
			case CallStatus.Mute:
				return CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentMute;
			case CallStatus.UnMute:				
				return CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentUnMute;
			case CallStatus.Disconnected:
				return CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentDisconnected;
			default:
				return CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentDisconnected;
			}
		}

	}



	public void StartCall (PlayerIDMapping playerIdMapping, List<string> MMIDs, Dictionary<int, int> PlayerStatus, bool isAnyRealPlayerExceptMe)
	{
		InitializeStateControlFSMs ();
		// PlayerConnecting moves every machine that starts in Launch to Connecting. A local
		// machine started in Disconnected, because permission is missing, keeps itself in
		// Disconnected.
		SetStatusEvent (0, CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerConnecting);
		SetStatusEvent (1, CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerConnecting);
		SetStatusEvent (2, CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerConnecting);
		SetStatusEvent (3, CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerConnecting);
		this._audioChatHandler = AudioChatManager.GetAudioChatHandler (isAnyRealPlayerExceptMe);
		duration = AudioChatManager.GetLingerDuration ();
		// On every update the handler pushes, the stored local status is re-sent to
		// triggerAudioStateChanged and to the button again.
		this._audioChatHandler.StartAudioChatStatusConstantUpdater (() => {
			if (_MyUpdatedStatus != CallStatus.None) {
				triggerAudioStateChanged (_MyUpdatedStatus);
				//Dirty Approach for toggling the same for other guys
				UpdateToggleButtonForLocalPlayer (_MyUpdatedStatus);
				Debug.Log ("+++++constant updated status++++" + _MyUpdatedStatus.ToString ());
			}
		});


		if (AudioChatManager.GetDisconnectionListener () != null) {
			_disconnectionDisposable.Dispose ();
			// A true value ends the call on the handler only. The controller's own event and focus
			// subscriptions stay in place.
			_disconnectionDisposable = AudioChatManager.GetDisconnectionListener ().Subscribe ( (bool disconnectionStatus) => {
				if (disconnectionStatus && this._audioChatHandler != null) {
					this._audioChatHandler.EndCall ();
				}
			});
		}

		int count = MMIDs.Count;
		this._playerIdMapping = playerIdMapping;
		// BeginCall runs only when chat is enabled. Its callback builds the seat views and event
		// subscriptions only when it reports status 1, so otherwise playerIDtoView keeps its
		// previous value.
		if (this._audioChatHandler.IsChatEnabled ()) {
			this._audioChatHandler.BeginCall (playerIdMapping, PlayerStatus, (int status) => {
				if (status == 1)
					HandlBeginCallForPlayers (playerIdMapping, count);
			});
		}
		focusListserDisposabe.Dispose ();
		// On focus changes pauseState is passed to SetMute, but only while seat 0 is UnMute. A
		// talking player is muted while paused and unmuted on return, and a player who muted by
		// choice is left muted.
		focusListserDisposabe = Bootstrap.onFocusLostListener.Do (pauseState => {
			if (this._audioChatHandler != null) {
				if (playerStatusFSM [ 0 ].GetCurrentState () == CallStatus.UnMute) {
					this._audioChatHandler.SetMute (pauseState);
				}
			}
		}).Subscribe ();
	}

	public PlayerIDMapping GetPlayerIdMapping ()
	{
		return this._playerIdMapping;
	}

	/// <summary>
	/// Stops the handler's call and drops the event and focus subscriptions. The disconnection
	/// listener, the machines and the linger timer are left untouched.
	/// </summary>
	public void EndCall ()
	{
		if (this._audioChatHandler != null) {
			this._audioChatHandler.EndCall ();	
			selfUserDisposable.Dispose ();
			otherUserDisposable.Dispose ();			
			focusListserDisposabe.Dispose ();
		}
	}

	/// <summary>
	/// Replaces the view map, hides all four seats, then shows only the seats present in the
	/// mapping. For an entry with server ID 7 at corner 2, player2 is shown and registered under
	/// the client ID for server 7. If two entries resolve to the same client ID, the first view
	/// stays registered.
	/// </summary>
	private void HandlBeginCallForPlayers (PlayerIDMapping playerIdMapping, int count)
	{
		playerIDtoView = new Dictionary<int, CallStatusControl>();

		player0.gameObject.SetActive (false);
		player1.gameObject.SetActive (false);
		player2.gameObject.SetActive (false);
		player3.gameObject.SetActive (false);

		Dictionary <int, int> mapping = this._playerIdMapping.GetCornerIDForServerIDMapping ();
		foreach (KeyValuePair<int, int> entry in mapping)
		{
			CallStatusControl ui = GetPlayerUiForCornerID (entry.Value);			
			ui.gameObject.SetActive (true);
			int pid = this._playerIdMapping.GetClientFromServerPlayerID (entry.Key);
			if(!playerIDtoView.ContainsKey(pid)){//tPrevent exception ( some players in game has same corner id and during rematch we will try to update the same id again
				playerIDtoView.Add (pid, ui);
			}
		}
		// Old subscriptions are disposed before resubscribing so repeated begin callbacks don't
		// stack handlers. The field named selfUserDisposable holds the other-user subscription and
		// otherUserDisposable holds the self-user one.
		selfUserDisposable.Dispose ();
		otherUserDisposable.Dispose ();
		selfUserDisposable = this._audioChatHandler.GetOtherUserCallEventObserver ().Subscribe (TakeActionForEventForOtherUser);
		otherUserDisposable = this._audioChatHandler.GetSelfUserCallEventObserver ().Subscribe (TakeActionForEventForSelfUser);
	}

	/// <summary>
	/// Drops both call-event subscriptions without ending the call.
	/// </summary>
	public void DisposeAcitveUserListeners(){
		selfUserDisposable.Dispose ();
		otherUserDisposable.Dispose ();
	}

	/// <summary>
	/// Corner IDs 0 to 3 map to player0 through player3; any other value gives null.
	/// </summary>
	private CallStatusControl GetPlayerUiForCornerID (int cornerID)
	{
		switch (cornerID) {
		case 0:
			return player0;
		case 1:
			return player1;
		case 2:
			return player2;
		case 3:
			return player3;
		default:
			return null;
		}
	}

	/// <summary>
	/// Event sent to an opponent seat for each reported status. Statuses missing from this map
	/// become None in GetTransitionEventFor and are not sent.
	/// </summary>
	private Dictionary<CallStatus,CallStatusControlFSM<CallStatus>.CallStatusEventType> callStatusToEvent = new Dictionary<CallStatus, CallStatusControlFSM<CallStatus>.CallStatusEventType> () {
			{ CallStatus.Mute, CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentMute },
			{ CallStatus.UnMute, CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentUnMute },
			{ CallStatus.OpponentConnected, CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentConnected },
			{ CallStatus.Disconnected, CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentDisconnected }
		};

	private CallStatusControlFSM<CallStatus>.CallStatusEventType GetTransitionEventFor (CallStatus status)
	{
		if (callStatusToEvent.ContainsKey (status)) {
			return callStatusToEvent [status];
		}
		return CallStatusControlFSM<CallStatus>.CallStatusEventType.None;
	}

	/// <summary>
	/// Translates the client ID to a server ID and then to a corner ID, and stores the status in
	/// the store. Only events for players other than 0 go on to drive machines and analytics.
	/// </summary>
	private void TakeActionForEventForOtherUser (CallEvent tevent)
	{
		int playerId = tevent.playerID;
		int serverPlayerID = this._playerIdMapping.GetServerFromClientPlayerID (playerId);
        int cornerID = _playerIdMapping.GetCornerIdForServerID(serverPlayerID);

		CallStatus callStatus = tevent.status;		
		AudioActionDispatcher.SetPlayerStatus (playerId, callStatus);

		if (playerId != 0) {//someone else

			// UnMute first sends OpponentConnected and then the mapped OpponentUnMute. An opponent
			// in Connecting goes to UnMute on the first event. One in Mute ignores the first,
			// moves to ReConnecting on the second, and reaches UnMute on a later
			// OpponentConnected.
			if (callStatus == CallStatus.UnMute) {
				SetStatusEvent (0, CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentConnected);
				SetStatusEvent (cornerID, CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentConnected);
			}
			CallStatusControlFSM<CallStatus>.CallStatusEventType eventToTrigger = GetTransitionEventFor (callStatus);
			if (eventToTrigger != CallStatusControlFSM<CallStatus>.CallStatusEventType.None) {
				SetStatusEvent (cornerID, eventToTrigger);
			}

			if (playerIDtoView.ContainsKey (playerId)) {
				AudioChatManager.SetPlayerAudioStatus (playerId, callStatus);

				if (IsValidTalk ()) {

					if (callStatus == CallStatus.UnMute)
					{
						AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AC_OTHER_PLAYER_TALKING);
					}
					else
					{
						//playerStatus logic is to check no playerAudioChat happening if I mute my mic
						//as tPlayerstate.isRealPlayerCurrentlyTalking pickup even other player talking info!!!
						int currentPlayerTalkingCount = 0;
						// Counts opponent seats 1 to 3 whose machine is UnMute. For example, if
						// seat 1 is Mute and seat 2 is UnMute the count is 1 and no event is
						// logged; the not-talking event is logged only when the count is 0.
						for(int i =1 ;i<=3;i++)
						{
							CallStatus currentUiStatus = playerStatusFSM[ i ].GetCurrentState ();
							if ( currentUiStatus == CallStatus.UnMute)
							{
								currentPlayerTalkingCount++;
							}
						}

						if(currentPlayerTalkingCount <1 )
						{
							AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AC_OTHER_PLAYER_NOT_TALKING);

						}
					}

				}
			}
			if (this._audioChatHandler != null) {
				// Only Mute and UnMute events, together with the current ID mapping, are passed to
				// the handler's channel evaluation.
				if (tevent.status == CallStatus.Mute || tevent.status == CallStatus.UnMute) {
					this._audioChatHandler.EvaluateChannelAndOptimise (tevent, this._playerIdMapping);
				}
			}
		}
	}

	/// <summary>
	/// Updates the button status, no animation ( always 0 index )
	/// </summary>
	/// <param name="state">State.</param>
	public void UpdateButtonStatus (CallStatus state) {
		// Storing the status here makes the constant updater from StartCall keep reapplying it.
		// Seat 0's status in AudioChatManager is updated as well.
		_MyUpdatedStatus = state;
		UpdateToggleButtonForLocalPlayer (state);
		AudioChatManager.SetPlayerAudioStatus (0, state);
	}

	/// <summary>
	/// Only events for player 0 act beyond the store update. UnMute broadcasts PlayerConnected to
	/// every machine: the local machine moves from Connecting or ReConnecting to UnMute, and the
	/// opponent tables define no transition for it.
	/// </summary>
	private void TakeActionForEventForSelfUser (CallEvent tevent)
	{
		int playerId = tevent.playerID;
		CallStatus callStatus = tevent.status;
		int serverPlayerID = _playerIdMapping.GetServerFromClientPlayerID (playerId);

        AudioActionDispatcher.SetPlayerStatus (playerId, callStatus);

		if (playerId == 0) 
		{
			if(callStatus ==  CallStatus.UnMute)
			{				
				BroadcastStatusEvent(CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerConnected);
			}

			if (playerIDtoView.ContainsKey (playerId)) {
				//turning mute or unmute ImageFill Animation
				if(callStatus == CallStatus.Mute) {
					if (_audioChatToastDisplayer != null) {
						_audioChatToastDisplayer.SetInfo (serverPlayerID, audio_TurnOff_Status);
					}
				} else if (callStatus == CallStatus.UnMute) {
					if (_audioChatToastDisplayer != null) {
						_audioChatToastDisplayer.SetInfo (serverPlayerID, audio_TurnOn_Status);
					}
				}

				// Reached only when player 0 has a registered view, so the toast, the state
				// callback and the analytics all depend on HandlBeginCallForPlayers having run.
				triggerAudioStateChanged (callStatus);

				if (IsValidTalk ()) {
					AnalyticsState.getInstance()._currentAudioState = tevent.status.ToString();

					if (callStatus == CallStatus.UnMute)
					{
						AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AC_PLAYER_TALKING);
					}
					else
					{
						// Disconnected and Mute each log their own event first. Every status other
						// than UnMute then also logs AC_PLAYER_NOT_TALKING.
						if( callStatus == CallStatus.Disconnected)//audio disconnection
						{
							AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AC_PLAYER_AUDIO_DISCONNECTED);
						}
						if( callStatus == CallStatus.Mute)  //mike muting
						{
							AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AC_PLAYER_AUDIO_NOT_IN_MOOD);					
						}

						AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AC_PLAYER_NOT_TALKING);
					}
				}
			}
		}
	}

	/// <summary>
	/// Hides the four seats, three of the buttons and the toast. HangUpInactive is not changed
	/// here.
	/// </summary>
	public void HideAllItems ()
	{		
		player0.gameObject.SetActive (false);
		player1.gameObject.SetActive (false);
		player2.gameObject.SetActive (false);
		player3.gameObject.SetActive (false);
		HangUpActive.gameObject.SetActive (false);
		CallActive.gameObject.SetActive (false);
		CallInactive.gameObject.SetActive (false);

		_audioChatToastDisplayer.gameObject.SetActive (false);
	}

	private void UpdateToggleButtonForLocalPlayer (CallStatus state)
	{
		//ToToggle fast, same object will be set active twice sometime
		if (HangUpActive == null || CallActive == null || CallInactive == null) 
		{
			return;
		}
		HangUpActive.gameObject.SetActive (false);
		CallActive.gameObject.SetActive (false);
		CallInactive.gameObject.SetActive (false);
		HangUpInactive.gameObject.SetActive (false);

		// Mute and Disconnected both show CallActive, UnMute shows HangUpActive, Connecting shows
		// CallInactive and Transition shows HangUpInactive. Any other status leaves all four
		// hidden.
		if (state == CallStatus.Mute) 
		{
			CallActive.gameObject.SetActive (true);
		} 
		else if (state == CallStatus.UnMute) 
		{
			HangUpActive.gameObject.SetActive (true);
		} 
		else if (state == CallStatus.Connecting) 
		{
			CallInactive.gameObject.SetActive (true);
		}else if( state == CallStatus.Disconnected)
		{
			CallActive.gameObject.SetActive (true);	
		}else if ( state == CallStatus.Transition)
		{
			HangUpInactive.gameObject.SetActive (true);
		}
	}


	private void LocalizeAudioText (string languageKey)
	{
		player0.LocalizePlayerChatStatus (languageKey);
		player1.LocalizePlayerChatStatus (languageKey);
		player2.LocalizePlayerChatStatus (languageKey);
		player3.LocalizePlayerChatStatus (languageKey);
	}

	private void LocalizeToast (string languageKey) {

		// Both toast strings come from the English entries under "lang_eng", passed through
		// Translate and then the action registered for languageKey. A language or key missing from
		// these dictionaries makes the indexer throw KeyNotFoundException.
		Dictionary<string, Dictionary<string, string>> t_LocalizeDict = this._LocalizationManager.GetlangMap ();
		string defaultLang = "lang_eng";

		this.audio_TurnOn_Status = this._LocalizationManager.GetActionMap () [ languageKey ].Invoke (LocalizationManager.Translate (t_LocalizeDict [ defaultLang ] [ "AUDIO_TURNED_ON" ]) );
		this.audio_TurnOff_Status = this._LocalizationManager.GetActionMap () [ languageKey ].Invoke (LocalizationManager.Translate (t_LocalizeDict [ defaultLang ] [ "AUDIO_TURNED_OFF" ]) );
	}

	/// <summary>
	/// Disposes the linger timer, the composite and the four seat views. The call, its
	/// subscriptions and the machines are not touched here.
	/// </summary>
	public void DisposeAll ()
	{
		audioDisposables.Dispose ();
		compoistesAudioDisposables.Dispose ();

		player0.Dispose ();
		player1.Dispose ();
		player2.Dispose ();
		player3.Dispose ();
	}

	private void DisposeFSMs()
	{
		// The null check covers the first build, when the array still holds nulls.
		foreach (var item in playerStatusFSM) {
			if (item != null) {
				item.Dispose ();
			}		
		}
	}

	/// <summary>
	/// Old machines are disposed before new ones replace them. Index 0 gets the local-player
	/// transition table and indexes 1 to 3 the opponent table.
	/// </summary>
	private void InitializeStateControlFSMs()
	{

		DisposeFSMs();


		playerStatusFSM [ 0 ] = CreateStatusControlFSMForPlayer (player0);
		playerStatusFSM [ 1 ] = CreateStatusControlFSMForOpponent (player1);
		playerStatusFSM [ 2 ] = CreateStatusControlFSMForOpponent (player2);
		playerStatusFSM [ 3 ] = CreateStatusControlFSMForOpponent (player3);

	}


	private CallStatusControlFSM<CallStatus> CreateStatusControlFSMForPlayer(CallStatusControl control)
	{
		CallStatusControlFSM<CallStatus> playerStatus;

		//if permisssion is enabled
		if (TeldaLio.CommonUtilities.CheckPermission (ANDROID_AUDIOCHAT_PERMISSION)) {
			playerStatus = new CallStatusControlFSM<CallStatus> (CallStatus.Launch, "Player");
		}else{			
			playerStatus = new CallStatusControlFSM<CallStatus> (CallStatus.Disconnected, "Player");
		}

		playerStatus.AddState (CallStatus.Disconnected, new CallState_Disconnected (control, GetInstance ()));
		playerStatus.AddState (CallStatus.Launch, new CallState_Start (control, GetInstance ()));		
		playerStatus.AddState (CallStatus.Connecting, new CallState_Connecting (control, GetInstance ()));
		playerStatus.AddState (CallStatus.PlayerConnected, new CallState_PlayerConnected (control, GetInstance ()));
		playerStatus.AddState (CallStatus.OpponentConnected, new CallState_OpponentConnected (control));
		playerStatus.AddState (CallStatus.Mute, new CallState_Mute (control, GetInstance ()));
		playerStatus.AddState (CallStatus.Transition, new CallState_MikeMuting (control, GetInstance ()));
		playerStatus.AddState (CallStatus.UnMute, new CallState_Talking (control, GetInstance ()));
		playerStatus.AddState (CallStatus.ReConnecting, new CallState_ReConnecting (control, GetInstance ()));
	

		playerStatus.AddTransition (CallStatus.Disconnected, CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerConnecting, CallStatus.Disconnected);
		playerStatus.AddTransition (CallStatus.Disconnected, CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerCallButtonClicked, CallStatus.Connecting);
		playerStatus.AddTransition (CallStatus.Connecting, CallStatusControlFSM<CallStatus>.CallStatusEventType.Disconnecting, CallStatus.Disconnected);


		// Normal local path: Launch goes to Connecting on PlayerConnecting and then to UnMute on
		// PlayerConnected. A click goes to Transition, OnMutingAnimationComplete goes to Mute,
		// another click goes to ReConnecting, and PlayerConnected returns to UnMute.
		playerStatus.AddTransition (CallStatus.Launch, CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerConnecting, CallStatus.Connecting);
		playerStatus.AddTransition (CallStatus.Connecting, CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerConnected, CallStatus.UnMute);

		playerStatus.AddTransition (CallStatus.UnMute, CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerCallButtonClicked, CallStatus.Transition);
		playerStatus.AddTransition (CallStatus.Transition, CallStatusControlFSM<CallStatus>.CallStatusEventType.OnMutingAnimationComplete, CallStatus.Mute);
		playerStatus.AddTransition (CallStatus.Mute, CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerCallButtonClicked, CallStatus.ReConnecting);

		playerStatus.AddTransition (CallStatus.ReConnecting, CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerConnected, CallStatus.UnMute);

		playerStatus.AddTransition (CallStatus.Connecting, CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentMute, CallStatus.Mute);

		// Start is called only after every state and transition is registered.
		playerStatus.Start ();
		return playerStatus;
	}

	private CallStatusControlFSM<CallStatus> CreateStatusControlFSMForOpponent(CallStatusControl control)
	{
		// Opponent machines always start in Launch, whatever the permission state.
		var opponentStatus = new CallStatusControlFSM<CallStatus> (CallStatus.Launch, "Opponent");

		opponentStatus.AddState (CallStatus.Disconnected, new CallState_Disconnected (control, GetInstance ()));
		opponentStatus.AddState (CallStatus.Launch, new CallState_Start (control, GetInstance ()));		
		opponentStatus.AddState (CallStatus.Connecting, new CallState_Connecting (control, GetInstance ()));
		opponentStatus.AddState (CallStatus.PlayerConnected, new CallState_PlayerConnected (control, GetInstance ()));
		opponentStatus.AddState (CallStatus.OpponentConnected, new CallState_OpponentConnected (control));
		opponentStatus.AddState (CallStatus.Mute, new CallState_Mute (control, GetInstance ()));
		opponentStatus.AddState (CallStatus.Transition, new CallState_MikeMuting (control, GetInstance ()));
		opponentStatus.AddState (CallStatus.UnMute, new CallState_Talking (control, GetInstance ()));
		opponentStatus.AddState (CallStatus.ReConnecting, new CallState_OpponentReConnecting (control));

		// From Connecting an opponent goes to Disconnected on OpponentDisconnected, to UnMute on
		// OpponentConnected or OpponentUnMute, and to Transition on OpponentMute. From
		// Disconnected, PlayerConnecting or OpponentConnected returns it to Connecting.
		opponentStatus.AddTransition (CallStatus.Connecting, CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentDisconnected, CallStatus.Disconnected);

		opponentStatus.AddTransition (CallStatus.Disconnected, CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerConnecting, CallStatus.Connecting);
		opponentStatus.AddTransition (CallStatus.Disconnected, CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentConnected, CallStatus.Connecting);

		opponentStatus.AddTransition (CallStatus.Launch, CallStatusControlFSM<CallStatus>.CallStatusEventType.PlayerConnecting, CallStatus.Connecting);
		opponentStatus.AddTransition (CallStatus.Connecting, CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentConnected, CallStatus.UnMute);

		opponentStatus.AddTransition (CallStatus.Connecting, CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentMute, CallStatus.Transition);
		opponentStatus.AddTransition (CallStatus.UnMute, CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentMute, CallStatus.Transition);
		opponentStatus.AddTransition (CallStatus.Transition, CallStatusControlFSM<CallStatus>.CallStatusEventType.OnMutingAnimationComplete, CallStatus.Mute);
		opponentStatus.AddTransition (CallStatus.Mute, CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentUnMute, CallStatus.ReConnecting);
		opponentStatus.AddTransition (CallStatus.Connecting, CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentUnMute, CallStatus.UnMute);

		opponentStatus.AddTransition (CallStatus.ReConnecting, CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentConnected, CallStatus.UnMute);

		opponentStatus.Start ();

		return opponentStatus;
	}

	/// <summary>
	/// Seat indexes outside 0 to 3 are ignored; SetStatusEvent(4, …) returns without effect.
	/// </summary>
	private void SetStatusEvent (int playerId, CallStatusControlFSM<CallStatus>.CallStatusEventType eventType)
	{
		//ex : Use 0 ( 0,0 , 0,1 ,0, 2)
		if (playerId < 0 || playerId >= playerStatusFSM.Length) {
			return;
		}

		playerStatusFSM [ playerId ].Transition (eventType);
	}

	private void BroadcastStatusEvent (CallStatusControlFSM<CallStatus>.CallStatusEventType eventType)
	{		
		// Sends the event to all four machines, so they must already be built.
		foreach (var item in playerStatusFSM) {
			item.Transition (eventType);	
		}
	}

	/// <summary>
	/// Default linger length, used until StartCall replaces it with
	/// AudioChatManager.GetLingerDuration.
	/// </summary>
	private float duration = 20f;
}

/// <summary>
/// Value type that carries one call status report. The constructor always sets shouldPlayAudio to
/// true.
/// </summary>
public struct CallEvent
{
	public int playerID;
	public CallStatus status;
	public CallQuality quality;//for future use
	public bool shouldPlayAudio;

	public CallEvent (int tplayerID, CallStatus tstatus, CallQuality tquality)
	{
		this.playerID = tplayerID;
		this.status = tstatus;
		this.quality = tquality;
		this.shouldPlayAudio = true;
	}
	//tinstead of reading string every time
	public CallEvent SetNewEventValues (int tplayerID, CallStatus tstatus, CallQuality tquality, bool playAudio = true){
		this.playerID = tplayerID;
		this.status = tstatus;
		this.quality = tquality;
		this.shouldPlayAudio = playAudio;
		return this;
	}
}
