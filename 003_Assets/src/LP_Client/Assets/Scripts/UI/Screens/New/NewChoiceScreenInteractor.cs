/*
 * Drives the choice screen within a Router-based navigation flow, and defines the Unidux actions,
 * reducers and dispatch helpers for the choice, mode, popup, resume, bet and player-setup parts of
 * LPUIState. The interactor answers navigation lifecycle callbacks by dispatching show and hide
 * actions. In Start it subscribes to LPStore, so that state parts flagged through IsStateChanged
 * drive its child NewChoiceScreenPresenter. Each reducer copies one action field into the state
 * and sets that part's changed flag, which is what those Where filters test. NewNavigateFromMode
 * reads mode and choice from the store to additively load a gameplay scene and route onward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;
using Braneno;
using Braneno.Cricket;
using static LPUnidux;
using TeldaLio;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Router endpoint for the choice screen; it must be in the scene so Start can register it and find
/// a NewChoiceScreenPresenter among its children.
/// </summary>
public class
NewChoiceScreenInteractor : MonoBehaviour,INavigable
{
	[Inject] private SharePanelHandler _shareHandler;
	[Inject]
	private RLocalizationManager _LocalizationManager;
	private NewChoiceScreenPresenter _NewChoiceScreenPresenter;
	/// <summary>
	/// Handle for the presenter's reward-countdown subscription; OnResume replaces it and OnDestroy
	/// releases it.
	/// </summary>
	private IDisposable _SetNextRewardTimer;

	/// <summary>
	/// Name under which Router.RegisterEndpoint in Start exposes this screen.
	/// </summary>
	public string EndPoint ()
	{
		return "new-choice-selection";
	}

	public bool HistoryEnabled ()
	{
		return true;
	}

	public bool IsFullscreenAndOpaque ()
	{
		return false;
	}

	/// <summary>
	/// First display only shows the screen and header; the resume work in OnResume (timer,
	/// analytics, popups) is not done here.
	/// </summary>
	public void OnCreate (Dictionary<string, object> context)
	{
		NewChoiceDisplayActions.DispatchShowNewChoiceScreenAction ();
		InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction ();
	}

	public void OnResume (Dictionary<string, object> context)
	{
		// Disposing before reassigning keeps a single countdown running across repeated resumes;
		// Start must already have replaced the null default with Disposable.Empty.
		_SetNextRewardTimer.Dispose ();
		_NewChoiceScreenPresenter.DisplayBannerAd ();

		RematchActionDispatcher.SetState(false);
		RematchActionDispatcher.HidePanel();
		NewChoiceDisplayActions.DispatchShowNewChoiceScreenAction ();

		InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction ();

		LoadingScreenOnlineModeActions.ResetMatchMakingInState ();
		// The presenter returns the subscription, so this class owns its lifetime.
		_SetNextRewardTimer = _NewChoiceScreenPresenter.SetNextRewardTimerText ();

		// The source screen is set before logging the enter event, and the share-popup branch
		// below may overwrite it.
		AnalyticsState.getInstance ()._sourceScreen = AnalyticsConstant.Values.SOURCE_CHOICE;
		AnalyticsState.getInstance ().NextAnalyticEvent (eAnalyticsEvent.ENTER_HOME_CHOICE);

		// While the terms flag is absent, the terms banner is shown instead of any share popup.
		if (!TeldaLio.PersistentDB.getInstance ().Has ("tnc_accepted", true, "DEFAULT")) {
			lstcDisposable.Dispose ();
			// Any banner timer still pending is dropped first, so only one is ever outstanding;
			// the show action fires three frames after subscribing.
			lstcDisposable = Observable.Do<long> (Observable.TimerFrame (3), 
                                _ => {LSTCBannerDisplayActions.DispatchShowAction (); }).Subscribe ();
		} else {
			// A checkpoint of -1 means there is nothing to check.
			long checkPoint = _shareHandler.GetLastCheckPOint ();

			if (checkPoint != -1) {
				PowerUserCheckPointInfo info = _shareHandler.GetPowerUserHolderForCheckPoint (checkPoint);
				
				// The popup is shown only for an unhandled checkpoint with sharing enabled.
				// Nothing here marks it handled, so it appears again on each resume until
				// OnBackPressed does that.
				if(info != null && !info.IsHandledAlready()) {
					bool enable =  _shareHandler.ShouldEnableShare ();

					if(enable) {
						MiviVo.Error("+++++++++ showing popup for TT +++++++++++" +info._checkpoint.ToString());
						InGameHeaderDisplayActions.DispatchShowSharePopupPanel ();
                        AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_SHARE_POPUP;
					}
				}
			}
		}

        InGameHeaderDisplayActions.DispatchUpdatedProfilepanel();
	}

	/// <summary>
	/// Hides everything OnCreate and OnResume showed and releases both subscriptions this class
	/// owns.
	/// </summary>
	void INavigable.OnDestroy (Dictionary<string, object> context)
	{
		NewChoiceDisplayActions.DispatchHideNewChoiceScreenAction ();
		InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction ();
		InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction ();
		_SetNextRewardTimer.Dispose ();
		lstcDisposable.Dispose();
	}

	/// <summary>
	/// Unlike OnDestroy, pausing keeps the reward timer and banner subscriptions alive, so OnResume
	/// can replace them.
	/// </summary>
	public void OnPause (bool safeToHide, Dictionary<string, object> context)
	{
		NewChoiceDisplayActions.DispatchHideNewChoiceScreenAction ();
		InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction ();
		InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction ();
	}

	/// <summary>
	/// Handles back in priority order: share popup, then rule screen, then the exit confirmation.
	/// It always reports the press as consumed by returning true.
	/// </summary>
	bool INavigable.OnBackPressed (Dictionary<string, object> context)
	{

		// Closing the share popup by back marks its checkpoint handled, using the same conditions
		// as OnResume, so it is not shown again.
		if(LPStore.State.sharePopupState.show) {
			long checkPoint = _shareHandler.GetLastCheckPOint ();

			if(checkPoint != -1) {
				PowerUserCheckPointInfo info = _shareHandler.GetPowerUserHolderForCheckPoint (checkPoint);

				if(info != null && !info.IsHandledAlready()) {
					bool enable =  _shareHandler.ShouldEnableShare ();

					if(enable) {
						info.SetHandledAlready();
                        AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_CHOICE;
					}
				}
			}

			InGameHeaderDisplayActions.DispatchHideSharePopupPanel ();

		} else if(LPStore.State.RuleState.Show) {
			// An open rule screen is closed before any exit prompt is considered.
			RuleScreenDisplayActions.DispatchHideRuleSceneAction ();
		} else {
			
            // With no overlay open, back shows the are-you-sure prompt over a tint panel and hides
            // the header options.
            InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction ();
            InGameHeaderDisplayActions.DispatchShowInGameAreYouSureAction ();
            InGameHeaderDisplayActions.DispatchShowPopUpTintPanel ();
            InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction ();
      	}

        // These coin panels are hidden on every back press, whichever branch ran.
        InGameHeaderDisplayActions.DispatchHideFreeCoinPanelAction();
        InGameHeaderDisplayActions.DispatchHideRewardCoinPanelAction();

		return true;
	}


	/// <summary>
	/// Finishes at once without invoking onCompleteCallback.
	/// </summary>
	public IEnumerator OnPrepare (Dictionary<string, object> context, Action<bool> onCompleteCallback)
	{
		yield break;
	}

    /// <summary>
    /// Starts as Disposable.Empty so the first Dispose in OnResume or OnDestroy is harmless.
    /// </summary>
    IDisposable lstcDisposable = Disposable.Empty;
	/// <summary>
	/// Registers with Router, starts hidden and wires store subscriptions. These subscriptions have
	/// no stored handle and are not disposed by OnDestroy.
	/// </summary>
	private void Start ()
  	{
    _SetNextRewardTimer = Disposable.Empty;
		_NewChoiceScreenPresenter = GetComponentInChildren<NewChoiceScreenPresenter> ();
		Router.RegisterEndpoint (this);
		NewChoiceDisplayActions.DispatchHideNewChoiceScreenAction ();
		InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction ();
		InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction ();
		// This filter tests the header part's flag, yet the body reads Choice.show from the live
		// store. So toggling the choice screen takes effect when a header change is flagged, for
		// example the header show dispatched alongside it in OnCreate.
		LPStore.Subject
			.Where (state => state.HeaderDisplayState.IsStateChanged)
			.Subscribe (state => {
				// Showing refreshes presenter content and starts lobby music only if another clip
				// is playing, so the track does not restart on each header change.
				if (LPStore.State.Choice.show) {
					_NewChoiceScreenPresenter.gameObject.SetActive (true);
					_NewChoiceScreenPresenter.SetSSMValues();
					_NewChoiceScreenPresenter.WalletEnableDisableExp();
					_NewChoiceScreenPresenter.ConfigureSharePanel ();

					if (AudioHandler.GetInstance ().GetCurrentClipName () != AudioHandler.LOBBY_MUSIC) {
                        AudioHandler.GetInstance().PlayMusic(AudioHandler.LOBBY_MUSIC);
					}
				} else {
					_NewChoiceScreenPresenter.gameObject.SetActive (false);
				}
			});
		
		// Re-localizes when the terms banner state changes, presumably so banner-related text
		// follows the active language.
		LPStore.Subject
			.Where (state => state.LSTCBannerStatus.IsStateChanged)
			.Subscribe (state => {
				_NewChoiceScreenPresenter.Localize (_LocalizationManager.GetActiveLanguage());
			});

		// A second subscriber on the same filter as above, so header changes both toggle
		// visibility and re-localize.
		LPStore.Subject
			.Where (state => state.HeaderDisplayState.IsStateChanged)
			.Subscribe (state => {
				_NewChoiceScreenPresenter.Localize (_LocalizationManager.GetActiveLanguage());
			});

		// Refreshes the coin display whenever the coin HUD part is flagged changed.
		LPStore.Subject
			.Where (state => state.CoinHudState.IsStateChanged)
			.Subscribe (state => {
				_NewChoiceScreenPresenter.ShowCoinHud ();
			});

		// The player image is refreshed only when the profile info panel is INACTIVE.
		LPStore.Subject
			.Where(state => state.HeaderDisplayState.IsStateChanged)
			.Subscribe(state => {
				if(state.HeaderDisplayState.ProfileInfoPanelDisplay == HeadersDisplayState.DisplayStatus.INACTIVE) {
					_NewChoiceScreenPresenter.SetplayerImage ();
				}
			});
		_NewChoiceScreenPresenter.SetDiwaliItems ();
	}
}


/// <summary>
/// Action and reducer for the choice screen's visibility flag, read by the interactor's header
/// subscription.
/// </summary>
public static class NewChoiceDisplayAction
{
	public class Action
	{
		public bool show;
	}

	public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	{
		/// <summary>
		/// Mutates the incoming state in place and flags Choice as changed so filtered subscribers
		/// react; every reducer below follows this pattern on its own part.
		/// </summary>
		public override LPUIState Reduce (LPUIState state, Action action)
		{
			state.Choice.show = action.show;
			state.Choice.SetStateChanged (true);
			return state;
		}
	}
}
 

public class NewSetGameChoice
{
	public class Action
	{
		public ChoiceState.Choices SelectedChoice = ChoiceState.Choices.NONE;
	}

	/// <summary>
	/// Sets the selected choice. NONE here, together with a NONE player setup, is what lets
	/// LoadAndNavigateToNextScreen preload a gameplay scene.
	/// </summary>
	public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	{
		public override LPUIState Reduce (LPUIState state, Action action)
		{
			state.Choice.CurrentChoice = action.SelectedChoice;
			state.Choice.SetStateChanged (true);
			return state;
		}
	}
}



/// <summary>
/// Helpers that build and dispatch the visibility action, so callers need not construct it.
/// </summary>
public static class NewChoiceDisplayActions
{	
	public static void DispatchShowNewChoiceScreenAction ()
	{
		NewChoiceDisplayAction.Action action = new NewChoiceDisplayAction.Action ();
		action.show = true;
		LPStore.Dispatch (action);
	}

	public static void DispatchHideNewChoiceScreenAction ()
	{
		NewChoiceDisplayAction.Action action = new NewChoiceDisplayAction.Action ();
		action.show = false;
		LPStore.Dispatch (action);
	}
}

/// <summary>
/// Sets the current mode, which NewNavigateFromMode reads to pick a route and scene.
/// </summary>
public static class NewSetGameMode
{
	public class Action
	{
		public ModesState.Modes SelectedMode = ModesState.Modes.NONE;
	}

	public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	{
		public override LPUIState Reduce (LPUIState state, Action action)
		{
			state.Mode.CurrentMode = action.SelectedMode;
			state.Mode.SetStateChanged (true);
			return state;
		}
	}
}

/// <summary>
/// Writes StartWithMode, not CurrentMode, so navigation does not read this value.
/// </summary>
public static class ClassicOrShort
{
	public class Action
	{
		public ModesState.Modes ComaSelectedMode= ModesState.Modes.NONE;
	}

	public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	{
		public override LPUIState Reduce (LPUIState state, Action action)
		{
			state.Mode.StartWithMode = action.ComaSelectedMode;
			state.Mode.SetStateChanged (true);
			return state;
		}
	}
}


public static class NewModeDisplay
{
	public class Action
	{
		public bool show;
	}

	public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	{
		public override LPUIState Reduce (LPUIState state, Action action)
		{
			state.Mode.show = action.show;
			state.Mode.SetStateChanged (true);
			return state;
		}
	}
}


/// <summary>
/// The resume and auto-play reducers share GameResumeAndAutoPlayState and its single changed flag.
/// </summary>
public class NewSetShouldGameResume
{
	 public class Action
	 {
		 public bool ShouldResume;
	 }

	 public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	 {
		 public override LPUIState Reduce(LPUIState state, Action action)
		 {
			 state.GameResumeAndAutoPlayState.ShouldResume = action.ShouldResume;
			 state.GameResumeAndAutoPlayState.SetStateChanged (true);
			 return state;
		 }
	 }
}

public class NewSetShouldOnlineGameResume
{
	 public class Action
	 {
		 public bool ShouldOnlineResume;
	 }

	 public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	 {
		 public override LPUIState Reduce(LPUIState state, Action action)
		 {
			 state.GameResumeAndAutoPlayState.ShouldOnlineResume = action.ShouldOnlineResume;
			 state.GameResumeAndAutoPlayState.SetStateChanged (true);
			 return state;
		 }
	 }
}



public class NewSetIsAutoPlayOn
{
	 public class Action
	 {
		 public bool IsAutoPlayOn;
	 }

	 public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	 {
		 public override LPUIState Reduce(LPUIState state, Action action)
		 {
			 state.GameResumeAndAutoPlayState.IsAutoPlayOn = action.IsAutoPlayOn;
			 state.GameResumeAndAutoPlayState.SetStateChanged (true);
			 return state;
		 }
	 }
}



/// <summary>
/// Stores the code of a created room, kept separate from RoomCode below.
/// </summary>
public class NewSetCreatedRoomCode
{
	public class Action
	{
		public string CreatedRoomCode = string.Empty;
	}

	public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	{
		public override LPUIState Reduce (LPUIState state, Action action)
		{
			state.Choice.CreatedRoomCode = action.CreatedRoomCode;
			state.Choice.SetStateChanged (true);
			return state;
		}
	}
}

public class NewSetRoomCode
{
	public class Action
	{
		public string RoomCode= string.Empty;
	}

	public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	{
		public override LPUIState Reduce (LPUIState state, Action action)
		{
			state.Choice.RoomCode = action.RoomCode;
			state.Choice.SetStateChanged (true);
			return state;
		}
	}
}

/// <summary>
/// The action field is JoinedPlayersCount, while the state field it writes is JoinedPeopleCount.
/// </summary>
public class NewSetJoinedPlayersCount
{
	public class Action
	{
		public int JoinedPlayersCount;
	}

	public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	{
		public override LPUIState Reduce (LPUIState state, Action action)
		{
			state.Choice.JoinedPeopleCount = action.JoinedPlayersCount;
			state.Choice.SetStateChanged (true);
			return state;
		}
	}
}

public class NewSetJoinButtonStatus
{
	public class Action
	{
		public ChoiceState.PrivateJoinButtonStatus Status;
	}

	public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	{
		public override LPUIState Reduce (LPUIState state, Action action)
		{
			state.Choice.JoinStatus = action.Status;
			state.Choice.SetStateChanged (true);
			return state;
		}
	}
}



/// <summary>
/// The three popup reducers share ChoicePopup and its single changed flag.
/// </summary>
public static class NewPrivatePopupDisplay
{
	public class Action
	{
		public ChoicePopupState.ChoicePopupStatus Status = ChoicePopupState.ChoicePopupStatus.INACTIVE;
	}

	public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	{
		public override LPUIState Reduce (LPUIState state, Action action)
		{
			state.ChoicePopup.PrivateChoicePopupStatus = action.Status;
			state.ChoicePopup.SetStateChanged (true);
			return state;
		}
	}
}

public static class NewPrivateEnterCodePopupDisplay
{
	public class Action
	{
		public ChoicePopupState.ChoicePopupStatus Status = ChoicePopupState.ChoicePopupStatus.INACTIVE;
	}

	public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	{
		public override LPUIState Reduce (LPUIState state, Action action)
		{
			state.ChoicePopup.PrivateEnterCodePopupStatus = action.Status;
			state.ChoicePopup.SetStateChanged (true);
			return state;
		}
	}
}

public static class NewResumePopupDisplay
{
	public class Action
	{
		public ChoicePopupState.ChoicePopupStatus Status = ChoicePopupState.ChoicePopupStatus.INACTIVE;
	}

	public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	{
		public override LPUIState Reduce (LPUIState state, Action action)
		{
			state.ChoicePopup.ResumePopupStatus = action.Status;
			state.ChoicePopup.SetStateChanged (true);
			return state;
		}
	}
}

public static class NewBetAmountAction 
{
	 public class Action
	 {
	 	public long betAmount;
	 }

	 public class Reducer : Unidux.ReducerBase<global::LPUIState, Action>
	 {
	 	public override global::LPUIState Reduce(global::LPUIState state, Action action)
	 	{
	 		state.BetState.betAmount = action.betAmount;
	 		state.BetState.SetStateChanged (true);
	 		return state;
	 	}
	 }
}


/// <summary>
/// Sets the player setup type; Dispatch4PAction and Dispatch2PAction below are its helpers.
/// </summary>
public class NewSetPlayerSetupType   
{
	public class Action
	{
		public PlayerSetTypeState.PlayerSetupType PlayerSetupType = PlayerSetTypeState.PlayerSetupType.NONE;
	}

	public class Reducer : Unidux.ReducerBase<LPUIState, Action>
	{
		public override LPUIState Reduce (LPUIState state, Action action)
		{
			state.PlayerSetupType.CurrentPlayerSetupType = action.PlayerSetupType;
			state.PlayerSetupType.SetStateChanged (true);
			return state;
		}
	}
}

   

public static class NewJoinedPlayerActions
{
	public static void SetJoinedPlayersCountValue (int players)
	{
		NewSetJoinedPlayersCount.Action action = new NewSetJoinedPlayersCount.Action ();
		action.JoinedPlayersCount = players;
		LPStore.Dispatch (action);
	}
}

/// <summary>
/// Each setter dispatches separately, so each call produces its own state change.
/// </summary>
public static class NewRoomCodeActions
{
	public static void SetCreatedRoomCode (string code)
	{
		NewSetCreatedRoomCode.Action action = new NewSetCreatedRoomCode.Action ();
		action.CreatedRoomCode = code;
		LPStore.Dispatch (action);
	}
	public static void SetRoomCode (string code)
	{
		NewSetRoomCode.Action action = new NewSetRoomCode.Action ();
		action.RoomCode = code;
		LPStore.Dispatch (action);
	}
}

/// <summary>
/// Moves the private join button between unclicked and clicked-once.
/// </summary>
public static class NewJoinButtonStatusActions
{
	public static void DispatchUnclickedJoinButtonStatus ()
	{
		NewSetJoinButtonStatus.Action action = new NewSetJoinButtonStatus.Action ();
		action.Status = ChoiceState.PrivateJoinButtonStatus.JOIN_UNCLICKED;
		LPStore.Dispatch (action);
	}


	public static void DispatchClickedOnceJoinButtonStatus ()
	{
		NewSetJoinButtonStatus.Action action = new NewSetJoinButtonStatus.Action ();
		action.Status = ChoiceState.PrivateJoinButtonStatus.JOIN_CLICKED_ONCE;
		LPStore.Dispatch (action);
	}
}

/// <summary>
/// Visibility helpers for the mode screen, writing Mode.show.
/// </summary>
public static class NewModeScreenDisplayActions
{	
	public static void DispatchHideNewModeSceneAction ()   
	{
		NewModeDisplay.Action action = new NewModeDisplay.Action ();
		action.show = false;
		LPStore.Dispatch (action);   
	}

	public static void DispatchShowNewModeSceneAction ()   
	{
		NewModeDisplay.Action action = new NewModeDisplay.Action ();
		action.show = true;
		LPStore.Dispatch(action);   
	}
}

/// <summary>
/// Each method maps true to ACTIVE and false to INACTIVE before dispatching.
/// </summary>
public static class NewModeScreenPopup
{
	public static void ShowResume(bool status)
	{
		NewResumePopupDisplay.Action action = new NewResumePopupDisplay.Action ();
		if(status)
			action.Status = ChoicePopupState.ChoicePopupStatus.ACTIVE;
		else 
			action.Status = ChoicePopupState.ChoicePopupStatus.INACTIVE;
		LPStore.Dispatch (action);
	}

	public static void ShowPrivateEnterCode(bool status)
	{
		NewPrivateEnterCodePopupDisplay.Action action = new NewPrivateEnterCodePopupDisplay.Action ();
		if(status)
			action.Status = ChoicePopupState.ChoicePopupStatus.ACTIVE;
		else 
			action.Status = ChoicePopupState.ChoicePopupStatus.INACTIVE;
		LPStore.Dispatch (action);
	}

	public static void ShowPrivate(bool status)
	{
		NewPrivatePopupDisplay.Action action = new NewPrivatePopupDisplay.Action ();
		if(status)
			action.Status = ChoicePopupState.ChoicePopupStatus.ACTIVE;
		else 
			action.Status = ChoicePopupState.ChoicePopupStatus.INACTIVE;
		LPStore.Dispatch (action);
	}
}

/// <summary>
/// Each setter dispatches its own action, although all three write the same state part.
/// </summary>
public static class NewGameResume {
	public static void SetShouldResume (bool status)
	{
		NewSetShouldGameResume.Action action = new NewSetShouldGameResume.Action ();
		action.ShouldResume = status;
		LPStore.Dispatch (action);
	}

	public static void SetIsAutoPlayOn(bool status)  
	{
		NewSetIsAutoPlayOn.Action action = new NewSetIsAutoPlayOn.Action ();
		action.IsAutoPlayOn= status;
		LPStore.Dispatch (action);
	}

	public static void SetShouldOnlineResume (bool status)
	{
		NewSetShouldOnlineGameResume.Action action = new NewSetShouldOnlineGameResume.Action ();
		action.ShouldOnlineResume = status;
		LPStore.Dispatch (action);
	}
}

public static class NewBettingActions
{
	 public static void SetBetAmount (long value)
	 {
	  NewBetAmountAction.Action action = new NewBetAmountAction.Action ();
	   action.betAmount = -value;
	   LPUnidux.LPStore.Dispatch (action );
	 }
}


/// <summary>
/// Routes out of mode and choice selection using the mode held in LPStore, and loads gameplay
/// scenes additively.
/// </summary>
public static class NewNavigateFromMode
{
	/// <summary>
	/// Linear scan of SceneManager's scene list, matching by scene name.
	/// </summary>
	static bool IsSceneLoaded (string name)
	{
		for (int index = 0; index < UnityEngine.SceneManagement.SceneManager.sceneCount; index++) {
			if (UnityEngine.SceneManagement.SceneManager.GetSceneAt (index).name == name) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// With no mode chosen yet, it returns to mode selection with the header visible. Otherwise it
	/// hides the header and follows a relative route for SHORT, CLASSIC, CRICKET or TREASURE; any
	/// other mode leaves the header hidden and navigates nowhere.
	/// </summary>
	public static void NavigateToNextScreen ()
	{
		ModesState.Modes currentMode = LPUnidux.LPStore.State.Mode.CurrentMode;

		if(LPUnidux.LPStore.State.Mode.CurrentMode == ModesState.Modes.NONE) {
			HeaderDisplayActions.DispatchShowHeaderSceneAction();
			Router.NavigateTo ("/new-mode-selection", new Dictionary<string, object> ());
		} else {
			HeaderDisplayActions.DispatchHideHeaderSceneAction();
			if(currentMode == ModesState.Modes.SHORT)
				Router.NavigateTo ("./short-ludo-game", new Dictionary<string, object> ());
			else if(currentMode == ModesState.Modes.CLASSIC)
				Router.NavigateTo ("./game", new Dictionary<string, object> ());
			else if(currentMode == ModesState.Modes.CRICKET)
				Router.NavigateTo ("./cricket-game", new Dictionary<string, object> ());
			else if(currentMode == ModesState.Modes.TREASURE)
				Router.NavigateTo ("./treasure-game", new Dictionary<string, object> ());
		}
	}

	/// <summary>
	/// Uses absolute routes and covers only CLASSIC, CRICKET and SHORT. For TREASURE only the
	/// header is hidden.
	/// </summary>
	public static void NavigateToRematch()
	{
		ModesState.Modes currentMode = LPUnidux.LPStore.State.Mode.CurrentMode;
		HeaderDisplayActions.DispatchHideHeaderSceneAction();

		if(currentMode == ModesState.Modes.CLASSIC)
			Router.NavigateTo ("/game", new Dictionary<string, object> ());
		else if(currentMode == ModesState.Modes.CRICKET)
			Router.NavigateTo ("/cricket-game", new Dictionary<string, object> ());
		else if(currentMode == ModesState.Modes.SHORT)
			Router.NavigateTo ("/short-ludo-game", new Dictionary<string, object> ());
	}

	/// <summary>
	/// Delegates straight to LoadAndNavigateToNextScreen.
	/// </summary>
	public static void ShowAdAndNavigateToNextScreen()
	{
		LoadAndNavigateToNextScreen ();
	}

	/// <summary>
	/// Example: mode CLASSIC, choice NONE and setup NONE with ExperienceEngine not loaded. The
	/// scene is added additively, the header is shown and then hidden again by
	/// NavigateToNextScreen, and the route becomes "./game".
	/// </summary>
	public static void LoadAndNavigateToNextScreen()
	{
		ModesState.Modes currentMode = LPUnidux.LPStore.State.Mode.CurrentMode;

		// Preloading happens only when both choice and player setup are NONE. TREASURE and NONE
		// modes load no scene here.
		if(LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.NONE
			&& LPUnidux.LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.NONE) {
			if(currentMode == ModesState.Modes.CLASSIC) {
				// The loaded check avoids adding a second copy of the scene on repeated calls.
				if (!IsSceneLoaded ("ExperienceEngine")) {
					UnityEngine.SceneManagement.SceneManager.LoadScene ("ExperienceEngine", UnityEngine.SceneManagement.LoadSceneMode.Additive);
				}
			} else if (currentMode == ModesState.Modes.CRICKET) {
				if (!IsSceneLoaded ("ExperienceEngineCricket")) {
					UnityEngine.SceneManagement.SceneManager.LoadScene ("ExperienceEngineCricket", UnityEngine.SceneManagement.LoadSceneMode.Additive);
				}
			} else if (currentMode == ModesState.Modes.SHORT) {
				if (!IsSceneLoaded ("ExperienceEngineShortLudo")) {
					UnityEngine.SceneManagement.SceneManager.LoadScene ("ExperienceEngineShortLudo", UnityEngine.SceneManagement.LoadSceneMode.Additive);
				}
			}
		}

		// This show is kept only when the mode is NONE; NavigateToNextScreen hides the header for
		// any chosen mode.
		HeaderDisplayActions.DispatchShowHeaderSceneAction();
		NavigateToNextScreen ();
	}
}

/// <summary>
/// Dispatches three separate INACTIVE actions, so ChoicePopup subscribers may be notified once per
/// popup.
/// </summary>
public static class NewModePopupBulkControl
{
	public static void CloseAll()
	{
		NewModeScreenPopup.ShowPrivate (false);
		NewModeScreenPopup.ShowPrivateEnterCode (false);
		NewModeScreenPopup.ShowResume (false);
	}
}

/// <summary>
/// Selects four- or two-player setup. Either one is not NONE, so it stops
/// LoadAndNavigateToNextScreen from preloading a scene.
/// </summary>
public static class PlayerSetupTypeActions
{
	public static void Dispatch4PAction ()
	{
		NewSetPlayerSetupType.Action action = new NewSetPlayerSetupType.Action ();
		action.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER;
		LPStore.Dispatch (action); 
	}

	public static void Dispatch2PAction ()
	{
		NewSetPlayerSetupType.Action action = new NewSetPlayerSetupType.Action ();
		action.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER; 
		LPStore.Dispatch (action);  
	}
} 
