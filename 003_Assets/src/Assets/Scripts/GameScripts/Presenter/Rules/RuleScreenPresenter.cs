/*
 * Shows the rules popup for the selected game mode. On Awake it fits the canvas scaler to the
 * screen's aspect ratio, fills every rule text from the localization tables and subscribes the
 * hide button. Render is called separately: it reads the mode selection from the LPStore rule
 * state, activates the matching rule panel and deactivates the other two. The view model supplies
 * the panels, text fields and button. The click subscription lives in a CompositeDisposable that
 * Dispose releases.
 */
using System;
using System.Collections.Generic;
using static LPUnidux;
using UniRx;
using UnityEngine;
using Zenject;
using UnityEngine.UI;

public class RuleScreenPresenter : MonoBehaviour, IDisposable
{
    /// <summary>
    /// Injected holder of the three rule panels, their text fields and the hide button; every
    /// method here reads or writes through it.
    /// </summary>
    [Inject]
    RuleScreenViewModel _RuleScreen;
    /// <summary>
    /// Created in RuleButtonHandlers during Awake and released by Dispose; it holds the hide button
    /// subscription.
    /// </summary>
    CompositeDisposable _OnClickDisposables;

    /// <summary>
    /// Scaler of the rules canvas, resolved by the "RuleScalar" binding Id; Awake sets its
    /// width/height match.
    /// </summary>
    [Inject(Id = "RuleScalar")]
    private CanvasScaler _scalar;

    /// <summary>
    /// Supplies the active language, the per-language text functions and the string tables that
    /// Localize combines.
    /// </summary>
    [Inject]
    RLocalizationManager _LocalizationManager;

    /// <summary>
    /// Canvas match, texts and button handler are each set up once here. The texts reflect
    /// whichever language is active at this moment, so a later language change needs another
    /// Localize call.
    /// </summary>
    void Awake()
    {
        #region Setting Canvas Match
        float width = Screen.width;
        float height = Screen.height;
        // Width over height, computed as floats so the fraction survives; portrait screens give
        // values below 1.
        float aspectRatio = width / height;

        // At 0.57 or wider the canvas matches height (1); narrower screens match width (0). For
        // example, 1080×1920 gives 0.5625 and matches width, while 1080×1800 gives 0.6 and matches
        // height. Because 0.57 is caught by the first test, the second branch takes every value
        // below it.
        if (aspectRatio >= 0.57f)
            _scalar.matchWidthOrHeight = 1f;
        else if (aspectRatio <= 0.57f)
            _scalar.matchWidthOrHeight = 0f;
        #endregion

        Localize(_LocalizationManager.GetActiveLanguage());
        RuleButtonHandlers();
    }

    /// <summary>
    /// Each text is built in three steps. The key is looked up in the "lang_eng" table of the lang
    /// map, the result goes through LocalizationManager.Translate, and then the function the action
    /// map holds for languageKey is applied. So languageKey picks only that final function, while
    /// the source strings always come from the "lang_eng" entry.
    /// </summary>
    public void Localize(string languageKey)
    {
        var langKey = "lang_eng";
        var langMap = _LocalizationManager.GetlangMap();

        // RULES_HOW_TO_WIN and RULES_HOW_TO_PLAY are shared keys, reused below for the cricket and
        // quick headers.
        _RuleScreen._ClassicHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_CLASSIC_NEW"]));
        _RuleScreen._ClassicWinHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_HOW_TO_WIN"]));
        _RuleScreen._ClassicPlayHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_HOW_TO_PLAY"]));
        _RuleScreen._ClassicSpecialHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_SPECIAL_CELL"]));

        _RuleScreen._ClassicWin1.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_GET_HOME_TO_WIN"]));
        _RuleScreen._ClassicWin2Small.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_WITH_ALL_TOKENS_NEW"]));
        _RuleScreen._ClassicPlay1.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_ROLL_EQUALS_MOVE"]));
        _RuleScreen._ClassicPlay2.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_TOKEN_CUT_EQUALS_CORNER"]));
        _RuleScreen._ClassicPlay3.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_ONE_SIX_OPENS"]));
        _RuleScreen._ClassicSpecial1.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_SAFE_CELL"]));

        // Cricket uses RULES_SPECIAL_CELLS for its header and fills two special entries, whereas
        // classic and quick use RULES_SPECIAL_CELL with one.
        _RuleScreen._CricketHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_CRICKET"]));
        _RuleScreen._CricketWinHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_HOW_TO_WIN"]));
        _RuleScreen._CricketPlayHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_HOW_TO_PLAY"]));
        _RuleScreen._CricketSpecialHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_SPECIAL_CELLS"]));

        _RuleScreen._CricketWin1.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_TOP_SCORER_WINS"]));
        _RuleScreen._CricketWin2Small.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_IN_BALLS"]));
        _RuleScreen._CricketPlay1.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_ROLL_EQUALS_RUNS"]));
        _RuleScreen._CricketPlay2.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_CUT_EQUALS_WICKET"]));
        _RuleScreen._CricketSpecial1.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_FREE_HIT"]));
        _RuleScreen._CricketSpecial2.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_RUN_OUT"]));

        _RuleScreen._QuickHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_QUICK"]));
        _RuleScreen._QuickWinHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_HOW_TO_WIN"]));
        _RuleScreen._QuickPlayHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_HOW_TO_PLAY"]));
        _RuleScreen._QuickSpecialHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_SPECIAL_CELL"]));

        _RuleScreen._QuickWin1.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_JUST_INTO_HOME"]));
        _RuleScreen._QuickWin2Small.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_AFTER_CUTTING_OPPONENT"]));
        _RuleScreen._QuickPlay1.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_ROLL_EQUALS_MOVE"]));
        _RuleScreen._QuickPlay2.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_NO_ENTRY"]));
        _RuleScreen._QuickPlay3.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_CUT_EQUALS_ENTRY"]));
        _RuleScreen._QuickSpecial1.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_SAFE_CELL"]));

        // One confirm label serves all three panels, so it is set once.
        _RuleScreen._OkGotItButton.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[langKey]["RULES_GOT_IT"]));
    }


    private void RuleButtonHandlers()
    {
        _OnClickDisposables = new CompositeDisposable();

        _RuleScreen._HideRuleButton
            .OnClickAsObservable()
            .Subscribe(_ => 
            {
                // The exit transition is looked up starting from the classic rule panel and moving
                // up through its parents, whichever mode panel Render has activated.
                var exitAnim = _RuleScreen._ClassicRule.gameObject.GetComponentInParent<EE.PopupTransitionAnim>();
                exitAnim.UIExitTransition();                
            })
            .AddTo(_OnClickDisposables);
    }

    /// <summary>
    /// Ends the hide button subscription, so later clicks no longer start the exit transition.
    /// </summary>
    public void Dispose()
    {
        _OnClickDisposables.Dispose();
    }

    /// <summary>
    /// If the selection is not CLASSIC, CRICKET or SHORT, no branch runs and all three panels keep
    /// their previous active states. A SHORT selection shows the panel held as _QuickRule.
    /// </summary>
    public void Render()
    {
        if (LPStore.State.RuleState.CurrentModeSelection == ModesState.Modes.CLASSIC)
        {
            _RuleScreen._ClassicRule.gameObject.SetActive(true);
            _RuleScreen._CricketRule.gameObject.SetActive(false);
            _RuleScreen._QuickRule.gameObject.SetActive(false);
        }
        else if (LPStore.State.RuleState.CurrentModeSelection == ModesState.Modes.CRICKET)
        {
            _RuleScreen._ClassicRule.gameObject.SetActive(false);
            _RuleScreen._CricketRule.gameObject.SetActive(true);
            _RuleScreen._QuickRule.gameObject.SetActive(false);
        }
        else if (LPStore.State.RuleState.CurrentModeSelection == ModesState.Modes.SHORT)
        {
            _RuleScreen._ClassicRule.gameObject.SetActive(false);
            _RuleScreen._CricketRule.gameObject.SetActive(false);
            _RuleScreen._QuickRule.gameObject.SetActive(true);
        }
    }
    
}
