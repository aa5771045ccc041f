/*
 * Runs the first-launch intro screen. ShowIntro reads the store's intro flag to show or hide the
 * screen, and when it is shown, VoiceHandle runs. VoiceHandle either skips the intro, when a
 * previous run stopped during the permission ask, or plays the intro music on chained timers and
 * then calls FTUEPermissionFlow. That flow checks or requests the record-audio permission. A grant
 * leads to startClassicOnlineFTUE, which dispatches online, two-player and mode actions before
 * loading the next screen; a refusal marks the first-run flags complete and routes to choice
 * selection. Timer subscriptions live in audioDisposables, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Firebase.Analytics;
using TeldaLio;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using Debug = UnityEngine.Debug;
using static LPUnidux;
using System.Runtime.CompilerServices;

public class IntroScreenPresenter : MonoBehaviour, IDisposable
{
	[Inject] private IntroScreenViewModel _IntroViewModel;
	private CompositeDisposable _OnClickDisposables;
	[Inject(Id = "IntroSceneCanvasScalar")] private CanvasScaler _scalar;
	[Inject] private RLocalizationManager _LocalizationManager;

	public IDisposable obs1 = Disposable.Empty;

	private CompositeDisposable audioDisposables;
	
	private void Awake()
	{
		// Picks the canvas match axis from the aspect ratio: 1080x1920 gives 0.5625, below 0.57,
		// so it matches width (0); 1200x1920 gives 0.625, so it matches height (1). Exactly 0.57
		// takes the first branch.
		float width = Screen.width;
		float height = Screen.height;
		float aspect = width / height;
		if(aspect >= 0.57f)
			_scalar.matchWidthOrHeight = 1f;
		else if(aspect <= 0.57f)
			_scalar.matchWidthOrHeight = 0f;


		// Created here because Dispose and VoiceHandle both use it without a null check, so Awake
		// must run first.
		audioDisposables = new CompositeDisposable();
	}


	public void SetDiwaliItems()
	{
		// Remote config flag, read with false as the fallback argument; it decides whether all
		// three festive objects are shown or hidden together.
		bool diwaliActive = TeldaLio.CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<bool>("diwali_active", "",false);
		if (diwaliActive)
		{
			_IntroViewModel._DiwaliDiyas.gameObject.SetActive(true);
			_IntroViewModel._DiwaliFrame.gameObject.SetActive(true);
			_IntroViewModel._DiwaliWishes.gameObject.SetActive(true);
		}
		else
		{
			_IntroViewModel._DiwaliDiyas.gameObject.SetActive(false);
			_IntroViewModel._DiwaliFrame.gameObject.SetActive(false);
			_IntroViewModel._DiwaliWishes.gameObject.SetActive(false);
		}
	}


	private void VoiceHandle(){
		var isFTUEComplete1 = PersistentDB.getInstance().Get<bool>(ConfigSettings.FIRST_TIME_INTRO_COMPLETE, false);
		var isFirstTimePermissionAsked =
			PersistentDB.getInstance().Get<bool>(ConfigSettings.AUDIO_CHAT_PERMISSION_POPUP_ON, false);
		// FTUEPermissionFlow sets the popup flag before asking for permission. Finding that flag
		// set while the intro is still incomplete means an earlier run stopped mid-ask, so the
		// intro is skipped, every first-run flag is marked done and the permission is stored as
		// don't-ask-again.
		if (isFirstTimePermissionAsked && !isFTUEComplete1) {
			UnityEngine.Debug.LogError("force close at audichat permission ask");

			PersistentDB.getInstance().Set<bool>(ConfigSettings.FIRST_TIME_INTRO_COMPLETE, true);
			PersistentDB.getInstance().Set<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, true);
			AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.DONT_ASK_AGAIN);
			PersistentDB.getInstance().Set<bool>(ConfigSettings.FTUE_GAME_COMPLETE, true);
			Router.NavigateTo("/new-choice-selection", new Dictionary<string, object>());
			// The terms banner is dispatched only when no "tnc_accepted" key has been stored.
			if (!PersistentDB.getInstance().Has("tnc_accepted"))
			{
				LSTCBannerDisplayActions.DispatchShowAction();
			}
		} else {
			Debug.LogError ("ftue permission flow");

			AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FTUE_INTRO_INITIATED);
			// Timeline: the main track starts on subscribe; at 14.36 s it is replaced by end track
			// B or A, depending on the festive flag; 3 s later the music stops and the permission
			// flow begins, about 17.36 s after the start.
			IDisposable subscription = Observable.Timer(TimeSpan.FromSeconds(14.36f))
				.DoOnSubscribe(() => { AudioHandler.GetInstance().PlayMusic(AudioHandler.INTRO_MAIN); })
				.DoOnCompleted(() => {
						AudioHandler.GetInstance().StopMusic();
						bool diwaliActive = TeldaLio.CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<bool>("diwali_active", "",false);
						if (diwaliActive)
						{
							AudioHandler.GetInstance().PlayMusic(AudioHandler.INTRO_END_B);
						}
						else
						{
							AudioHandler.GetInstance().PlayMusic(AudioHandler.INTRO_END_A);
						}
				})
				.ContinueWith(Observable.Timer(TimeSpan.FromSeconds(3)))
				.DoOnCompleted(() =>
				{
					AudioHandler.GetInstance().StopMusic();
					
					FTUEPermissionFlow();
				})
				.Subscribe();

			// Disposing audioDisposables cancels any pending timers, so the permission flow cannot
			// fire after this presenter is disposed.
			subscription.AddTo(audioDisposables);
		}


	}

	private void FTUEPermissionFlow() {
		// Set before the check so a later launch can detect that this step began.
		PersistentDB.getInstance().Set<bool>(ConfigSettings.AUDIO_CHAT_PERMISSION_POPUP_ON, true);

		var permissionstatus = CommonUtilities.CheckPermission("android.permission.RECORD_AUDIO");
		if (permissionstatus)
		{
			startClassicOnlineFTUE();
		}
		else
		{
				CommonUtilities.RequestPermission ("android.permission.RECORD_AUDIO", "please enable audio chat permission for using audio chat in game", delegate(float permissionStatus) {
					UnityEngine.Debug.LogError("permission status is:" + permissionStatus);
					// The callback status is cast to int: 1 means granted, 2 leads to
					// DONT_ASK_AGAIN and any other value leads to DENIED. The two refusal branches
					// differ only in the status they store.
					if ((int)permissionStatus == 1) {
						startClassicOnlineFTUE();
						LPAppsFlyerAnalytics.GetInstance().SafeLogEvents(LPAppsFlyerAnalytics.AF_CHAT_PERMISSION_ACCEPTED_EVENT, new Dictionary<string, string>());

					} else {
						UnityEngine.Debug.LogError("permission is disabled");
						 AudioChatPermissionActions.DispatchDisabledAction();
						if ((int)permissionStatus == 2) {
							
							PersistentDB.getInstance().Set<bool>(ConfigSettings.FIRST_TIME_INTRO_COMPLETE, true);
							PersistentDB.getInstance().Set<bool>(ConfigSettings.FTUE_GAME_COMPLETE, true);
							PersistentDB.getInstance().Set<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, true);
							AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.DONT_ASK_AGAIN);
							Router.NavigateTo("/new-choice-selection", new Dictionary<string, object>());
							if (!PersistentDB.getInstance().Has("tnc_accepted"))
							{
								LSTCBannerDisplayActions.DispatchShowAction();
							}
						} else {
							
							PersistentDB.getInstance().Set<bool>(ConfigSettings.FIRST_TIME_INTRO_COMPLETE, true);
							PersistentDB.getInstance().Set<bool>(ConfigSettings.FTUE_GAME_COMPLETE, true);
							PersistentDB.getInstance().Set<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, true);
							AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.DENIED);
							Router.NavigateTo("/new-choice-selection", new Dictionary<string, object>());
							if (!PersistentDB.getInstance().Has("tnc_accepted"))
							{
								LSTCBannerDisplayActions.DispatchShowAction();
							}
						}
					}
						
					// Logged after every callback result, including a grant.
					AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AUDIOCHAT_PERMISSION_RESULT);


				});
		}
	}



	private void startClassicOnlineFTUE() {

		PersistentDB.getInstance().Set<bool>(ConfigSettings.FIRST_TIME_INTRO_COMPLETE, true);
		UnityEngine.Debug.LogError("permission is enabled");
		AudioChatPermissionActions.DispatchEnableAction();
		AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.ACCEPTED);


		NewSetGameChoice.Action choiceAction = new NewSetGameChoice.Action();
		choiceAction.SelectedChoice = ChoiceState.Choices.ONLINE_MULTIPLAYER;
		LPStore.Dispatch(choiceAction);

		NewSetGameMode.Action modeAction = new NewSetGameMode.Action();
		// SHORT is kept only when the store's StartWithMode is SHORT; every other mode becomes
		// CLASSIC.
		modeAction.SelectedMode = LPStore.State.Mode.StartWithMode == ModesState.Modes.SHORT ? ModesState.Modes.SHORT : ModesState.Modes.CLASSIC;
		LPStore.Dispatch(modeAction);

		PlayerSetupTypeActions.Dispatch2PAction();

		AnalyticsState.getInstance()._CurrentChoice = ChoiceState.Choices.ONLINE_MULTIPLAYER;
		// The screen load goes through the foreground queue, since this method may be reached from
		// the permission callback.
		ThreadingUtils.RunOnForegroundQueue (delegate {
			NewNavigateFromMode.LoadAndNavigateToNextScreen ();
		});
	}


	public void ShowIntro()
	{
		// Showing the screen also starts the audio timeline, so each call with the flag set begins
		// another VoiceHandle run.
		if (LPStore.State.introState.show)
		{
			gameObject.SetActive(true);
			_IntroViewModel._PulseEffectWinner.Play();
			VoiceHandle();
		}
		else
		{
			_IntroViewModel._PulseEffectWinner.Stop();
			gameObject.SetActive(false);
		}
	}



	public void Dispose()
	{
		// Cancels the intro timers first, then stops whatever track is playing.
		audioDisposables.Dispose();
		AudioHandler.GetInstance().StopMusic();
	}
}
