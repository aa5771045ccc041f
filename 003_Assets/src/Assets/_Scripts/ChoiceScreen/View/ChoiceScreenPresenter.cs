/*
 * Runs the game-mode choice screen. It wires the local, versus-computer, online and private-table
 * buttons, plus the nested player-count, betting, resume and private-code controls, to store
 * dispatches, analytics events and screen navigation. Awake fits the canvas scaler to the aspect
 * ratio, fills the labels, reorders the choice buttons from remote config, subscribes the click
 * handlers into one CompositeDisposable and sets up the private-code field. The public Render and
 * Show methods copy LPStore.State onto the view, and nothing in this class calls them. Selecting a
 * choice first calls HideAllPST so only one group of player-setup buttons stays visible, and
 * Dispose releases the click subscriptions.
 */
using System;
using System.Collections.Generic;
using static LPUnidux;
using TeldaLio;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.IO;
using EE;
using UnityEngine.EventSystems;

public class ChoiceScreenPresenter : MonoBehaviour, IDisposable
{
    /// <summary>
    /// RenderModeSprite builds the mode badge from these textures. It uses the cricket texture for
    /// both the CRICKET and TREASURE modes.
    /// </summary>
    public Texture2D ClassicLudoImage;
    public Texture2D CricketLudoImage; 
    public Texture2D QuickLudoImage;

    [Inject] private ChoiceScreenViewModel _ChoiceScreen;
    [Inject] private RLocalizationManager _LocalizationManager;
    [Inject] private FacebookLoginHandler _FacebookLoginHandler;
    /// <summary>
    /// Limits the private-code input to this many characters. EnableOrDisableJoinButton enables the
    /// join button only at exactly this length.
    /// </summary>
    public const int PRIVATE_CODE_LENGTH = 5;
    private static Image ProfileImage;
    /// <summary>
    /// Set in the inspector. When false, ToggleLocalMultiplayerPST keeps the local three-player
    /// button hidden even when the rest of the local group is shown.
    /// </summary>
    [SerializeField] private bool _EnableThreePlayer;

    /// <summary>
    /// Holds the fallback button order passed to remote config. Its Count, four, is also the exact
    /// length a remote list must have before ShowComaChoiceOrder applies it.
    /// </summary>
    public static List<string> defaultChoiceOrder = new List<string>() { "private", "online", "computer", "local" };
    /// <summary>
    /// Bound by the injection Id "ChoiceCanvasScalar"; Awake sets its width/height match from the
    /// screen aspect ratio.
    /// </summary>
    [Inject(Id = "ChoiceCanvasScalar")] private CanvasScaler _scalar;

    /// <summary>
    /// Reads the "active_choices"/"choices" entry from the remote config client as a list of choice
    /// keys, passing defaultChoiceOrder along with the two keys.
    /// </summary>
    public List<string> GetComaValues()
    {
        return CoMaClient.getInstance(UniversalStaticConfiguration.getInstance())
            .Get<List<string>>("active_choices", "choices", defaultChoiceOrder);
    }

    /// <summary>
    /// Reorders the four choice buttons under their shared parent to follow the remote list. Each
    /// key is mapped to its button and moved to the sibling index of its list position.
    /// </summary>
    public void ShowComaChoiceOrder()
    {
        // These keys must match the strings used in defaultChoiceOrder and in the remote list. A
        // remote key with no entry here is skipped and leaves its slot to whatever sibling is
        // already there.
        var choiceButtons = new Dictionary<string, Button>
        {
            { "online", _ChoiceScreen._OnlineMultiplayerChoiceButton },
            { "computer", _ChoiceScreen._VsComputerChoiceButton},
            { "private", _ChoiceScreen._PrivateTableChoiceButton},
            { "local",_ChoiceScreen._LocalMultiplayerChoiceButton }
        };

        var comaValues = GetComaValues();

        // A remote list shorter or longer than four is ignored, so the scene's layout order stays.
        // With ["online","private","computer","local"], online moves to index 0, private to 1,
        // computer to 2 and local to 3.
        if (comaValues.Count == defaultChoiceOrder.Count)
        {
            for (var i = 0; i < comaValues.Count; i++)
            {
                Button choiceButton;
                // With a duplicated key the button is moved twice, and the later list position
                // wins.
                if (choiceButtons.TryGetValue(comaValues[i], out choiceButton))
                {
                    choiceButton.transform.SetSiblingIndex(i);
                }
            }
        }

    }
    /// <summary>
    /// Collects every OnClickAsObservable subscription made in SetupChoiceButtonHandlers so Dispose
    /// can release them together. The EventTrigger entries and the code input's onValueChanged
    /// listener are not added to it.
    /// </summary>
    private CompositeDisposable _OnClickDisposables;

    /// <summary>
    /// Unity calls this once on load. The steps must run in this order: labels and layout first,
    /// then the handlers, and the private-code setup last so its initial disabled join button is
    /// what the user sees.
    /// </summary>
    public void Awake()
    {
        float width = Screen.width;
        float height = Screen.height;

        // Worked example: 1080 by 1920 gives 0.5625, which is below 0.57, so the scaler matches
        // width (0.0). 1080 by 1800 gives 0.6, which matches height (1.0). An aspect of exactly
        // 0.57 takes the first branch.
        float screenAspect = width / height;

        if (screenAspect >= 0.57f)
        {
            _scalar.matchWidthOrHeight = 1.0f;
        }
        else if (screenAspect <= 0.57f)
        {
            _scalar.matchWidthOrHeight = 0.0f;
        }

        Localize(_LocalizationManager.GetActiveLanguage());
        ShowComaChoiceOrder();
        SetupChoiceButtonHandlers();
        SetupPrivateCodeInput();
    }

    /// <summary>
    /// Restores full opacity on the four choice buttons and hides every player-count, private-table
    /// and online button. Unlike HideAllPST it dispatches nothing and leaves the betting popup
    /// alone.
    /// </summary>
    public void HideAllItems()
    {
        HighlightAllChoices();
        _ChoiceScreen._LocalMultiplayer2P.gameObject.SetActive(false);
        _ChoiceScreen._LocalMultiplayer3P.gameObject.SetActive(false);
        _ChoiceScreen._LocalMultiplayer4P.gameObject.SetActive(false);
        _ChoiceScreen._VsComputer2P.gameObject.SetActive(false);
        _ChoiceScreen._VsComputer3P.gameObject.SetActive(false);
        _ChoiceScreen._VsComputer4P.gameObject.SetActive(false);
        _ChoiceScreen._CreatePrivateTableButton.gameObject.SetActive(false);
        _ChoiceScreen._JoinPrivateTableButton.gameObject.SetActive(false);
        _ChoiceScreen._EnterPrivateTableCodeInput.gameObject.SetActive(false);
        _ChoiceScreen._OnlineMultiplayer2P.gameObject.SetActive(false);
        _ChoiceScreen._OnlineMultiplayer4P.gameObject.SetActive(false);
    }

    /// <summary>
    /// Copies each popup status from the store onto its GameObject. ACTIVE shows the popup,
    /// INACTIVE hides it, and any other status value leaves the popup as it already is.
    /// </summary>
    public void RenderChoicePopup()
    {
        if (LPStore.State.ChoicePopup.LocalChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE)
        {
            _ChoiceScreen._LocalMultiplayerChoicePopup.gameObject.SetActive(true);
        }
        else if (LPStore.State.ChoicePopup.LocalChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.INACTIVE)
        {
            _ChoiceScreen._LocalMultiplayerChoicePopup.gameObject.SetActive(false);
        }

        if (LPStore.State.ChoicePopup.VsComputerChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE)
        {
            _ChoiceScreen._VsComputerChoicePopup.gameObject.SetActive(true);
        }
        else if (LPStore.State.ChoicePopup.VsComputerChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.INACTIVE)
        {
            _ChoiceScreen._VsComputerChoicePopup.gameObject.SetActive(false);
        }

        if (LPStore.State.ChoicePopup.PrivateChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE)
        {
            _ChoiceScreen._PrivateTableChoicePopup.gameObject.SetActive(true);
        }
        else if (LPStore.State.ChoicePopup.PrivateChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.INACTIVE)
        {
            _ChoiceScreen._PrivateTableChoicePopup.gameObject.SetActive(false);
        }

        if (LPStore.State.ChoicePopup.PrivateEnterCodePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE)
        {
            _ChoiceScreen._EnterCodePopup.gameObject.SetActive(true);
        }
        else if (LPStore.State.ChoicePopup.PrivateEnterCodePopupStatus == ChoicePopupState.ChoicePopupStatus.INACTIVE)
        {
            _ChoiceScreen._EnterCodePopup.gameObject.SetActive(false);
        }

        if (LPStore.State.ChoicePopup.ResumePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE)
        {
            _ChoiceScreen._ResumePopup.gameObject.SetActive(true);
        }
        else if (LPStore.State.ChoicePopup.ResumePopupStatus == ChoicePopupState.ChoicePopupStatus.INACTIVE)
        {
            _ChoiceScreen._ResumePopup.gameObject.SetActive(false);
        }

        if (LPStore.State.ChoicePopup.BettingPopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE)
        {
            _ChoiceScreen._BettingPopup.gameObject.SetActive(true);
        }
        else if (LPStore.State.ChoicePopup.BettingPopupStatus == ChoicePopupState.ChoicePopupStatus.INACTIVE)
        {
            _ChoiceScreen._BettingPopup.gameObject.SetActive(false);
        }

        // The tint is shown while any of the seven statuses is ACTIVE. That includes the online
        // status, although no online popup object is toggled in this method.
        if (LPStore.State.ChoicePopup.PrivateEnterCodePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE
            || LPStore.State.ChoicePopup.PrivateChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE
            || LPStore.State.ChoicePopup.OnlineChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE
            || LPStore.State.ChoicePopup.VsComputerChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE
            || LPStore.State.ChoicePopup.LocalChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE
            || LPStore.State.ChoicePopup.ResumePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE
            || LPStore.State.ChoicePopup.BettingPopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE)
        {
            _ChoiceScreen._PopupTint.gameObject.SetActive(true);
        }
        else
        {
            _ChoiceScreen._PopupTint.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Replaces the mode badge with a new sprite that covers the whole chosen texture and has a
    /// centred pivot, creating one each call. A mode not listed here keeps the previous sprite.
    /// </summary>
    public void RenderModeSprite()
    {
        if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
        {
            _ChoiceScreen._ModeType.sprite = Sprite.Create(ClassicLudoImage, new Rect(0, 0, ClassicLudoImage.width, ClassicLudoImage.height), new Vector2(.5f, .5f));
        }
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET)
        {
            _ChoiceScreen._ModeType.sprite = Sprite.Create(CricketLudoImage, new Rect(0, 0, CricketLudoImage.width, CricketLudoImage.height), new Vector2(.5f, .5f));
        }
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
        {
            _ChoiceScreen._ModeType.sprite = Sprite.Create(QuickLudoImage, new Rect(0, 0, QuickLudoImage.width, QuickLudoImage.height), new Vector2(.5f, .5f));
        }
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE)
        {
            _ChoiceScreen._ModeType.sprite = Sprite.Create(CricketLudoImage, new Rect(0, 0, CricketLudoImage.width, CricketLudoImage.height), new Vector2(.5f, .5f));
        }
    }

    /// <summary>
    /// Only ever shows the code input: it needs the join button to have been clicked once while the
    /// current choice is PRIVATE_TABLE. Hiding the input is left to TogglePrivateTablePST and
    /// HideAllItems.
    /// </summary>
    public void RenderPrivateMode()
    {
        if (LPStore.State.Choice.JoinStatus == ChoiceState.PrivateJoinButtonStatus.JOIN_CLICKED_ONCE &&
            LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
        {
            _ChoiceScreen._EnterPrivateTableCodeInput.gameObject.SetActive(true);
        }
    }

    public void ShowCoinHud()
    {
        // Displays the store's coin value as plain ToString text, with no formatting or
        // separators.
        _ChoiceScreen._CoinHudText.text = LPStore.State.CoinHudState.coinVal.ToString();
    }

    /// <summary>
    /// Runs on every edit of the private-code field. The join button is enabled at full opacity
    /// only when the text is exactly PRIVATE_CODE_LENGTH characters long; otherwise it is disabled
    /// and drawn at half alpha. For example, "AB12" has four characters, so the button stays
    /// disabled at alpha 0.5.
    /// </summary>
    private void EnableOrDisableJoinButton(string code)
    {
        // Color is a struct, so the alpha is changed on a copy that has to be written back to
        // image.color afterwards.
        var color = _ChoiceScreen._JoinCodeButton.image.color;
        if (code.Length != PRIVATE_CODE_LENGTH)
        {
            _ChoiceScreen._JoinCodeButton.enabled = false;
            color.a = 0.5f;
        }
        else
        {
            color.a = 1.0f;
            _ChoiceScreen._JoinCodeButton.enabled = true;
        }
        _ChoiceScreen._JoinCodeButton.image.color = color;
    }

    /// <summary>
    /// Switches only the two- and four-player versus-computer buttons. The three-player
    /// versus-computer button is not touched here and is hidden only by HideAllItems.
    /// </summary>
    private void ToggleVsComputerPST(bool show)
    {
        _ChoiceScreen._VsComputer4P.gameObject.SetActive(show);
        _ChoiceScreen._VsComputer2P.gameObject.SetActive(show);
    }

    private void ToggleOnlineMultiplayerPST(bool show)
    {
        _ChoiceScreen._OnlineMultiplayer2P.gameObject.SetActive(show);
        _ChoiceScreen._OnlineMultiplayer4P.gameObject.SetActive(show);
    }

    /// <summary>
    /// The code input is hidden whether show is true or false. It only appears after the join
    /// button is clicked, through RenderPrivateMode.
    /// </summary>
    private void TogglePrivateTablePST(bool show)
    {
        _ChoiceScreen._CreatePrivateTableButton.gameObject.SetActive(show);
        _ChoiceScreen._EnterPrivateTableCodeInput.gameObject.SetActive(false);
        _ChoiceScreen._JoinPrivateTableButton.gameObject.SetActive(show);
    }

    private void ToggleLocalMultiplayerPST(bool show)
    {
        _ChoiceScreen._LocalMultiplayer2P.gameObject.SetActive(show);
        if (!_EnableThreePlayer)
        {
            _ChoiceScreen._LocalMultiplayer3P.gameObject.SetActive(false);
        }
        else
        {
            _ChoiceScreen._LocalMultiplayer3P.gameObject.SetActive(show);
        }
        _ChoiceScreen._LocalMultiplayer4P.gameObject.SetActive(show);
    }
    /// <summary>
    /// Sets alpha to 1 on each choice button's image and keeps its RGB, undoing any dimming applied
    /// elsewhere.
    /// </summary>
    private void HighlightAllChoices()
    {
        var choice1Color = _ChoiceScreen._LocalMultiplayerChoiceButton.image.color;
        choice1Color.a = 1.0f;
        _ChoiceScreen._LocalMultiplayerChoiceButton.image.color = choice1Color;
        var choice2Color = _ChoiceScreen._VsComputerChoiceButton.image.color;

        choice2Color.a = 1.0f;
        _ChoiceScreen._VsComputerChoiceButton.image.color = choice2Color;

        var choice3Color = _ChoiceScreen._OnlineMultiplayerChoiceButton.image.color;
        choice3Color.a = 1.0f;
        _ChoiceScreen._OnlineMultiplayerChoiceButton.image.color = choice3Color;

        var choice4Color = _ChoiceScreen._PrivateTableChoiceButton.image.color;
        choice4Color.a = 1.0f;
        _ChoiceScreen._PrivateTableChoiceButton.image.color = choice4Color;
    }

    /// <summary>
    /// The listener keeps the join button's enabled state in step with the typed length. The button
    /// starts disabled because the field starts empty, and characterLimit stops input past five
    /// characters.
    /// </summary>
    private void SetupPrivateCodeInput()
    {
        _ChoiceScreen._EnterPrivateTableCodeInput.onValueChanged.AddListener(code => { EnableOrDisableJoinButton(code); });
        _ChoiceScreen._JoinCodeButton.enabled = false;
        _ChoiceScreen._EnterPrivateTableCodeInput.characterLimit = PRIVATE_CODE_LENGTH;
    }

    /// <summary>
    /// Resets the private join status to unclicked, hides all four player-setup groups and closes
    /// the betting popup. Every selection handler calls it before showing its own group, so only
    /// one group is ever visible. Code that shows the betting popup must run after this call, not
    /// before it.
    /// </summary>
    private void HideAllPST()
    {
        NewJoinButtonStatusActions.DispatchUnclickedJoinButtonStatus();
        ToggleVsComputerPST(false);
        ToggleLocalMultiplayerPST(false);
        ToggleOnlineMultiplayerPST(false);
        TogglePrivateTablePST(false);
        ChoicePopup.ShowBetting(false);
    }

    private void VsComputerSelected()
    {
        HideAllPST();
        ToggleVsComputerPST(true);
    }

    private void LocalMultiplayerSelected()
    {
        HideAllPST();
        ToggleLocalMultiplayerPST(true);
    }

    private void OnlineMultiplayerSelected()
    {
        HideAllPST();
        ToggleOnlineMultiplayerPST(true);
    }

    private void PrivateTableSelected()
    {
        HideAllPST();
        TogglePrivateTablePST(true);
    }

    /// <summary>
    /// When a saved game state file exists, this opens the resume popup and leaves navigation to
    /// its Yes/No buttons. When there is no file, it closes that popup and navigates to the next
    /// screen immediately.
    /// </summary>
    private void ShowGameResumePopup()
    {
        var gameStateFilePath = GameResumeUtils.GetGameStateFilePath();

        if (File.Exists(gameStateFilePath))
        {
            ChoicePopup.ShowResume(true);
        }
        else
        {
            ChoicePopup.ShowResume(false);
            NewNavigateFromMode.NavigateToNextScreen();
        }
    }

    /// <summary>
    /// Looks up each label key in the "lang_eng" table whatever languageKey is. It passes the text
    /// through LocalizationManager.Translate and then through the action-map function stored under
    /// languageKey. A languageKey or label key missing from either dictionary throws
    /// KeyNotFoundException, and the labels after it are left unset.
    /// </summary>
    public void Localize(string languageKey)
    {
        Dictionary<string, Dictionary<string, string>> LangMap = _LocalizationManager.GetlangMap();
        string lang = "lang_eng";
        _ChoiceScreen._OnlineText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_ONLINE"]));
        _ChoiceScreen._LocalText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_LOCAL"]));
        _ChoiceScreen._PrivateText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_PRIVATE"]));
        _ChoiceScreen._VsCompText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_COMPUTER"]));
        _ChoiceScreen._VsCompHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_COMPUTER_CASE"]));
        _ChoiceScreen._VsCompSubHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_SELECT_PLAYERS_NEW"]));
        _ChoiceScreen._VsComp2pText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_2"]));
        _ChoiceScreen._VsComp2pPlayersText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_PLAYERS"]));
        _ChoiceScreen._VsComp4PText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_4"]));
        _ChoiceScreen._VsComp4pPlayersText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_PLAYERS"]));
        _ChoiceScreen._OnlineHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_ONLINE_CASE"]));
        _ChoiceScreen._OnlineSubHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_SELECT_PLAYERS_NEW"]));
        _ChoiceScreen._Online2pText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_2"]));
        _ChoiceScreen._Online2pPlayersText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_PLAYERS"]));
        _ChoiceScreen._Online4pText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_4"]));
        _ChoiceScreen._Online4pPlayersText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_PLAYERS"]));
        _ChoiceScreen._LocalHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_LOCAL_CASE"]));
        _ChoiceScreen._LocalSubHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_SELECT_PLAYERS_NEW"]));
        _ChoiceScreen._Local2pText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_2"]));
        _ChoiceScreen._Local2pPlayersText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_PLAYERS"]));
        _ChoiceScreen._Local4pText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_4"]));
        _ChoiceScreen._Local4pPlayersText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_PLAYERS"]));
        _ChoiceScreen._PrivateHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_PRIVATE_CASE"]));
        _ChoiceScreen._PrivateSubHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_SELECT_JOIN_CREATE"]));
        _ChoiceScreen._PrivateJoinText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_JOIN"]));
        _ChoiceScreen._PrivateCreateText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_CREATE"]));
        _ChoiceScreen._PrivateJoinCodeButtonText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_JOIN"]));
        _ChoiceScreen._ResumeHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_RESUME"]));
        _ChoiceScreen._ResumeSubHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_WANT_TO_RESUME"]));
        _ChoiceScreen._ResumeYesText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_YES"]));
        _ChoiceScreen._ResumeNoText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_NO"]));
        _ChoiceScreen._WinHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_WIN"]));
        _ChoiceScreen._BetHeader.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_SELECT_BET"]));
        _ChoiceScreen._SelectBetText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_SELECT_BET"]));
        _ChoiceScreen._StartMatchButtonText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_START_MATCH"]));
        _ChoiceScreen._EntryPlaceholderText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_ENTRY"]));
        _ChoiceScreen._TalkAndPlayLudoText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_TALK_AND_PLAY"]));
        _ChoiceScreen._EnterCodeText.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_ENTER_CODE"]));
        _ChoiceScreen._TbdPrivate.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_PRIVATE_TBD"]));
        _ChoiceScreen._TbdOnline.text = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(LangMap[lang]["CHOICE_ONLINE_TBD"]));
    }
    /// <summary>
    /// Subscribes the handlers for every button on the screen. It runs from Awake, and the initial
    /// HideAllPST and HighlightAllChoices calls make the screen start with no player-setup group
    /// open and all choices at full opacity.
    /// </summary>
    private void SetupChoiceButtonHandlers()
    {
        _OnClickDisposables = new CompositeDisposable();

        HideAllPST();
        HighlightAllChoices();
        _ChoiceScreen._LocalMultiplayerChoiceButton.OnClickAsObservable().Subscribe(_ =>
        {
            // Clears the resume flag so analytics for a new local game are not counted as a
            // resumed one.
            AnalyticsState.getInstance()._didResume = false;
            var selectChoiceAction = new SetGameChoice.Action
            {
                SelectedChoice = ChoiceState.Choices.LOCAL_MULTIPLAYER
            };
            // Dispatches the choice before the log line and the popup so both see the updated
            // CurrentChoice.
            LPStore.Dispatch(selectChoiceAction);
            Debug.Log("Selected choice " + LPStore.State.Choice.CurrentChoice);

            ChoicePopup.ShowLocal(true);
            AnalyticsState.getInstance()._CurrentChoice = ChoiceState.Choices.LOCAL_MULTIPLAYER;

            //Analytics Event - No of users that selected local mode
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.CHOICE_SELECTED);
            LocalMultiplayerSelected();
        }).AddTo(_OnClickDisposables);

        // Adds an EventTrigger to the versus-computer button whose PointerDown entry only writes a
        // log line. It does not affect the click subscription further down.
        EventTrigger eventTrigger = _ChoiceScreen._VsComputerChoiceButton.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((e) => {
            Debug.Log("Button Down========================");
        });
        eventTrigger.triggers.Add(entry);

        // A second EventTrigger component is added to the same button, with a PointerUp entry that
        // also only logs.
        EventTrigger eventTrigger1 = _ChoiceScreen._VsComputerChoiceButton.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry1 = new EventTrigger.Entry();
        entry1.eventID = EventTriggerType.PointerUp;
        entry1.callback.AddListener((e) => {
            Debug.Log("Button Released========================");
        });
        eventTrigger1.triggers.Add(entry1);

        _ChoiceScreen._OnlineMultiplayerChoiceButton.OnClickAsObservable().Subscribe(_ =>
        {
            // Logs this analytics event before the connectivity check, so the tap is counted even
            // when the device turns out to be offline.
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.ONLINE_CHOICE_SELECTED);
            ConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck((isInternetAvailable) =>
                {
                    // The callback's -1 result is treated as no connection and shows the
                    // no-internet display. Any other value carries on to the betting popup.
                    if (isInternetAvailable != -1)
                    {
                        var selectChoiceAction = new SetGameChoice.Action()
                        {
                            SelectedChoice = ChoiceState.Choices.ONLINE_MULTIPLAYER
                        };
                        LPStore.Dispatch(selectChoiceAction);

                        Debug.Log("Selected choice " + LPStore.State.Choice.CurrentChoice);
                        ChoicePopup.ShowOnline(true);
                        AnalyticsState.getInstance()._CurrentChoice = ChoiceState.Choices.ONLINE_MULTIPLAYER;

                        // Online play always starts as two players here, so the reward below is
                        // computed for TWO_PLAYER.
                        var pstAction = new SetPlayerSetupType.Action { PlayerSetupType = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER };
                        LPStore.Dispatch(pstAction);
                        // The entry amount shown is the betting-ladder entry at the mode's
                        // minimum-bet index, and the same value is stored as the analytics base
                        // bet. StartMatch later parses this text back into the bet.
                        _ChoiceScreen._EntryAmount.text =
                            WalletManager.getInstance().GetBettingLadder(LPStore.State.Mode.CurrentMode)[WalletManager.getInstance().GetMinBetAmountIndex(LPStore.State.Mode.CurrentMode)]
                                .ToString();

                        AnalyticsState.getInstance()._baseBetAmount = WalletManager.getInstance().GetBettingLadder(LPStore.State.Mode.CurrentMode)[
                            WalletManager.getInstance().GetMinBetAmountIndex(LPStore.State.Mode.CurrentMode)];

                        _ChoiceScreen._WinAmount.text =
                            WalletManager.getInstance().GetRewardAmount(PlayerSetTypeState.PlayerSetupType.TWO_PLAYER, LPStore.State.Mode.CurrentMode).ToString();
                        // HideAllPST closes the betting popup, so ShowBetting(true) has to come
                        // after it. The online popup flag is also set and then cleared here, which
                        // takes the user straight to betting.
                        HideAllPST();
                        ChoicePopup.ShowOnline(false);
                        ChoicePopup.ShowBetting(true);
                        AnalyticsState.getInstance()._CurrentChoiceDetail = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER;

                    }
                    else
                    {
                        NoInternetConnectionDisplayActions.DispatchShowAction();
                    }


                }, 10000);

        }).AddTo(_OnClickDisposables);

        _ChoiceScreen._PrivateTableChoiceButton.OnClickAsObservable().Subscribe(_ =>
        {

            // The audio permission request and the connectivity check below both start on this
            // click. The internet check does not wait for the permission callback.
            if (!CommonUtilities.CheckPermission("android.permission.RECORD_AUDIO"))
            {
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.ANDROID_PERMISSION_FLOW);
                Debug.Log("permission for RECORD_AUDIO does not exist");
                CommonUtilities.RequestPermission("android.permission.RECORD_AUDIO", "please enable audio chat permission for using audio chat in game",
                    delegate (float permissionStatus)
                    {
                        Debug.Log("permission status is:" + permissionStatus);
                        // The callback passes the status as a float, and it is compared as an int
                        // with the PermissionStatus values. ACCEPTED enables audio chat;
                        // DENIED_DONT_ASK_AGAIN is recorded separately from any other denial.
                        if ((int)permissionStatus == (int)Constants.PermissionStatus.ACCEPTED)
                        {
                            Debug.Log("permission is enabled");
                            AudioChatPermissionActions.DispatchEnableAction();
                            AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.ACCEPTED);
                        }
                        else
                        {
                            Debug.Log("permission is disabled");
                            AudioChatPermissionActions.DispatchDisabledAction();
                            if ((int)permissionStatus == (int)Constants.PermissionStatus.DENIED_DONT_ASK_AGAIN)
                            {
                                AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.DONT_ASK_AGAIN);
                            }
                            else
                            {

                                AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.DENIED);

                            }
                        }



                        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AUDIOCHAT_PERMISSION_RESULT);
                    }
                );
            }
            else
            {
                // Logs the permission-result event without a prompt, because the permission is
                // already granted.
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AUDIOCHAT_PERMISSION_RESULT);
                Debug.Log("permission for RECORD_AUDIO permission is there");
                AudioChatPermissionActions.DispatchEnableAction();
            }


            TeldaLio.ConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck((isInternetAvailable) =>
           {
               // Same -1 no-connection rule as the online handler. Only a connected device records
               // PRIVATE_TABLE and shows the create/join buttons.
               if (isInternetAvailable != -1)
               {
                   var selectChoiceAction = new SetGameChoice.Action()
                   {
                       SelectedChoice = ChoiceState.Choices.PRIVATE_TABLE
                   };
                   LPStore.Dispatch(selectChoiceAction);

                   Debug.Log("Selected choice " + LPStore.State.Choice.CurrentChoice);
                   ChoicePopup.ShowPrivate(true);
                   AnalyticsState.getInstance()._CurrentChoice = ChoiceState.Choices.PRIVATE_TABLE;

                   //Analytics Event - No of users that selected private mode
                   AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.CHOICE_SELECTED);
                   // PrivateTableSelected runs HideAllPST, which also resets the join status to
                   // unclicked, so the join button works on each fresh visit.
                   PrivateTableSelected();
               }
               else
               {
                   NoInternetConnectionDisplayActions.DispatchShowAction();
               }

           }, 10000);


        }).AddTo(_OnClickDisposables);

        // Mirrors the local handler: clears the resume flag, dispatches VS_COMPUTER, opens the
        // popup, logs CHOICE_SELECTED and shows the versus-computer player buttons.
        _ChoiceScreen._VsComputerChoiceButton.OnClickAsObservable().Subscribe(_ =>
        {
            AnalyticsState.getInstance()._didResume = false;
            var selectChoiceAction = new SetGameChoice.Action()
            {
                SelectedChoice = ChoiceState.Choices.VS_COMPUTER
            };
            LPStore.Dispatch(selectChoiceAction);

            Debug.Log("Selected choice " + LPStore.State.Choice.CurrentChoice);
            ChoicePopup.ShowVsComputer(true);
            AnalyticsState.getInstance()._CurrentChoice = ChoiceState.Choices.VS_COMPUTER;

            //Analytics Event - No of users that selected computer mode
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.CHOICE_SELECTED);
            VsComputerSelected();
        }).AddTo(_OnClickDisposables);

        // Each close handler hides the tint at once and plays the popup's exit transition. It
        // dispatches no popup status change, and it needs a PopupTransitionAnim component on the
        // popup.
        _ChoiceScreen._VsComputerPopupClose.OnClickAsObservable().Subscribe(_ =>
        {

            _ChoiceScreen._PopupTint.gameObject.SetActive(false);
            var popUpAnim = _ChoiceScreen._VsComputerChoicePopup.gameObject.GetComponent<PopupTransitionAnim>();
            popUpAnim.UIExitTransition();
        }).AddTo(_OnClickDisposables);

        _ChoiceScreen._LocalPopupClose.OnClickAsObservable().Subscribe(_ =>
        {
            _ChoiceScreen._PopupTint.gameObject.SetActive(false);
            var popUpAnim = _ChoiceScreen._LocalMultiplayerChoicePopup.gameObject.GetComponent<PopupTransitionAnim>();
            popUpAnim.UIExitTransition();
        }).AddTo(_OnClickDisposables);

        _ChoiceScreen._PrivatePopupClose.OnClickAsObservable().Subscribe(_ =>
        {
            _ChoiceScreen._PopupTint.gameObject.SetActive(false);
            var popUpAnim = _ChoiceScreen._PrivateTableChoicePopup.gameObject.GetComponent<PopupTransitionAnim>();
            popUpAnim.UIExitTransition();
        }).AddTo(_OnClickDisposables);



        _ChoiceScreen._OnlinePopupClose.OnClickAsObservable().Subscribe(_ =>
        {
            _ChoiceScreen._PopupTint.gameObject.SetActive(false);
            var popUpAnim = _ChoiceScreen._OnlineMultiplayerChoicePopup.gameObject.GetComponent<PopupTransitionAnim>();
            popUpAnim.UIExitTransition();
        }).AddTo(_OnClickDisposables);

        _ChoiceScreen._EnterCodeClose.OnClickAsObservable().Subscribe(_ =>
        {
            // Besides closing the popups, this resets the join status. JoinPrivateTableButton only
            // reacts while the status is JOIN_UNCLICKED, so without the reset the join button
            // would stay inert.
            ChoicePopupBulkControl.CloseAll();
            NewJoinButtonStatusActions.DispatchUnclickedJoinButtonStatus();
        }).AddTo(_OnClickDisposables);

        _ChoiceScreen._ResumePopupClose.OnClickAsObservable().Subscribe(_ =>
        {

            ChoicePopup.ShowResume(false);
        }).AddTo(_OnClickDisposables);

        _ChoiceScreen._BettingPopupClose.OnClickAsObservable().Subscribe(_ =>
        {
            ChoicePopup.ShowBetting(false);

        }).AddTo(_OnClickDisposables);

        // Moves the wallet's bet index one step up the mode's ladder and shows the newly selected
        // amount. The win amount is recomputed for the current player setup type.
        _ChoiceScreen._PlusButton.OnClickAsObservable().Subscribe(_ =>
        {
            WalletManager.getInstance().SetNextBetAmountIndex(LPStore.State.Mode.CurrentMode);
            _ChoiceScreen._EntryAmount.text = WalletManager.getInstance().GetCurrentSelectedAmount().ToString();
            _ChoiceScreen._WinAmount.text = WalletManager.getInstance().GetRewardAmount(LPStore.State.PlayerSetupType.CurrentPlayerSetupType, LPStore.State.Mode.CurrentMode).ToString();
        }).AddTo(_OnClickDisposables);

        // Same as the plus handler but steps the bet index down.
        _ChoiceScreen._MinusButton.OnClickAsObservable().Subscribe(_ =>
        {
            WalletManager.getInstance().SetPreviousBetAmountIndex(LPStore.State.Mode.CurrentMode);
            _ChoiceScreen._EntryAmount.text = WalletManager.getInstance().GetCurrentSelectedAmount().ToString();
            _ChoiceScreen._WinAmount.text = WalletManager.getInstance().GetRewardAmount(LPStore.State.PlayerSetupType.CurrentPlayerSetupType, LPStore.State.Mode.CurrentMode).ToString();
        }).AddTo(_OnClickDisposables);

        // The player-count buttons all follow one sequence: dispatch the setup type, then
        // ShowGameResumePopup, which may navigate at once, then analytics, then HideAllPST. The
        // setup type has to be in the store before any navigation.
        _ChoiceScreen._VsComputer2P.OnClickAsObservable().Subscribe(_ =>
        {
            var selectChoiceAction = new SetPlayerSetupType.Action { PlayerSetupType = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER };
            LPStore.Dispatch(selectChoiceAction);

            Debug.Log("Selected pst " + LPStore.State.PlayerSetupType.CurrentPlayerSetupType);
            ShowGameResumePopup();
            AnalyticsState.getInstance()._CurrentChoiceDetail = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER;

            //Analytics Event - No of users that selected Game setup type and start game
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
            HideAllPST();

        }).AddTo(_OnClickDisposables);

        _ChoiceScreen._VsComputer3P.OnClickAsObservable().Subscribe(_ =>
        {
            var selectChoiceAction = new SetPlayerSetupType.Action { PlayerSetupType = PlayerSetTypeState.PlayerSetupType.THREE_PLAYER };
            LPStore.Dispatch(selectChoiceAction);

            Debug.Log("Selected pst " + LPStore.State.PlayerSetupType.CurrentPlayerSetupType);
            ShowGameResumePopup();
            AnalyticsState.getInstance()._CurrentChoiceDetail = PlayerSetTypeState.PlayerSetupType.THREE_PLAYER;

            //Analytics Event - No of users that selected Game setup type and start game
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
            HideAllPST();
        }).AddTo(_OnClickDisposables);

        _ChoiceScreen._VsComputer4P.OnClickAsObservable().Subscribe(_ =>
        {
            var selectChoiceAction = new SetPlayerSetupType.Action { PlayerSetupType = PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER };
            LPStore.Dispatch(selectChoiceAction);

            Debug.Log("Selected pst " + LPStore.State.PlayerSetupType.CurrentPlayerSetupType);
            ShowGameResumePopup();
            AnalyticsState.getInstance()._CurrentChoiceDetail = PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER;

            //Analytics Event - No of users that selected Game setup type and start game
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);

            HideAllPST();
        }).AddTo(_OnClickDisposables);

        // Marks the game to be resumed and keeps the saved state file, then leaves the screen.
        _ChoiceScreen._ResumeYesButton.OnClickAsObservable().Subscribe(_ =>
        {
            NewGameResume.SetShouldResume(true);
            AnalyticsState.getInstance()._didResume = true;
            NewNavigateFromMode.NavigateToNextScreen();
            HideAllPST();
        }).AddTo(_OnClickDisposables);

        // Declining deletes the saved state before navigating, so the next choice screen visit
        // finds no file and skips the resume popup.
        _ChoiceScreen._ResumeNoButton.OnClickAsObservable().Subscribe(_ =>
        {
            NewGameResume.SetShouldResume(false);
            GameResumeUtils.RemoveSavedGameState();

            AnalyticsState.getInstance()._didResume = false;
            NewNavigateFromMode.NavigateToNextScreen();
            HideAllPST();
        }).AddTo(_OnClickDisposables);

        _ChoiceScreen._StartMatchButton.OnClickAsObservable().Subscribe(_ =>
        {
            // The bet is parsed back from the entry label, so the label must hold a plain integer
            // as written by the handlers above. Non-numeric text makes Convert.ToInt64 throw.
            var betAmount = Convert.ToInt64(_ChoiceScreen._EntryAmount.text);

            // For example, a balance of 500 coins against an entry of 1000 goes to the
            // insufficient-coins display. A balance of 1000 or more proceeds.
            if (PersistentWalletManager.getInstance().GetCurrency(Currency.COIN) >= betAmount)
            {
                NewBettingActions.SetBetAmount(betAmount);
                Debug.Log("Selected pst " + LPStore.State.PlayerSetupType.CurrentPlayerSetupType);
                Debug.Log("Bet Amount: " + betAmount);
                // Bet and last-bet amount are stored before the permission flow, so they are
                // already set when navigation happens in either branch.
                PersistentWalletManager.getInstance().SetLastBetAmount(betAmount);
                HideAllPST();

                if (!CommonUtilities.CheckPermission("android.permission.RECORD_AUDIO"))
                {
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.ANDROID_PERMISSION_FLOW);
                    Debug.Log("permission for RECORD_AUDIO does not exist");

                    // In this branch navigation happens only when the permission callback runs,
                    // whatever the result. The match then starts with audio chat enabled or
                    // disabled to match the answer.
                    CommonUtilities.RequestPermission("android.permission.RECORD_AUDIO", "please enable audio chat permission for using audio chat in game",
                        delegate (float permissionStatus)
                        {
                            Debug.Log("permission status is:" + permissionStatus);
                            if ((int)permissionStatus == (int)Constants.PermissionStatus.ACCEPTED)
                            {
                                Debug.Log("permission is enabled");
                                AudioChatPermissionActions.DispatchEnableAction();
                                AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.ACCEPTED);
                            }
                            else
                            {
                                Debug.Log("permission is disabled");
                                AudioChatPermissionActions.DispatchDisabledAction();
                                if ((int)permissionStatus == (int)Constants.PermissionStatus.DENIED_DONT_ASK_AGAIN)
                                {
                                    AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.DONT_ASK_AGAIN);
                                }
                                else
                                {
                                    AudioChatManager.SetPermissionsStatus(AnalyticsConstant.Values.DENIED);

                                }
                            }

                            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AUDIOCHAT_PERMISSION_RESULT);
                            // Navigation is handed to ThreadingUtils' foreground queue instead of
                            // being called inline. The GAME_INITIATED event on the next line is
                            // logged as soon as the task is queued.
                            ThreadingUtils.RunOnForegroundQueue(new ThreadingUtils.ThreadedTask(delegate
                            {
                                NewNavigateFromMode.NavigateToNextScreen();
                            }));
                            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
                        }
                    );
                }
                else
                {
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AUDIOCHAT_PERMISSION_RESULT);
                    Debug.Log("permission for RECORD_AUDIO permission is there");
                    AudioChatPermissionActions.DispatchEnableAction();
                    // With permission already granted, navigation is queued at once, the same way
                    // as in the callback branch.
                    ThreadingUtils.RunOnForegroundQueue(new ThreadingUtils.ThreadedTask(delegate
                    {
                        NewNavigateFromMode.NavigateToNextScreen();
                    }));
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
                }


            }
            else
            {
                HideAllPST();
                InsufficientDisplayActions.DispatchShowAction();
            }
        }).AddTo(_OnClickDisposables);

        // Local player-count buttons use the same dispatch, resume-check, analytics and hide
        // sequence as the versus-computer ones.
        _ChoiceScreen._LocalMultiplayer2P.OnClickAsObservable().Subscribe(_ =>
        {
            var selectChoiceAction = new SetPlayerSetupType.Action { PlayerSetupType = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER };
            LPStore.Dispatch(selectChoiceAction);

            Debug.Log("Selected pst " + LPStore.State.PlayerSetupType.CurrentPlayerSetupType);
            ShowGameResumePopup();
            AnalyticsState.getInstance()._CurrentChoiceDetail = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER;

            //Analytics Event - No of users that selected Game setup type and start game
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
            HideAllPST();
        }).AddTo(_OnClickDisposables);

        _ChoiceScreen._LocalMultiplayer3P.OnClickAsObservable().Subscribe(_ =>
        {
            var selectChoiceAction = new SetPlayerSetupType.Action { PlayerSetupType = PlayerSetTypeState.PlayerSetupType.THREE_PLAYER };
            LPStore.Dispatch(selectChoiceAction);

            Debug.Log("Selected pst " + LPStore.State.PlayerSetupType.CurrentPlayerSetupType);
            ShowGameResumePopup();
            AnalyticsState.getInstance()._CurrentChoiceDetail = PlayerSetTypeState.PlayerSetupType.THREE_PLAYER;

            //Analytics Event - No of users that selected Game setup type and start game
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
            HideAllPST();
        }).AddTo(_OnClickDisposables);

        _ChoiceScreen._LocalMultiplayer4P.OnClickAsObservable().Subscribe(_ =>
        {
            var selectChoiceAction = new SetPlayerSetupType.Action { PlayerSetupType = PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER };
            LPStore.Dispatch(selectChoiceAction);

            Debug.Log("Selected pst " + LPStore.State.PlayerSetupType.CurrentPlayerSetupType);
            ShowGameResumePopup();
            AnalyticsState.getInstance()._CurrentChoiceDetail = PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER;

            //Analytics Event - No of users that selected Game setup type and start game
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
            HideAllPST();
        }).AddTo(_OnClickDisposables);

        // Creating a private table skips the resume check: it dispatches CREATE_PRIVATE and
        // navigates directly, then shows the in-game header's tint panel and hides the setup
        // buttons.
        _ChoiceScreen._CreatePrivateTableButton.OnClickAsObservable().Subscribe(_ =>
        {

            var selectChoiceAction = new SetPlayerSetupType.Action { PlayerSetupType = PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE };
            LPStore.Dispatch(selectChoiceAction);
            NewNavigateFromMode.NavigateToNextScreen();

            AnalyticsState.getInstance()._CurrentChoiceDetail = PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE;

            //Analytics Event - No of users that selected Game setup type and start game
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
            InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
            HideAllPST();

        }).AddTo(_OnClickDisposables);

        _ChoiceScreen._JoinPrivateTableButton.OnClickAsObservable().Subscribe(_ =>
        {
            Debug.Log("join on click state:" + LPStore.State.Choice.JoinStatus);
            // Acts only on the first click. The status moves to JOIN_CLICKED_ONCE and later clicks
            // are ignored until HideAllPST, the enter-code close button or a successful join
            // resets it.
            if (LPStore.State.Choice.JoinStatus == ChoiceState.PrivateJoinButtonStatus.JOIN_UNCLICKED)
            {
                // Clears any code left from an earlier attempt. The onValueChanged listener then
                // disables the join-code button again.
                _ChoiceScreen._EnterPrivateTableCodeInput.text = String.Empty;
                NewJoinButtonStatusActions.DispatchClickedOnceJoinButtonStatus();
                ChoicePopup.ShowPrivateEnterCode(true);
            }
        }).AddTo(_OnClickDisposables);

        _ChoiceScreen._JoinCodeButton.OnClickAsObservable().Subscribe(_ =>
        {
            string privateCode = _ChoiceScreen._EnterPrivateTableCodeInput.text;

            // Only an empty string is rejected here. A length check isn't needed because the
            // button stays disabled until the field holds exactly PRIVATE_CODE_LENGTH characters.
            if (!privateCode.Equals(String.Empty))
            {
                // The setup type and room code are dispatched before navigating so the next screen
                // reads the joined room from the store.
                var selectChoiceAction = new SetPlayerSetupType.Action { PlayerSetupType = PlayerSetTypeState.PlayerSetupType.JOIN_PRIVATE };
                LPStore.Dispatch(selectChoiceAction);
                Debug.Log("Input field code set" + privateCode);
                var setRoomAction = new SetRoomCode.Action { RoomCode = privateCode };
                LPStore.Dispatch(setRoomAction);
                NewNavigateFromMode.NavigateToNextScreen();

                AnalyticsState.getInstance()._CurrentChoiceDetail = PlayerSetTypeState.PlayerSetupType.JOIN_PRIVATE;

                //Analytics Event - No of users that selected Game setup type and start game
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
                HideAllPST();
                NewJoinButtonStatusActions.DispatchUnclickedJoinButtonStatus();
            }
        }).AddTo(_OnClickDisposables);
    }

    /// <summary>
    /// Releases every click subscription held in _OnClickDisposables; the EventTrigger entries and
    /// the code input's listener are not part of it.
    /// </summary>
    public void Dispose()
    {
        _OnClickDisposables.Dispose();
    }
}
