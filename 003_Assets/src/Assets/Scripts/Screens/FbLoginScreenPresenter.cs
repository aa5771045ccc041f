/*
 * Drives the login screen. On wake it picks the canvas scaling from the screen aspect ratio, hides
 * the progress bar and wires the login, privacy and terms buttons. A login click runs a chain of
 * callbacks: an internet check, then the login attempt, then on success a one-second delay before
 * routing to the intro or the choice screen. Along the way each step dispatches progress values of
 * 0, 25, 75 or 100, which HandleBar and SetUpProgress turn into bar visibility and fill width. The
 * login-complete flag in PersistentDB is set true on success and false on every failure path.
 */
using UnityEngine;
using Zenject;
using UniRx;
using TeldaLio;
using static LPUnidux;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using LPUtilities;

public class FbLoginScreenPresenter : MonoBehaviour, IDisposable
{
	[Inject(Id = "FbLoginScaler")]
	public CanvasScaler _scaler;
	[Inject]
	private FbLoginScreenViewModel _FbLoginScreenViewModel;

	[Inject]
	private FbLoginScreenInteractor _FbLoginScreenInteractor;

	/// <summary>
	/// Holds the three button subscriptions; created in LoginButtonHandler and released together in
	/// Dispose.
	/// </summary>
	private CompositeDisposable _OnClickDisposables;

	[Inject]
	private RLocalizationManager _LocalizationManager;

	[Inject]
	private FacebookLoginHandler _FacebookLoginHandler;

	//COMMON Terms and Condition
	private string TnCURL = "http://pelvivex.com/terms_and_conditions.html";
	/// <summary>
	/// This and the terms address above are fallbacks, opened by the link buttons when remote
	/// config returns no PRIVACY_URL or TNC_URL value.
	/// </summary>
	private string PrivacyURL = "http://pelvivex.com/privacy/";

	private void Awake()
	{
		MiviVo.Error("FBLOGIN AWAKE");
		float log1 = Screen.width;
		float log2 = Screen.height;
		// Width over height: portrait 1080x1920 gives 0.5625, below 0.57, so the scaler matches
		// width (0), while 1080x1800 gives 0.6 and matches height (1).
		float log3 = (float)log1 / (float)log2;
		if (log3 >= 0.57f)
		{
			_scaler.matchWidthOrHeight = 1f;
		}
		else if (log3 <= 0.57f)
		{
			_scaler.matchWidthOrHeight = 0f;
		}
		LoginButtonHandler();
		// Resets the shared bar-visibility and progress state so the screen opens with the login
		// controls rather than the bar.
		FbLoginScreenBarDisplayActions.DispatchHideFbloginBarScreenAction();
		FbLoginProgressPercentageActions.SetFbLoginProgressPercentageActions(0);
	}

	public void SetDiwaliItems()
	{
		// Reads the remote-config flag with false passed as the default, and shows or hides the
		// seasonal objects to match.
		bool isDiwaliActive = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<bool>("diwali_active", string.Empty, false);
		if (isDiwaliActive)
		{
			_FbLoginScreenViewModel._DiwaliObjects.gameObject.SetActive(true);
		}
		else
		{
			_FbLoginScreenViewModel._DiwaliObjects.gameObject.SetActive(false);
		}
	}

	private long GetEpochTimeForCurrent()
	{
		// Seconds measured against a local-kind epoch; the result is used only as a difference
		// between two calls, so the shared offset cancels out.
		DateTime epochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
		long tick = (long)(DateTime.Now - epochTime).TotalSeconds;
		return tick;
	}

	private void LoginButtonHandler()
	{
		_OnClickDisposables = new CompositeDisposable();
		_FbLoginScreenViewModel._FbLoginButton.OnClickAsObservable().Subscribe(_ =>
		{
			AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FB_LOGIN_INITIATED);
			LudoLogger.LogFBLogin(new Dictionary<string, object>() {{"event", "button clicked"}});
			// Captured once per click; the success, failure and retry paths subtract it to log
			// elapsed seconds.
			long initialTick = GetEpochTimeForCurrent();

			// Clicks are ignored while another overlay is showing.
			if (!GlobalOverlayHandler.IsAnyOverlayActive())
			{
				FbLoginScreenBarDisplayActions.DispatchShowFbloginBarScreenAction();
				FbLoginProgressPercentageActions.SetFbLoginProgressPercentageActions(25);
				// Shared no-connection path: hides the bar, resets progress to 0, shows the
				// disconnection display and clears the login-complete flag. It runs when the first
				// internet check fails, or when a failed login is followed by a failed check.
				Action retry = (() =>
				{
					FbLoginScreenBarDisplayActions.DispatchHideFbloginBarScreenAction();
					FbLoginProgressPercentageActions.SetFbLoginProgressPercentageActions(0);

					long finalTick1 = GetEpochTimeForCurrent();
					long diffTick1 = finalTick1 - initialTick;
					Debug.Log(" disconnection time: "+ diffTick1);
					FbDisconnectionDisplayActions.Show();
					PersistentDB.getInstance().Set(FacebookLoginHandler.FACEBOOK_LOGIN_COMPLETE, false, true);
					LudoLogger.LogFBLogin(new Dictionary<string, object>() {{"event", "retry initiated"}});
				});

				TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(isInternetAvailable =>
				{
					{
						LudoLogger.LogFBLogin(new Dictionary<string, object>() {{"event", "checking internet"}});
						// A result of -1 means no connection; any other value goes on to the login
						// attempt at 75%.
						if (isInternetAvailable != -1)
						{
							LudoLogger.LogFBLogin(new Dictionary<string, object>() {{"event", "attempt login"}});
							FbLoginProgressPercentageActions.SetFbLoginProgressPercentageActions(75);

							// The first callback runs on a successful login, the second on
							// failure.
							_FacebookLoginHandler.AttemptToLogin(() =>
							{
								long finalTick = GetEpochTimeForCurrent();
								long diffTick = finalTick - initialTick;
								Debug.Log("fblogin time " + diffTick);
								LudoLogger.LogFBLogin(new Dictionary<string, object>() {{"event", "login success"}});
								AnalyticsState.getInstance().NextAnalyticEvent (eAnalyticsEvent.FB_LOGIN_COMPLETED);
								FbLoginProgressPercentageActions.SetFbLoginProgressPercentageActions(100);
								PersistentDB.getInstance().Set(FacebookLoginHandler.FACEBOOK_LOGIN_COMPLETE, true, true);

								// Routing waits one second after progress reaches 100; Do with
								// Subscribe runs the body when the timer fires.
								Observable.Timer(TimeSpan.FromSeconds(1)).Do((x) =>
								{
									bool firstTimeUserTutorialComplete = PersistentDB.getInstance().Get(ConfigSettings.FIRST_TIME_INTRO_COMPLETE, false, true);
									// Users who finished the intro go to choice selection and also
									// get the terms banner if tnc_accepted was never stored.
									// Everyone else logs an install-analytics event and is sent to
									// the intro.
									if (firstTimeUserTutorialComplete)
									{
										Router.NavigateTo("/new-choice-selection", new Dictionary<string, object>());
										if (!PersistentDB.getInstance().Has("tnc_accepted"))
										{
											LSTCBannerDisplayActions.DispatchShowAction();
										}
									}
									else
									{
										LPAppsFlyerAnalytics.GetInstance().SafeLogEvents(LPAppsFlyerAnalytics.AF_FB_LOGIN_COMPLETE_EVENT, new Dictionary<string, string>());
										Router.NavigateTo("/Intro", new Dictionary<string, object>());
									}
									InGameHeaderDisplayActions.DispatchUpdatedProfilepanel();
								}).Subscribe();
							}, () =>
							{
								// A failed login triggers a second connectivity check: with
								// internet the screen only returns to the login button, without it
								// retry also shows the disconnection display.
								TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck((InternetAvailable) =>
								{
									long finalTick = GetEpochTimeForCurrent();
									long diffTick = finalTick - initialTick;
									Debug.Log("fblogin failure time  " + diffTick);
									if(InternetAvailable!= -1)
									{
										FbLoginScreenBarDisplayActions.DispatchHideFbloginBarScreenAction();
										FbLoginProgressPercentageActions.SetFbLoginProgressPercentageActions(0);
										PersistentDB.getInstance().Set(FacebookLoginHandler.FACEBOOK_LOGIN_COMPLETE, false, true);
									}
									else
									{
										PersistentDB.getInstance().Set(FacebookLoginHandler.FACEBOOK_LOGIN_COMPLETE, false, true);
										retry();
									}
									LudoLogger.LogFBLogin(new Dictionary<string, object>() {{"event", "login failed"}});
								});

							});
						}
						else
						{
							retry();
						}
					}
				});
			}
		}).AddTo(_OnClickDisposables);
		// Each link reads its address from remote config on every click, so a changed value takes
		// effect without reopening the screen.
		_FbLoginScreenViewModel._LSTCPrivacyClick.OnClickAsObservable().Subscribe(_ =>
		{
			MiviVo.Error("PrivacyClicked");
			Application.OpenURL(CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<string>("PRIVACY_URL", string.Empty, PrivacyURL));
		}).AddTo(_OnClickDisposables);

		//Terms and Condition
		_FbLoginScreenViewModel._LSTCTnCClick.OnClickAsObservable().Subscribe(_ =>
		{
			MiviVo.Error("TnCClicked");
			Application.OpenURL(CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<string>("TNC_URL", string.Empty, TnCURL));
		}).AddTo(_OnClickDisposables);

	}

	public void HandleBar()
	{
		// The bar and the login controls are mutually exclusive: showing the bar hides the button
		// container, terms and label, and hiding it shows them again.
		if (LPState.fbLoginSate.showBar)
		{
			_FbLoginScreenViewModel._ProgressBar.gameObject.SetActive(true);
			_FbLoginScreenViewModel._FbloginContainer.gameObject.SetActive(false);
			_FbLoginScreenViewModel._TnCGameObject.gameObject.SetActive(false);
			_FbLoginScreenViewModel._TextforFB.gameObject.SetActive(false);
		}
		else
		{
			_FbLoginScreenViewModel._ProgressBar.gameObject.SetActive(false);
			_FbLoginScreenViewModel._FbloginContainer.gameObject.SetActive(true);
			_FbLoginScreenViewModel._TnCGameObject.gameObject.SetActive(true);
			_FbLoginScreenViewModel._TextforFB.gameObject.SetActive(true);
		}
	}

	public void SetUpProgress(float percentValue)
	{
		if (_FbLoginScreenViewModel._ProgressBarPercent.enabled)
		{
			// Width grows linearly at 6.29 units per percent with a fixed height of 41, so 25
			// gives 157.25 and 100 gives 629; the size changes only while the fill image is
			// enabled.
			_FbLoginScreenViewModel._ProgressBarPercent.rectTransform.sizeDelta = new Vector2(6.29f * percentValue, 41f);
		}
	}

	public void Dispose()
	{
		_OnClickDisposables.Dispose();
	}
}
