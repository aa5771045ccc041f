/*
 * Drives the mode-selection screen. In Awake it reads the remotely configured list of active
 * modes, then hides and reorders the mode buttons to match. It also localizes texts, picks a
 * canvas scaling axis from the screen aspect ratio, and subscribes the button clicks into one
 * CompositeDisposable. Mode clicks act only while the store's click threshold status is inactive;
 * they dispatch rule and mode actions, record analytics and navigate on. Reading the mode list
 * also writes two experiment labels to PersistentDB. Dispose releases the click subscriptions,
 * while the reward timer subscription belongs to whoever calls SetNextRewardTimerText.
 */
using UnityEngine.UI;
using Zenject;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using TeldaLio;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;
using DG.Tweening;
using TMPro;
using UniRx;


public class ModeScreenPresenter : MonoBehaviour, IDisposable
{
    #region Zenject DI
    [Inject] private ModeScreenViewModel _ViewModel;
    [Inject] private NotificationManager _NotificationManager;
    [Inject] private RLocalizationManager _LocalizationManager;
    [Inject(Id = "ModeCanvasScalar")]private CanvasScaler _scalar;
    #endregion

    /// <summary>
    /// Created in Awake just before the handlers are added, so Dispose relies on Awake having run.
    /// </summary>
    private CompositeDisposable _OnClickDisposables;

    /// <summary>
    /// Lists every known mode in its default order, and GetModeCOMAValueIndexes returns positions
    /// in this list.
    /// </summary>
    public static List<string> defaultModeOrder = new List<string>() { "classic", "cricket" };

	#region StaticValidationMethods
	/// <summary>
	/// Counts how many fewer entries the actual list has, e.g. a default of two and an actual
	/// ["classic"] give 1. Names are not compared, so a longer actual list gives a negative result.
	/// </summary>
	public static int GetFalseModes(List<string> defaultModeOrder, List<string> actualModeOrder)
	{
		return (defaultModeOrder.Count - actualModeOrder.Count);
	}
	#endregion

	#region StaticUtilities
	/// <summary>
	/// Maps each active mode name to its position in defaultModeOrder, e.g. ["cricket","classic"]
	/// gives [1,0]. A name absent from the defaults gives -1. Because it calls GetModeCOMAValue, it
	/// also rewrites the experiment labels.
	/// </summary>
	public static int[] GetModeCOMAValueIndexes()
	{
		List<string> ModeCOMAValue = GetModeCOMAValue();
		int[] modeCOMAValueIndexes = new int[ModeCOMAValue.Count];
		int i = 0;
		foreach (string ModeName in ModeCOMAValue)
		{
			modeCOMAValueIndexes[i++] = defaultModeOrder.IndexOf(ModeName);
		}
		return modeCOMAValueIndexes;
	}
	public static List<string> GetModeCOMAValue()
	{
		// Each flag is mirrored as a string label: a stored 1 writes "A_on", and any other value,
		// including the default 0, writes "B_off".
		int Smartbots = PersistentDB.getInstance ().Get<int>(HardCodedExperiments.SMART_BOT, 0, true, "DEFAULT");
		if (Smartbots == 1) {
			PersistentDB.getInstance().Set<string>(HardCodedExperiments.SMART_BOT_AMPLITUDE, "A_on", true, "DEFAULT");
		}
		else {
			PersistentDB.getInstance().Set<string>(HardCodedExperiments.SMART_BOT_AMPLITUDE, "B_off", true, "DEFAULT");
		}
		int HighestDiceRoll = PersistentDB.getInstance ().Get<int>(HardCodedExperiments.DICE_BIAS, 0, true, "DEFAULT");
		if (HighestDiceRoll == 1) {
			PersistentDB.getInstance().Set<string>(HardCodedExperiments.DICE_BIAS_AMPLITUDE, "A_on", true, "DEFAULT");
		}
		else {
			PersistentDB.getInstance().Set<string>(HardCodedExperiments.DICE_BIAS_AMPLITUDE, "B_off", true, "DEFAULT");
		}
		List<string> ModeCOMAValue = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<List<string>>("active_modes", "modes", defaultModeOrder);
		return ModeCOMAValue;
	}
    #endregion

    #region ControlFunctions. Sync UI with game's state.

    void ShowModesFromComa()
    {
        // Every name in defaultModeOrder needs an entry here, because missing modes are looked up
        // with the indexer rather than TryGetValue.
        var buttonDictionary=new Dictionary<string, Button>
        {
            {"classic",_ViewModel._ClassicModeButton},
            {"cricket",_ViewModel._CricketModeButton}
        };
        var modeCOMAValue = GetModeCOMAValue();
        // Yields the default modes that the remote list leaves out.
        List<string> missingModes = defaultModeOrder.Except(modeCOMAValue).ToList();
        foreach(string missingMode in missingModes)
        {
            // Moving hidden buttons to the end keeps the active ones at the front. For a remote
            // list of ["cricket"], classic goes last and is hidden, and cricket gets index 0.
            buttonDictionary[missingMode].transform.SetAsLastSibling();
            buttonDictionary[missingMode].gameObject.SetActive(false);
        }
        for (int i = 0; i < modeCOMAValue.Count; i++)
        {
            Button modeButton;
            // Unknown remote names are skipped, but they still advance i, so later buttons get
            // correspondingly higher sibling indexes.
            if (buttonDictionary.TryGetValue(modeCOMAValue[i], out modeButton))
            {
                modeButton.transform.SetSiblingIndex(i);
            }
        }
    }

    public void Awake()
    {
        float _Width = UnityEngine.Screen.width;
        float _height = UnityEngine.Screen.height;
        // A 1080x1920 portrait screen gives 0.5625. That is below 0.57, so the scaler matches
        // width (0); wider ratios match height (1).
        float AspectRatio = (_Width / _height);
 
        ShowModesFromComa();
        Localize(_LocalizationManager.GetActiveLanguage());
        // A ratio of exactly 0.57 takes this first branch, and the else-if catches everything
        // else.
        if(AspectRatio >= 0.57f) {
            _scalar.matchWidthOrHeight = 1.0f;
        }
        else if (AspectRatio <= 0.57f){
            _scalar.matchWidthOrHeight = 0.0f;
        }

		// Must be created before ModeButtonHandlers, which adds every subscription to it.
		_OnClickDisposables=new CompositeDisposable();
		ModeButtonHandlers();
    }


    /// <summary>
    /// Always reads the "lang_eng" entries and passes each through the converter that GetActionMap
    /// returns for languageKey. The reward string is cached for the timer rather than shown
    /// directly.
    /// </summary>
    public void Localize(string languageKey)
    {
        var translations = _LocalizationManager.GetlangMap();
        string key = "lang_eng";
        _GetRewardString = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(translations[key]["MODE_GET_REWARD"]));
        _ViewModel._AdHudFreeCoinText.text =  _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(translations[key]["INGAMEHEADER_FREE_COINS"]));
        _ViewModel._FeedbackText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(translations[key]["MODE_FEEDBACK"]));
    }

    #endregion

    void ModeButtonHandlers()
    {
        _ViewModel._ClassicModeButton.OnClickAsObservable()
        .Subscribe(_ =>
        {
            // Clicks are ignored unless the threshold status is inactive.
            if (LPUnidux.LPState.Mode.ThresholdStatus == ModesState.ModeClickStatus.THRESHOLD_INACTIVE)
            {
				AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_CHOICE;
				// The rule is dispatched before the mode, and the threshold action is dispatched
				// after navigation.
				LPUnidux.LPStore.Dispatch(new SetGameRule.Action{SelectedRule = ModesState.Modes.CLASSIC});
                LPUnidux.LPStore.Dispatch(new SetGameMode.Action { SelectedMode = ModesState.Modes.CLASSIC });
                Debug.Log("Selected Mode "+LPUnidux.LPStore.State.Mode.CurrentMode.ToString());
				AnalyticsState.getInstance()._CurrentMode=ModesState.Modes.CLASSIC;
				AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.MODE_SELECTED);
				NavigateFromMode.NavigateToNextScreen();
				ModeClickThresholdActions.DispatchModeClickThresholdInActive();
			}
			
        }).AddTo(_OnClickDisposables);

        _ViewModel._CricketModeButton.OnClickAsObservable()
        .Subscribe(_ =>
        {
            if (LPUnidux.LPState.Mode.ThresholdStatus == ModesState.ModeClickStatus.THRESHOLD_INACTIVE)
            {
				AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_CHOICE;
				LPUnidux.LPStore.Dispatch(new SetGameRule.Action { SelectedRule = ModesState.Modes.CRICKET });
                // PlayerPrefs returns 0 for a missing key. So the first cricket click only shows
                // the rules screen and sets "FTUE" to 1, and later clicks select the mode and
                // navigate.
                int isFirstTime = PlayerPrefs.GetInt("FTUE");
                if (isFirstTime != 1) {
                    RuleScreenDisplayActions.DispatchShowRuleSceneAction();
                  

                    PlayerPrefs.SetInt("FTUE", 1);
                }
                else
                {
                    LPUnidux.LPStore.Dispatch(new SetGameMode.Action { SelectedMode = ModesState.Modes.CRICKET });
                    Debug.Log("Selected Mode " + LPUnidux.LPStore.State.Mode.CurrentMode.ToString());

                    AnalyticsState.getInstance()._CurrentMode = ModesState.Modes.CRICKET;
                    NavigateFromMode.NavigateToNextScreen();
                    ModeClickThresholdActions.DispatchModeClickThresholdInActive();
                }
               
			}
			
		}).AddTo(_OnClickDisposables);

        // Info buttons set the rule and open the rules screen without checking the threshold or
        // changing the mode.
        _ViewModel._ClassicInfoButton.OnClickAsObservable()
        .Subscribe(_ =>
        {
            LPUnidux.LPStore.Dispatch(new SetGameRule.Action { SelectedRule = ModesState.Modes.CLASSIC });
            RuleScreenDisplayActions.DispatchShowRuleSceneAction();
        }).AddTo(_OnClickDisposables);

        _ViewModel._CricInfoButton.OnClickAsObservable()
        .Subscribe(_ =>
        {
            LPUnidux.LPStore.Dispatch(new SetGameRule.Action { SelectedRule = ModesState.Modes.CRICKET });
            RuleScreenDisplayActions.DispatchShowRuleSceneAction();
        }).AddTo(_OnClickDisposables);

        _ViewModel._ShareAppButton.OnClickAsObservable()
        .Subscribe(_ =>
        {
            Sharing.ShareAppLink();
        }).AddTo(_OnClickDisposables);

        _ViewModel._FeedbackButton.OnClickAsObservable()
        .Subscribe(_ =>
        {
            OpenMailClient();

        }).AddTo(_OnClickDisposables);

        _ViewModel._AdButton.OnClickAsObservable()
        .Subscribe(_ =>
        {
            // The tint panel is shown first. Then, depending on the hourly reward state, either
            // the reward panel or the free coin panel is shown.
            InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
            if (LPAdManager.getInstance().GetHourlyRewardState() == RewardState.Available)
            {
                InGameHeaderDisplayActions.DispatchShowRewardCoinPanelAction();
            }
            else
            {
                InGameHeaderDisplayActions.DispatchShowFreeCoinPanelAction();
            }
        }).AddTo(_OnClickDisposables);

    }

    /// <summary>
    /// Stops only the click subscriptions, not any timer returned by SetNextRewardTimerText.
    /// </summary>
    public void Dispose()
    {
        _OnClickDisposables.Dispose();
    }

    /// <summary>
    /// Builds a mailto URL of the form
    /// "mailto:&lt;to&gt;?subject=&lt;encoded&gt;&amp;body=&lt;encoded&gt;" from the remote keys
    /// "feedback_mail", "feedback_subject" and "feedback_body".
    /// </summary>
    void OpenMailClient()
    {
        var FeedbackTo = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<string>("feedback_mail", string.Empty);
        var _Url = "mailto:" + FeedbackTo + "?subject=";



        var FeedbackSubject = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<string>("feedback_subject", string.Empty);
        var _MmId = PersistentDB.getInstance().GetMMId();
        if (_MmId == null)
        {
            _MmId = string.Empty;
            
        }

        // The braces match literally because they do not form a regex quantifier, so "{mmid}" is
        // replaced with the id, or with empty text when there is none.
        FeedbackSubject = System.Text.RegularExpressions.Regex.Replace(FeedbackSubject, "{mmid}", _MmId);
        _Url += WWW.EscapeURL(FeedbackSubject).Replace("+", "%20");

        string FeedbackBody = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<string>("feedback_body", string.Empty);

        string _AppVersion = PersistentDB.getInstance().GetBuildVersion();
        string _ComaVersion = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).GetMaxComaVersion().ToString();
        // Null versions become empty text and are logged, so the placeholders are still removed
        // from the body.
        if (_AppVersion == null)
        {
            _AppVersion = string.Empty;
            LudoLogger.LogNullException(nameof(ModeScreenPresenter), nameof(OpenMailClient), "appversion");
        }
        if (_ComaVersion == null)
        {
            _ComaVersion = string.Empty;
            LudoLogger.LogNullException(nameof(ModeScreenPresenter), nameof(OpenMailClient), "comaversion");
        }

        FeedbackBody = System.Text.RegularExpressions.Regex.Replace(FeedbackBody, "{app_version}", _AppVersion);
        FeedbackBody = System.Text.RegularExpressions.Regex.Replace(FeedbackBody, "{coma_version}", _ComaVersion);
        FeedbackBody = WWW.EscapeURL(FeedbackBody).Replace("+", "%20");
        var url = _Url + "&body=" + FeedbackBody;

        Application.OpenURL(url);

    }

    /// <summary>
    /// Set by Localize and displayed by the timer once the reward is available.
    /// </summary>
    string _GetRewardString;
	
    /// <summary>
    /// Updates the timer text once per second, starting one second after subscribing; the caller
    /// must dispose the returned subscription. A time left of 3725 gives hours 1, minutes
    /// (3725-3600)/60 = 2 and seconds 5, shown as "1H 2 M 5 S". Zero or less shows the cached
    /// reward string.
    /// </summary>
    public IDisposable SetNextRewardTimerText()
    {
		var _adManager = LPAdManager.getInstance();
		return Observable.Interval(TimeSpan.FromSeconds(1))
			.Subscribe(_ =>
			{
				var timeleft = _adManager.GetNextRewardTimeLeft();
				string parseString;
				if (timeleft <= 0)
				{
					parseString = _GetRewardString;
				}
				else
				{
					long noOfHours = timeleft / (60 * 60);
					long noOfMinuts = (timeleft - noOfHours * (60 * 60)) / 60;
					long noOfSec = timeleft - noOfHours * (60 * 60) - 60 * noOfMinuts;

					parseString = noOfHours.ToString() + "H " + noOfMinuts + " M " + noOfSec + " S";
				}
				_ViewModel._RewardTimerText.text = parseString;
			});
	}
}
