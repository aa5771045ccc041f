/*
 * Drives the mode selection screen. In Awake it orders and hides the mode buttons from the remote
 * active_modes list, localizes the labels, picks a canvas match value from the screen aspect ratio
 * and subscribes every click handler. Clicks dispatch actions to LPStore (game rule, mode, player
 * setup type, room code), fill analytics fields and persist choices, while the public Render
 * methods read LPStore.State back and toggle the view model's selected, unselected, popup and info
 * objects. Starting a game runs either through StartMatch, for the coin check and microphone
 * permission, or through ShowGameResumePopup when a saved game file may be resumed. All click
 * subscriptions share _OnClickDisposables, and both private-table flows share
 * privateDisplayDisposable for their delayed re-dispatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static LPUnidux;
using TeldaLio;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Dependencies are field-injected by Zenject and Awake dereferences _ViewModel,
/// _LocalizationManager and _scalar directly, so injection must complete before Awake runs.
/// </summary>
public class NewModeScreenPresenter : MonoBehaviour, IDisposable
{
    /// <summary>
    /// PersistentDB key under which the classic and cricket click handlers store the int value of
    /// the chosen mode.
    /// </summary>
    public static string MODE_DEFAULT_SELECT = "mode_default_select";
    public static string PLAYER_SETUP_SELECT = "player_setup_select";
    public static int CRICKET_MODE_OVERRIDE = 2;

    /// <summary>
    /// Every known mode in canonical order. Positions in this list are the indexes that
    /// GetModeCOMAValueIndexes returns, and ShowModesFromComa expects each entry to have a button
    /// in its dictionary. The list is static and mutable, so all instances share it.
    /// </summary>
    public static List<string> defaultModeOrder = new List<string> { "classic", "cricket" };

    [Inject] private NewModeScreenViewModel _ViewModel = null;
    [Inject] private NotificationManager _NotificationManager = null;
    [Inject] private RLocalizationManager _LocalizationManager = null;
    /// <summary>
    /// Bound by the "NewModeCanvasScalar" id; Awake sets its matchWidthOrHeight once from the
    /// aspect ratio.
    /// </summary>
    [Inject(Id = "NewModeCanvasScalar")] private CanvasScaler _scalar = null;
    /// <summary>
    /// Holds every click subscription made in ModeButtonHandlers; it is null until Awake creates
    /// it.
    /// </summary>
    private CompositeDisposable _OnClickDisposables;
    /// <summary>
    /// Handle to the pending three-frame re-dispatch of a private setup type. Starting as
    /// Disposable.Empty makes the first Dispose call a no-op, and each create or join click cancels
    /// any earlier timer before starting its own.
    /// </summary>
    private IDisposable privateDisplayDisposable = Disposable.Empty;
    private string _GetRewardString = null;
    /// <summary>
    /// Read only by the cricket click handler. With its default false, the rule-screen FTUE path is
    /// skipped and cricket is selected directly.
    /// </summary>
    private bool shouldShowFtue;

    /// <summary>
    /// Length a private table code must have. The input's characterLimit is set to it, and the join
    /// button is enabled only at exactly this length.
    /// </summary>
    private const int PRIVATE_CODE_LENGTH = 5;

    /* ================= */
    //helpers
    /* ================= */

    public static int GetFalseModes(List<string> defaultModeOrder, List<string> actualModeOrder)
    {
        // Counts how many default modes are missing from the active list without comparing
        // contents, e.g. default ["classic","cricket"] and actual ["cricket"] give 2 - 1 = 1. The
        // result is negative when the actual list is longer.
        return defaultModeOrder.Count - actualModeOrder.Count;
    }

    /// <summary>
    /// Maps each active mode name to its position in defaultModeOrder and keeps the active order,
    /// e.g. active ["cricket","classic"] gives [1, 0].
    /// </summary>
    public static int[] GetModeCOMAValueIndexes()
    {
        List<string> activeModes = GetModeCOMAValue();
        int[] indexes = new int[activeModes.Count];
        int iter = 0;
        foreach (string modeValue in activeModes)
        {
            // IndexOf yields -1 for an active name that defaultModeOrder does not contain, so
            // callers must allow negative entries.
            indexes[iter++] = defaultModeOrder.IndexOf(modeValue);
        }

        return indexes;
    }

    /// <summary>
    /// Returns the ordered active mode names. As a side effect it first rewrites two experiment
    /// amplitude keys, so every call to this method or to GetModeCOMAValueIndexes refreshes them.
    /// </summary>
    public static List<string> GetModeCOMAValue()
    {
        // A stored SMART_BOT value of 1 writes "A_on". Any other value, including the default 0
        // when the key is absent, writes "B_off".
        int origmode = PersistentDB.getInstance().Get(HardCodedExperiments.SMART_BOT, 0);
        if (origmode == 1)
        {
            PersistentDB.getInstance().Set(HardCodedExperiments.SMART_BOT_AMPLITUDE, "A_on");
        }
        else
        {
            PersistentDB.getInstance().Set(HardCodedExperiments.SMART_BOT_AMPLITUDE, "B_off");
        }

        // Same mapping for DICE_BIAS: 1 writes "A_on" and anything else writes "B_off".
        int dicebias = PersistentDB.getInstance().Get(HardCodedExperiments.DICE_BIAS, 0);
        if (dicebias == 1)
        {
            PersistentDB.getInstance().Set(HardCodedExperiments.DICE_BIAS_AMPLITUDE, "A_on");
        }
        else
        {
            PersistentDB.getInstance().Set(HardCodedExperiments.DICE_BIAS_AMPLITUDE, "B_off");
        }

        // Reads the ordered mode list from CoMaClient under the "active_modes" and "modes" keys,
        // passing defaultModeOrder as the third argument.
        List<string> _modeOrder = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get(
            "active_modes",
            "modes",
            defaultModeOrder);
        return _modeOrder;
    }

    private void ShowModesFromComa()
    {
        // Maps mode names to their buttons. Every name in defaultModeOrder needs an entry here,
        // because the hide loop indexes modes[m] directly and throws KeyNotFoundException on a
        // missing key.
        var modes = new Dictionary<string, Button>
        {
            { "classic", _ViewModel._ClassicModeButton },
            { "cricket", _ViewModel._CricketModeButton }
        };

        // The config is read again here, which also rewrites the two experiment keys.
        var actualModeOrder = GetModeCOMAValue();

        // Modes that are in the default list but absent from the active list are moved to the end
        // of the sibling order and hidden, so the active buttons can take sibling indexes from 0
        // upward.
        var deactiveModes = defaultModeOrder.Except(actualModeOrder).ToList();
        foreach (var m in deactiveModes)
        {
            modes[m].transform.SetAsLastSibling();
            modes[m].gameObject.SetActive(false);
        }

        // Places each active button at its list position, e.g. active ["cricket","classic"] puts
        // cricket at sibling 0 and classic at 1. Names without a button are skipped by
        // TryGetValue, and a name listed twice ends at its last index.
        for (int i = 0; i < actualModeOrder.Count; ++i)
        {
            Button modeButton;
            if (modes.TryGetValue(actualModeOrder[i], out modeButton))
            {
                modeButton.transform.SetSiblingIndex(i);
            }
        }
    }

    /*Engine*/
    public void Awake()
    {
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        // Width over height, so portrait screens give values below 1, e.g. 1080x1920 gives 0.5625.
        float ratio = screenWidth / screenHeight; //screen aspect ratio 

        // Buttons are ordered and hidden before handlers are wired; a hidden mode's button still
        // gets its click subscription below.
        ShowModesFromComa();

        // Labels are set once here for the language that is active at Awake.
        Localize(_LocalizationManager.GetActiveLanguage());
        // Ratios of 0.57 and above (e.g. 1080x1800 = 0.6) set the match to 1, toward height.
        // Narrower screens (1080x1920 = 0.5625) set it to 0, toward width. A ratio of exactly 0.57
        // takes the first branch.
        if (ratio >= 0.57f)
        {
            _scalar.matchWidthOrHeight = 1;
        }
        else if (ratio <= 0.57f)
        {
            _scalar.matchWidthOrHeight = 0;
        }

        // Must come before ModeButtonHandlers, whose AddTo calls need a live container.
        _OnClickDisposables = new CompositeDisposable();
        ModeButtonHandlers();
        SetupPrivateCodeInput();
        // Sets the initial bet label from the minimum bet of the mode current at Awake.
        BetamountHandler();
    }
    
    /*Renders*/
    public void RenderModeSelectorButtonPanel()
    {
        // Both ticks are hidden first, so a current mode other than CLASSIC, SHORT or CRICKET
        // shows no tick.
        _ViewModel._ClassicModeTick.gameObject.SetActive(false);
        _ViewModel._CricketModeTick.gameObject.SetActive(false);

        bool isCricketActive = false;  // Track if Cricket is active

        // SHORT shares the classic button and tick, because the classic handler selects SHORT when
        // the session started in SHORT.
        if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC ||
            LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
        {
            _ViewModel._ClassicButtonActive.gameObject.SetActive(true);
            _ViewModel._ClassicButtonInActive.gameObject.SetActive(false);
            _ViewModel._CricketButtonActive.gameObject.SetActive(false);
            _ViewModel._CricketButtonInActive.gameObject.SetActive(true);
            _ViewModel._CricketButtonLocked.gameObject.SetActive(false);  // Ensure locked button is hidden for classic mode
            _ViewModel._ClassicModeTick.gameObject.SetActive(true);
            isCricketActive = false;
        }

        // CRICKET is checked separately after the classic block; the two conditions cannot both
        // hold.
        if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET)
        {
            _ViewModel._ClassicButtonActive.gameObject.SetActive(false);
            _ViewModel._ClassicButtonInActive.gameObject.SetActive(true);
            _ViewModel._CricketButtonActive.gameObject.SetActive(true);
            _ViewModel._CricketButtonInActive.gameObject.SetActive(false);
            _ViewModel._CricketButtonLocked.gameObject.SetActive(false);  // Ensure locked button is hidden for cricket mode
            _ViewModel._CricketModeTick.gameObject.SetActive(true);
            isCricketActive = true;
        }

        // The cricket active, inactive and locked objects set above are recomputed from the unlock
        // state, so a locked cricket mode ends up showing only the locked button.
        UpdateModeButtonStates(isCricketActive);  // Pass cricket active state
    }

    /// <summary>
    /// When cricket is unlocked, exactly one of its active or inactive buttons is shown according
    /// to isCricketActive, and the locked one is hidden. When it is locked, only the locked button
    /// shows and the flag is ignored.
    /// </summary>
    public void UpdateModeButtonStates(bool isCricketActive)
    {
        if (ModeUnlockUtils.IsModeUnlocked(ModesState.Modes.CRICKET))
        {
            if (isCricketActive)
            {
                _ViewModel._CricketButtonActive.gameObject.SetActive(true);  // Show active cricket button
                _ViewModel._CricketButtonInActive.gameObject.SetActive(false);
            }
            else
            {
                _ViewModel._CricketButtonActive.gameObject.SetActive(false);
                _ViewModel._CricketButtonInActive.gameObject.SetActive(true);  // Show inactive cricket button
            }
            _ViewModel._CricketButtonLocked.gameObject.SetActive(false);  // Hide locked cricket button when unlocked
        }
        else
        {
            // Hide both cricket buttons when locked
            _ViewModel._CricketButtonActive.gameObject.SetActive(false);
            _ViewModel._CricketButtonInActive.gameObject.SetActive(false);
            _ViewModel._CricketButtonLocked.gameObject.SetActive(true);  // Show locked cricket button
        }
    }

    public void RenderSetupTypeSwitching()
    {
        // Only the button group for the current choice is touched. Groups for other choices keep
        // their previous state, and PRIVATE_TABLE changes none of them.
        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.LOCAL_MULTIPLAYER)
        {
            // All four objects are hidden first, so a setup type other than TWO_PLAYER or
            // FOUR_PLAYER, such as CREATE_PRIVATE, leaves the group fully hidden.
            _ViewModel._Local2PSelected.gameObject.SetActive(false);
            _ViewModel._Local2PUnSelected.gameObject.SetActive(false);
            _ViewModel._Local4PSelected.gameObject.SetActive(false);
            _ViewModel._Local4PUnSelected.gameObject.SetActive(false);

            if (LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)
            {
                _ViewModel._Local2PSelected.gameObject.SetActive(true);
                _ViewModel._Local2PUnSelected.gameObject.SetActive(false);
                _ViewModel._Local4PSelected.gameObject.SetActive(false);
                _ViewModel._Local4PUnSelected.gameObject.SetActive(true);
            }

            if (LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
            {
                _ViewModel._Local2PSelected.gameObject.SetActive(false);
                _ViewModel._Local2PUnSelected.gameObject.SetActive(true);
                _ViewModel._Local4PSelected.gameObject.SetActive(true);
                _ViewModel._Local4PUnSelected.gameObject.SetActive(false);
            }
        }

        // Same reset-then-select pattern as the local group, applied to the vs-computer objects.
        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.VS_COMPUTER)
        {
            _ViewModel._VsComputer2PSelected.gameObject.SetActive(false);
            _ViewModel._VsComputer2PUnSelected.gameObject.SetActive(false);
            _ViewModel._VsComputer4PSelected.gameObject.SetActive(false);
            _ViewModel._VsComputer4PUnSelected.gameObject.SetActive(false);

            if (LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)
            {
                _ViewModel._VsComputer2PSelected.gameObject.SetActive(true);
                _ViewModel._VsComputer2PUnSelected.gameObject.SetActive(false);
                _ViewModel._VsComputer4PSelected.gameObject.SetActive(false);
                _ViewModel._VsComputer4PUnSelected.gameObject.SetActive(true);
            }

            if (LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
            {
                _ViewModel._VsComputer2PSelected.gameObject.SetActive(false);
                _ViewModel._VsComputer2PUnSelected.gameObject.SetActive(true);
                _ViewModel._VsComputer4PSelected.gameObject.SetActive(true);
                _ViewModel._VsComputer4PUnSelected.gameObject.SetActive(false);
            }
        }

        // Same pattern again for the online objects.
        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
        {
            _ViewModel._Online2PSelected.gameObject.SetActive(false);
            _ViewModel._Online2PUnSelected.gameObject.SetActive(false);
            _ViewModel._Online4PSelected.gameObject.SetActive(false);
            _ViewModel._Online4PUnSelected.gameObject.SetActive(false);

            if (LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)
            {
                _ViewModel._Online2PSelected.gameObject.SetActive(true);
                _ViewModel._Online2PUnSelected.gameObject.SetActive(false);
                _ViewModel._Online4PSelected.gameObject.SetActive(false);
                _ViewModel._Online4PUnSelected.gameObject.SetActive(true);
            }

            if (LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
            {
                _ViewModel._Online2PSelected.gameObject.SetActive(false);
                _ViewModel._Online2PUnSelected.gameObject.SetActive(true);
                _ViewModel._Online4PSelected.gameObject.SetActive(true);
                _ViewModel._Online4PUnSelected.gameObject.SetActive(false);
            }
        }
    }

    public void RenderModePopup()
    {
        // Each popup changes only on ACTIVE or INACTIVE; any other status value leaves its object
        // as it was.
        if (LPStore.State.ChoicePopup.PrivateChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE)
        {
            _ViewModel._PrivateTableChoicePopup.gameObject.SetActive(true);
        }
        else if (LPStore.State.ChoicePopup.PrivateChoicePopupStatus ==
                 ChoicePopupState.ChoicePopupStatus.INACTIVE)
        {
            _ViewModel._PrivateTableChoicePopup.gameObject.SetActive(false);
        }

        if (LPStore.State.ChoicePopup.PrivateEnterCodePopupStatus ==
            ChoicePopupState.ChoicePopupStatus.ACTIVE)
        {
            _ViewModel._EnterCodePopup.gameObject.SetActive(true);
        }
        else if (LPStore.State.ChoicePopup.PrivateEnterCodePopupStatus ==
                 ChoicePopupState.ChoicePopupStatus.INACTIVE)
        {
            _ViewModel._EnterCodePopup.gameObject.SetActive(false);
        }

        if (LPStore.State.ChoicePopup.ResumePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE)
        {
            _ViewModel._ResumePopup.gameObject.SetActive(true);
        }
        else if (LPStore.State.ChoicePopup.ResumePopupStatus == ChoicePopupState.ChoicePopupStatus.INACTIVE)
        {
            _ViewModel._ResumePopup.gameObject.SetActive(false);
        }

        // The shared tint shows while any of seven popup statuses is ACTIVE. These include the
        // online, vs-computer, local and betting popups, which this method does not itself show or
        // hide.
        if (LPStore.State.ChoicePopup.PrivateEnterCodePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE ||
            LPStore.State.ChoicePopup.PrivateChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE ||
            LPStore.State.ChoicePopup.OnlineChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE ||
            LPStore.State.ChoicePopup.VsComputerChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE ||
            LPStore.State.ChoicePopup.LocalChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE ||
            LPStore.State.ChoicePopup.ResumePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE ||
            LPStore.State.ChoicePopup.BettingPopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE)
        {
            _ViewModel._PopupTint.gameObject.SetActive(true);
        }
        else
        {
            _ViewModel._PopupTint.gameObject.SetActive(false);
        }
    }

    public void RenderModeSurfaceInfo()
    {
        // All four info panels and the invisible tint are hidden, then at most one panel is shown
        // for the current choice. This also clears the invisible tint that StartMatch turns on.
        _ViewModel._OnlineInfoSurfacePanel.gameObject.SetActive(false);
        _ViewModel._PrivateInfoSurfacePanel.gameObject.SetActive(false);
        _ViewModel._VsComputerInfoSurfacePanel.gameObject.SetActive(false);
        _ViewModel._LocalInfoSurfacePanel.gameObject.SetActive(false);
        _ViewModel._PopupTintInvisible.gameObject.SetActive(false);

        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.LOCAL_MULTIPLAYER)
        {
            _ViewModel._LocalInfoSurfacePanel.gameObject.SetActive(true);
        }

        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.VS_COMPUTER)
        {
            _ViewModel._VsComputerInfoSurfacePanel.gameObject.SetActive(true);
        }

        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
        {
            _ViewModel._OnlineInfoSurfacePanel.gameObject.SetActive(true);
        }

        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
        {
            _ViewModel._PrivateInfoSurfacePanel.gameObject.SetActive(true);
        }
    }

    public void BetamountHandler()
    {
        // Shows the ladder entry at the current mode's minimum bet index, e.g. a ladder [100, 500,
        // 1000] with minimum index 1 shows "500". An index outside the ladder throws.
        _ViewModel._WinAmount.text = WalletManager.getInstance()
            .GetBettingLadder(LPStore.State.Mode
                .CurrentMode)[WalletManager.getInstance()
                .GetMinBetAmountIndex(LPStore.State.Mode.CurrentMode)].ToString();
        // ForceMeshUpdate makes preferredWidth reflect the new text, so the rect can be resized to
        // fit it at a fixed height of 80.
        _ViewModel._WinAmount.ForceMeshUpdate();
        _ViewModel._WinAmount.rectTransform.sizeDelta = new Vector2(_ViewModel._WinAmount.preferredWidth, 80f);
    }

    /*Event Handlers*/
    private void ModeButtonHandlers()
    {
        _ViewModel._ClassicModeButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_MODE;
                var action = new SetGameRule.Action();
                  // Keeps SHORT when the session's StartWithMode is SHORT and otherwise picks
                  // CLASSIC. The same value goes into the rule action, the mode action and the
                  // MODE_DEFAULT_SELECT key.
                  int mode = (int)(LPStore.State.Mode.StartWithMode == ModesState.Modes.SHORT ? ModesState.Modes.SHORT : ModesState.Modes.CLASSIC);
                action.SelectedRule = (ModesState.Modes)mode;
                // The rule is dispatched before the mode. The log afterwards reads the store to
                // show the resulting current mode.
                LPStore.Dispatch(action);
                var action1 = new NewSetGameMode.Action();
                action1.SelectedMode = (ModesState.Modes)mode;
                LPStore.Dispatch(action1);

                Debug.Log("Selected Mode " + LPStore.State.Mode.CurrentMode.ToString());
                var mod = (int)action1.SelectedMode;
                PersistentDB.getInstance()
                    .Set(MODE_DEFAULT_SELECT, mod);
                AnalyticsState.getInstance()._CurrentMode =
                    mode == (int)ModesState.Modes.SHORT ? ModesState.Modes.SHORT : ModesState.Modes.CLASSIC;
                // Of the two mode handlers, only this one raises MODE_SELECTED; the cricket
                // handler sets _CurrentMode without raising an event.
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.MODE_SELECTED);
            })
            .AddTo(_OnClickDisposables);

        _ViewModel._CricketModeButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                // First check if cricket mode is unlocked
                if (ModeUnlockUtils.IsModeUnlocked(ModesState.Modes.CRICKET))
                {
                    // A click on cricket does nothing while it is locked. Once it is unlocked, the
                    // rule is set before the FTUE check.
                    AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_MODE;
                    var action = new SetGameRule.Action();
                    action.SelectedRule = ModesState.Modes.CRICKET;
                    LPStore.Dispatch(action);

                    // PlayerPrefs.GetInt returns 0 when "FTUE" was never stored. When
                    // shouldShowFtue is true, the rule screen therefore shows on the first
                    // unlocked click and the flag becomes 1. That click does not dispatch or save
                    // the cricket mode.
                    var ftue = PlayerPrefs.GetInt("FTUE");
                    if (shouldShowFtue && ftue != 1)
                    {
                        RuleScreenDisplayActions.DispatchShowRuleSceneAction();
                        PlayerPrefs.SetInt("FTUE", 1);
                    }
                    else
                    {
                        var action1 = new NewSetGameMode.Action();
                        action1.SelectedMode = ModesState.Modes.CRICKET;
                        LPStore.Dispatch(action1);

                        Debug.Log("Selected Mode " + LPStore.State.Mode.CurrentMode.ToString());
                        var mod = (int)action1.SelectedMode;
                        PersistentDB.getInstance()
                            .Set(MODE_DEFAULT_SELECT, mod);
                        AnalyticsState.getInstance()._CurrentMode = ModesState.Modes.CRICKET;
                    }
                }
            })
            .AddTo(_OnClickDisposables);


        _ViewModel._PlusButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                // Moves the bet index forward for the current mode and then displays
                // WalletManager's current selected amount, resizing the label exactly as
                // BetamountHandler does.
                WalletManager.getInstance()
                    .SetNextBetAmountIndex(LPStore.State.Mode.CurrentMode);
                _ViewModel._WinAmount.text = WalletManager.getInstance().GetCurrentSelectedAmount().ToString();
                _ViewModel._WinAmount.ForceMeshUpdate();
                _ViewModel._WinAmount.rectTransform.sizeDelta =
                    new Vector2(_ViewModel._WinAmount.preferredWidth, 80f);
            })
            .AddTo(_OnClickDisposables);

        _ViewModel._MinusButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                // Mirror of the plus handler that steps the bet index back.
                WalletManager.getInstance()
                    .SetPreviousBetAmountIndex(LPStore.State.Mode.CurrentMode);
                _ViewModel._WinAmount.text = WalletManager.getInstance().GetCurrentSelectedAmount().ToString();
                _ViewModel._WinAmount.ForceMeshUpdate();
                _ViewModel._WinAmount.rectTransform.sizeDelta =
                    new Vector2(_ViewModel._WinAmount.preferredWidth, 80f);
            })
            .AddTo(_OnClickDisposables);

        /*Online*/
        _ViewModel._OnlineMultiplayer2P
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                // The online, vs-computer and local 2P and 4P buttons all dispatch the same
                // setup-type action. RenderSetupTypeSwitching decides from the current choice
                // which group is redrawn.
                var action2 = new NewSetPlayerSetupType.Action();
                action2.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER;
                LPStore.Dispatch(action2);
                Debug.Log("Selected pst " + LPStore.State.PlayerSetupType.CurrentPlayerSetupType.ToString());
            })
            .AddTo(_OnClickDisposables);

        _ViewModel._OnlineMultiplayer4P
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                var action2 = new NewSetPlayerSetupType.Action();
                action2.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER;
                LPStore.Dispatch(action2);
                Debug.Log("Selected pst " + LPStore.State.PlayerSetupType.CurrentPlayerSetupType.ToString());
            })
            .AddTo(_OnClickDisposables);

        _ViewModel._StartMatchButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                // Only the online start button goes through StartMatch with its coin check and
                // permission request. The vs-computer and local start buttons go through
                // ShowGameResumePopup instead.
                MiviVo.Info("Start match button clicked");
                StartMatch();
            })
            .AddTo(_OnClickDisposables);

        /*Vs comp*/
        _ViewModel._VsComputer2P
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                var action2 = new NewSetPlayerSetupType.Action();
                action2.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER;
                LPStore.Dispatch(action2);
                Debug.Log("Selected pst " + LPStore.State.PlayerSetupType.CurrentPlayerSetupType.ToString());
            })
            .AddTo(_OnClickDisposables);

        _ViewModel._VsComputer4P
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                var action2 = new NewSetPlayerSetupType.Action();
                action2.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER;
                LPStore.Dispatch(action2);
                Debug.Log("Selected pst " + LPStore.State.PlayerSetupType.CurrentPlayerSetupType.ToString());
            })
            .AddTo(_OnClickDisposables);

        _ViewModel._VsComputerStartButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                MiviVo.Info("Start match vs computer");

                // ShowGameResumePopup runs before the analytics fields are written, and it may
                // already have started navigation when no saved game file exists.
                ShowGameResumePopup();

                // The player count and setup type are captured at click time, so they reflect
                // whichever 2P or 4P button was pressed last.
                AnalyticsState.getInstance()._totalPlayersCount = Utilities.GetPlayerCount();
                AnalyticsState.getInstance()._CurrentChoiceDetail = LPStore.State.PlayerSetupType.CurrentPlayerSetupType;
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
            })
            .AddTo(_OnClickDisposables);

        /*Local*/
        _ViewModel._LocalMultiplayer2P
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                var action2 = new NewSetPlayerSetupType.Action();
                action2.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER;
                LPStore.Dispatch(action2);
                Debug.Log("Selected pst " + LPStore.State.PlayerSetupType.CurrentPlayerSetupType.ToString());
            })
            .AddTo(_OnClickDisposables);

        _ViewModel._LocalMultiplayer4P
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                var action2 = new NewSetPlayerSetupType.Action();
                action2.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER;
                LPStore.Dispatch(action2);
                Debug.Log("Selected pst " + LPStore.State.PlayerSetupType.CurrentPlayerSetupType.ToString());
            })
            .AddTo(_OnClickDisposables);

        _ViewModel._LocalMultiplayerStartButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                ShowGameResumePopup();

                AnalyticsState.getInstance()._totalPlayersCount = Utilities.GetPlayerCount();
                AnalyticsState.getInstance()._CurrentChoiceDetail = LPStore.State.PlayerSetupType.CurrentPlayerSetupType;
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
            })
            .AddTo(_OnClickDisposables);


        /*Private*/
        _ViewModel._CreatePrivateTableButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                // Shows the private popup and starts navigation, then dispatches CREATE_PRIVATE
                // immediately and again three frames later.
                Debug.Log("Selected choice " + LPStore.State.Choice.CurrentChoice.ToString());
                NewModeScreenPopup.ShowPrivate(true);
                NewNavigateFromMode.ShowAdAndNavigateToNextScreen();
                var action2 = new NewSetPlayerSetupType.Action();
                action2.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE;
                LPStore.Dispatch(action2);
                // Disposing first cancels any timer still pending from an earlier create or join
                // click, so only the latest private choice is re-dispatched.
                privateDisplayDisposable.Dispose();
                // TimerFrame(3) emits once after three frames and Do dispatches at that point. The
                // empty Subscribe is what starts the timer.
                privateDisplayDisposable = Observable
                    .TimerFrame(3)
                    .Do(x =>
                    {
                        var action3 = new NewSetPlayerSetupType.Action();
                        action3.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE;
                        LPStore.Dispatch(action3);
                    })
                    .Subscribe();
                LoadingScreenOnlineModeActions.DispatchShowLoadingSceneTintAction();

                AnalyticsState.getInstance()._CurrentChoiceDetail = PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE;
                AnalyticsState.getInstance()._CurrentChoice = ChoiceState.Choices.PRIVATE_TABLE;
                // Two analytics events fire in order: CHOICE_SELECTED, then GAME_INITIATED.
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.CHOICE_SELECTED);
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
            })
            .AddTo(_OnClickDisposables);

        _ViewModel._EnterCodeClose
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                // Closing the code popup closes all mode popups and resets the join button status
                // to unclicked.
                NewModePopupBulkControl.CloseAll();
                NewJoinButtonStatusActions.DispatchUnclickedJoinButtonStatus();
            })
            .AddTo(_OnClickDisposables);


        _ViewModel._JoinPrivateTableButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                Debug.Log("join on click state:" + LPStore.State.Choice.JoinStatus);
                // The field is cleared before the popup opens so an earlier code is not reused.
                // Clearing a non-empty field fires the onValueChanged listener, which disables the
                // join button.
                _ViewModel._EnterPrivateTableCodeInput.text = string.Empty;
                NewJoinButtonStatusActions.DispatchClickedOnceJoinButtonStatus();
                NewModeScreenPopup.ShowPrivateEnterCode(true);
                NewModeScreenPopup.ShowPrivate(true);
            })
            .AddTo(_OnClickDisposables);

        _ViewModel._JoinCodeButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                var val = _ViewModel._EnterPrivateTableCodeInput.text;

                // This check is in addition to the button being enabled only at exactly
                // PRIVATE_CODE_LENGTH characters.
                if (!val.Equals(string.Empty))
                {
                    Debug.Log("Input field code set" + val);
                    var action = new NewSetRoomCode.Action();
                    action.RoomCode = val;
                    // The room code reaches the store before navigation starts.
                    LPStore.Dispatch(action);
                    NewNavigateFromMode.ShowAdAndNavigateToNextScreen();
                    // The setup type is assigned directly on LPState right away. The same
                    // JOIN_PRIVATE value is then dispatched through the store three frames later
                    // via privateDisplayDisposable.
                    LPState.PlayerSetupType.CurrentPlayerSetupType = PlayerSetTypeState.PlayerSetupType.JOIN_PRIVATE;
                    privateDisplayDisposable.Dispose();
                    privateDisplayDisposable = Observable
                        .TimerFrame(3)
                        .Do(x =>
                        {
                            var action2 = new NewSetPlayerSetupType.Action();
                            action2.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.JOIN_PRIVATE;
                            LPStore.Dispatch(action2);
                        })
                        .Subscribe();
                    AnalyticsState.getInstance()._CurrentChoiceDetail = PlayerSetTypeState.PlayerSetupType.JOIN_PRIVATE;
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
                    NewJoinButtonStatusActions.DispatchUnclickedJoinButtonStatus();
                }
            })
            .AddTo(_OnClickDisposables);

        _ViewModel._ResumeYesButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                // The resume choice is recorded before navigation on both buttons.
                NewGameResume.SetShouldResume(true);
                AnalyticsState.getInstance()._didResume = true;
                NewNavigateFromMode.ShowAdAndNavigateToNextScreen();
            })
            .AddTo(_OnClickDisposables);

        _ViewModel._ResumeNoButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                NewGameResume.SetShouldResume(false);
                // When the player declines, the saved state is removed before navigating.
                GameResumeUtils.RemoveSavedGameState();
                AnalyticsState.getInstance()._didResume = false;
                NewNavigateFromMode.ShowAdAndNavigateToNextScreen();
            })
            .AddTo(_OnClickDisposables);
    }

    /**/

    private void StartMatch()
    {
        // The invisible tint stays on for the rest of the start flow, including after a failed
        // coin check, until RenderModeSurfaceInfo hides it.
        _ViewModel._PopupTintInvisible.gameObject.SetActive(true);
        AnalyticsState.getInstance()._gameStartOrigin = AnalyticsConstant.Values.ORIGIN_NORMAL;
        long betAmount = Convert.ToInt64(WalletManager.getInstance().GetCurrentSelectedAmount());
        // With the wallet disabled, the bet is forced to 0, which passes the coin check below
        // regardless of balance.
        if (FirstLaunchUtils.DisableWallet())
        {
            betAmount = 0;
        }

        // Example: 800 coins with a 1000 bet fails and shows the insufficient display. 1000 or
        // more coins, or a zero bet, lets the match proceed.
        if (PersistentWalletManager.getInstance().GetCurrency(Currency.COIN) >= betAmount ||
            betAmount == 0)
        {
            NewBettingActions.SetBetAmount(betAmount);
            Debug.Log("Selected pst " + LPStore.State.PlayerSetupType.CurrentPlayerSetupType.ToString());
            Debug.Log("Bet Amount: " + betAmount);
            // The bet is stored in the betting state and as the last bet before the permission
            // check, so both permission branches see it already set.
            PersistentWalletManager.getInstance().SetLastBetAmount(betAmount);
            AnalyticsState.getInstance()._CurrentChoiceDetail = LPStore.State.PlayerSetupType.CurrentPlayerSetupType;

            // When RECORD_AUDIO is missing, navigation waits for the request callback;
            // NavigateToNextScreen is only queued from inside that callback.
            if (!CommonUtilities.CheckPermission("android.permission.RECORD_AUDIO"))
            {
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.ANDROID_PERMISSION_FLOW);
                Debug.Log("permission for RECORD_AUDIO does not exist");
                CommonUtilities.RequestPermission(
                    "android.permission.RECORD_AUDIO",
                    "please enable audio chat permission for using audio chat in game",
                    permissionStatus =>
                    {
                        Debug.Log("permission status is:" + permissionStatus);
                        // The callback status is read as an int. A value of 1 counts as granted. A
                        // value of 2 is recorded as don't-ask-again, and any other value as
                        // denied. Audio chat is disabled for every value except 1.
                        if ((int)permissionStatus == 1)
                        {
                            Debug.Log("permission is enabled");
                            AudioChatPermissionActions.DispatchEnableAction();
                            AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.ACCEPTED);
                        }
                        else
                        {
                            Debug.Log("permission is disabled");
                            AudioChatPermissionActions.DispatchDisabledAction();
                            if ((int)permissionStatus == 2)
                            {
                                AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.DONT_ASK_AGAIN);
                            }
                            else
                            {
                                AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.DENIED);
                            }
                        }

                        // In both branches the permission result event comes before navigation is
                        // queued, and GAME_INITIATED follows it.
                        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AUDIOCHAT_PERMISSION_RESULT);
                        ThreadingUtils.RunOnForegroundQueue(new ThreadingUtils.ThreadedTask(() =>
                            NewNavigateFromMode.NavigateToNextScreen()));
                        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
                    });
            }
            else
            {
                // With permission already present, the result event is sent without a prompt,
                // audio chat is enabled and navigation is queued at once.
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AUDIOCHAT_PERMISSION_RESULT);
                Debug.Log("permission for RECORD_AUDIO permission is there");
                AudioChatPermissionActions.DispatchEnableAction();
                ThreadingUtils.RunOnForegroundQueue(new ThreadingUtils.ThreadedTask(() =>
                    NewNavigateFromMode.NavigateToNextScreen()));
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
            }
        }
        else if (!FirstLaunchUtils.DisableWallet())
        {
            // Reached only when the coin check fails. It shows the insufficient display and does
            // not navigate.
            InsufficientDisplayActions.DispatchShowAction();
        }
    }


    private void ShowGameResumePopup()
    {
        // A saved game file on disk decides the path. If it exists, the resume popup shows and
        // navigation waits for its yes or no button. Otherwise the popup is hidden and navigation
        // starts immediately.
        var path = GameResumeUtils.GetGameStateFilePath();

        if (System.IO.File.Exists(path))
        {
            NewModeScreenPopup.ShowResume(true);
        }
        else
        {
            NewModeScreenPopup.ShowResume(false);
            NewNavigateFromMode.ShowAdAndNavigateToNextScreen();
        }
    }

    public void SetDiwaliItems()
    {
        // Reads the boolean "diwali_active" flag from CoMaClient with an empty section name and
        // false as the third argument, then shows or hides _DiwaliDiya to match.
        var isActive =
            CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get(
                "diwali_active",
                string.Empty,
                false);
        if (isActive)
        {
            _ViewModel._DiwaliDiya.gameObject.SetActive(true);
        }
        else
        {
            _ViewModel._DiwaliDiya.gameObject.SetActive(false);
        }
    }

    public void Localize(string languageKey)
    {
        // Each label is looked up in the "lang_eng" table and then passed through the action
        // registered for languageKey. A key missing from either map throws KeyNotFoundException
        // and leaves the remaining labels unset.
        Dictionary<string, Dictionary<string, string>> langMap = _LocalizationManager.GetlangMap();

        // languageKey only selects the transform action; the source strings always come from this
        // table.
        string langString = "lang_eng";

        _ViewModel._NoOfPlayerText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["CHOICE_SELECT_PLAYERS_NEW"]));
        _ViewModel._VsCompNoOfPlayerText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["CHOICE_SELECT_PLAYERS_NEW"]));
        _ViewModel._OnlineChoiceText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["CHOICE_ONLINE"]));
        _ViewModel._StartMatchButtonText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["PLAY_NEW"]));
        _ViewModel._VsCompChoiceText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["CHOICE_COMPUTER"]));
        _ViewModel._OnlineWithFrindsChoiceText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["CHOICE_PRIVATE"]));
        _ViewModel._LocalChoiceText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["CHOICE_LOCAL"]));
        _ViewModel._CreatTableText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["CHOICE_CREATE"]));
        _ViewModel._JoinTableInfoText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["PRIVATE_TABLE_INFO"]));
        _ViewModel._JoinTableText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["CHOICE_JOIN"]));

        _ViewModel._PlayText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["PLAY_NEW"]));
        _ViewModel._VsCompPlayText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["PLAY_NEW"]));
        _ViewModel._SelectModeText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["SELECT_MODE"]));
        _ViewModel._SelectBetText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["CHOICE_SELECT_BET"]));

        _ViewModel._ResumeHeader.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["CHOICE_RESUME"]));
        _ViewModel._ResumeSubHeader.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["CHOICE_WANT_TO_RESUME"]));
        _ViewModel._ResumeYesText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["CHOICE_YES"]));
        _ViewModel._ResumeNoText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["CHOICE_NO"]));
        _ViewModel._EnterCodeText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["CHOICE_ENTER_CODE"]));
        _ViewModel._PrivateJoinCodeButtonText.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["CHOICE_JOIN"]));
        _ViewModel._Rematch_Pitch_New.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["REMATCH_PITCH_NEW"]));
        // The shadow text gets the same REMATCH_PITCH_NEW string as the text above, so the two
        // stay identical.
        _ViewModel._Rematch_Pitch_New_Shdw.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["REMATCH_PITCH_NEW"]));
        _ViewModel._Rematch_Pitch_Short.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["REMATCH_PITCH_SHORT"]));
        _ViewModel._Rematch_Pitch_Long.text =
            _LocalizationManager.GetActionMap()[languageKey].Invoke(
                LocalizationManager.Translate(langMap[langString]["REMATCH_PITCH_LONG"]));
    }

    private void SetupPrivateCodeInput()
    {
        // Every text change re-evaluates the join button from the current code.
        _ViewModel._EnterPrivateTableCodeInput.onValueChanged.AddListener((code) =>
        {
            EnableOrDisableJoinButton(code);
        });
        // The button starts disabled because the field holds no code yet. The character limit
        // stops typed codes from growing past five characters.
        _ViewModel._JoinCodeButton.enabled = false;
        _ViewModel._EnterPrivateTableCodeInput.characterLimit = PRIVATE_CODE_LENGTH;
    }

    private void EnableOrDisableJoinButton(string code)
    {
        // Color is a struct, so this copy is changed and then written back at the end. Example: a
        // 4-character code gives half alpha and a disabled button, and exactly 5 characters gives
        // full alpha and an enabled button.
        Color _JoinButtonColor = _ViewModel._JoinCodeButton.image.color;
        if (code.Length != PRIVATE_CODE_LENGTH)
        {
            // Disabling the Button component stops it receiving clicks, and the half alpha is what
            // shows that state on screen.
            _ViewModel._JoinCodeButton.enabled = false;
            _JoinButtonColor.a = 0.5f;
        }
        else
        {
            _JoinButtonColor.a = 1f;
            _ViewModel._JoinCodeButton.enabled = true;
        }

        _ViewModel._JoinCodeButton.image.color = _JoinButtonColor;
    }

    public void WalletEnableDisableExp()
    {
        // When the wallet is disabled, the coin HUD and bet selector are hidden, in line with
        // StartMatch forcing a zero bet.
        if (FirstLaunchUtils.DisableWallet())
        {
            _ViewModel._CoinHUDContainer.gameObject.SetActive(false);
            _ViewModel._BetSelectionBox.gameObject.SetActive(false);
        }
        else
        {
            _ViewModel._CoinHUDContainer.gameObject.SetActive(true);
            _ViewModel._BetSelectionBox.gameObject.SetActive(true);
        }
    }

    public void ShowCoinHud()
    {
        // Shows the coin value from the store's CoinHudState as plain text.
        _ViewModel._CoinHudText.text = LPStore.State.CoinHudState.coinVal.ToString();
    }

    public void Dispose()
    {
    }
}
