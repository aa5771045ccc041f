/*
 * Holds references to the mode-choice screen's UI, exposed as public fields for other code to
 * read. It covers the choice buttons and popups, player-count buttons, private table entry,
 * localized labels, the resume popup and the betting popup. Zenject fills every field by its Id
 * string, not by its field name. An Id must therefore match a container binding exactly, including
 * case: renaming a field leaves injection intact, but editing an Id breaks it. The class has no
 * methods.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ChoiceScreenViewModel : MonoBehaviour
{
    // Scene Tint
    [Inject(Id = "PopupTint")]
    public Image _PopupTint;


    //-------------------
    //***Choice Screen***

    // Main Choice Buttons section 
    [Inject(Id = "VsComputerChoice")]
    public Button _VsComputerChoiceButton;
    /// <summary>
    /// Each main choice button has a matching popup RectTransform further down, named with the same
    /// prefix.
    /// </summary>
    [Inject(Id = "OnlineMultiplayerChoice")]
    public Button _OnlineMultiplayerChoiceButton;
    [Inject(Id = "PrivateTableChoice")]
    public Button _PrivateTableChoiceButton;
    [Inject(Id = "LocalMultiplayerChoice")]
    public Button _LocalMultiplayerChoiceButton ;

    // Choice Popups section
    // Popups
    [Inject(Id = "VsComputerChoicePopup")]
    public RectTransform _VsComputerChoicePopup;
    /// <summary>
    /// The popups are RectTransforms, so code that shows or hides them reaches the GameObject
    /// through .gameObject, as the rule screen does with its panels.
    /// </summary>
    [Inject(Id = "OnlineMultiplayerChoicePopup")]
    public RectTransform _OnlineMultiplayerChoicePopup;
    [Inject(Id = "PrivateTableChoicePopup")]
    public RectTransform _PrivateTableChoicePopup;
    [Inject(Id = "LocalMultiplayerChoicePopup")]
    public RectTransform _LocalMultiplayerChoicePopup;
    /// <summary>
    /// The resume popup has no choice button among these fields; its close, yes and no buttons are
    /// declared further down.
    /// </summary>
    [Inject(Id = "ResumePopup")]
    public RectTransform _ResumePopup;

    // Close Button
    [Inject(Id = "VsComputerPopupClose")]
    public Button _VsComputerPopupClose;
    [Inject(Id = "PrivatePopupClose")]
    public Button _PrivatePopupClose;
    /// <summary>
    /// Although it sits among the close buttons, this is a popup RectTransform bound to
    /// "EnterCodePopup".
    /// </summary>
    [Inject(Id = "EnterCodePopup")]
    public RectTransform _EnterCodePopup;
    /// <summary>
    /// The Id is "EnterCodePopupClose" while the field is _EnterCodeClose. Injection goes by Id, so
    /// trace a binding by searching for the Id string, not the field name.
    /// </summary>
    [Inject(Id = "EnterCodePopupClose")]
    public Button _EnterCodeClose;
    [Inject(Id = "ResumePopupClose")]
    public Button _ResumePopupClose;
    [Inject(Id = "JoinCode")]
    public Button _JoinCodeButton;
    [Inject(Id = "OnlinePopupClose")]
    public Button _OnlinePopupClose;
    [Inject(Id = "LocalPopupClose")]
    public Button _LocalPopupClose;

    // Player Choice Button
    [Inject(Id = "VsComputer2P")]
    public Button _VsComputer2P;
    /// <summary>
    /// Vs-computer and local each get 2, 3 and 4 player buttons, and online gets only 2 and 4. The
    /// popup label fields below exist only for the 2 and 4 variants.
    /// </summary>
    [Inject(Id = "VsComputer3P")]
    public Button _VsComputer3P;
    [Inject(Id = "VsComputer4P")]
    public Button _VsComputer4P;
    [Inject(Id = "OnlineMultiplayer2P")]
    public Button _OnlineMultiplayer2P;
    [Inject(Id = "OnlineMultiplayer4P")]
    public Button _OnlineMultiplayer4P;
    [Inject(Id = "LocalMultiplayer2P")]
    public Button _LocalMultiplayer2P;
    [Inject(Id = "LocalMultiplayer3P")]
    public Button _LocalMultiplayer3P;
    [Inject(Id = "LocalMultiplayer4P")]
    public Button _LocalMultiplayer4P;

    // Private Table Choice
    [Inject(Id = "CreatePvt")]
    public Button _CreatePrivateTableButton;
    /// <summary>
    /// This is a UnityEngine.UI InputField rather than a TextMeshPro one, so the entered code is
    /// read through InputField.text.
    /// </summary>
    [Inject(Id = "InputCodePvt")]
    public InputField _EnterPrivateTableCodeInput;
    [Inject(Id = "JoinPvt")]
    public Button _JoinPrivateTableButton;

    //Buttons Mode Display
    [Inject(Id = "ModeType")]
    public Image _ModeType;

    // Main Buttons Localization
    [Inject(Id = "LocalText")]
    public TextMeshProUGUI _LocalText;
    /// <summary>
    /// Labels of the four main choice buttons, typed as TextMeshProUGUI like every text field here
    /// except the code input.
    /// </summary>
    [Inject(Id = "PrivateText")]
    public TextMeshProUGUI _PrivateText;
    [Inject(Id = "VsCompText")]
    public TextMeshProUGUI _VsCompText;
    [Inject(Id = "OnlineText")]
    public TextMeshProUGUI _OnlineText;

    /// <summary>
    /// This Id starts in lower case, unlike its neighbours; keep it spelled exactly as the binding
    /// spells it.
    /// </summary>
    [Inject(Id = "coinHudChoice")]
    public TextMeshProUGUI _CoinHudText;

    // Popup Localization
    // Vs Computer
    [Inject(Id = "VsCompHeader")]
    public TextMeshProUGUI _VsCompHeader;
    [Inject(Id = "VsCompSubHeader")]
    public TextMeshProUGUI _VsCompSubHeader;
    [Inject(Id = "VsComp2PText")]
    public TextMeshProUGUI _VsComp2pText;
    /// <summary>
    /// The Ids mix "2P" and "2p" (VsComp2PText beside VsComp2pPlayersText). Because Ids match
    /// exactly, keep each casing as it is when editing.
    /// </summary>
    [Inject(Id = "VsComp2pPlayersText")]
    public TextMeshProUGUI _VsComp2pPlayersText;
    [Inject(Id = "VsComp4PText")]
    public TextMeshProUGUI _VsComp4PText;
    [Inject(Id = "VsComp4pPlayersText")]
    public TextMeshProUGUI _VsComp4pPlayersText;


    // Online Table
    [Inject(Id = "OnlineHeader")]
    public TextMeshProUGUI _OnlineHeader;
    [Inject(Id = "OnlineSubHeader")]
    public TextMeshProUGUI _OnlineSubHeader;
    /// <summary>
    /// The online and local label groups repeat the vs-computer pattern: a header, a sub-header,
    /// and a text plus players text for each of 2 and 4.
    /// </summary>
    [Inject(Id = "Online2pText")]
    public TextMeshProUGUI _Online2pText;
    [Inject(Id = "Online2pPlayersText")]
    public TextMeshProUGUI _Online2pPlayersText;
    [Inject(Id = "Online4pText")]
    public TextMeshProUGUI _Online4pText;
    [Inject(Id = "Online4pPlayersText")]
    public TextMeshProUGUI _Online4pPlayersText;


    // Local Game
    [Inject(Id = "LocalHeader")]
    public TextMeshProUGUI _LocalHeader;
    [Inject(Id = "LocalSubHeader")]
    public TextMeshProUGUI _LocalSubHeader;
    [Inject(Id = "Local2pText")]
    public TextMeshProUGUI _Local2pText;
    [Inject(Id = "Local2pPlayersText")]
    public TextMeshProUGUI _Local2pPlayersText;
    [Inject(Id = "Local4pText")]
    public TextMeshProUGUI _Local4pText;
    [Inject(Id = "Local4pPlayersText")]
    public TextMeshProUGUI _Local4pPlayersText;


    // Private Table
    [Inject(Id = "PrivateHeader")]
    public TextMeshProUGUI _PrivateHeader;
    [Inject(Id = "PrivateSubHeader")]
    public TextMeshProUGUI _PrivateSubHeader;
    /// <summary>
    /// The private popup has join and create labels plus a separate label for the join-code button;
    /// there is no 2/4 pair.
    /// </summary>
    [Inject(Id = "PrivateJoinText")]
    public TextMeshProUGUI _PrivateJoinText;
    [Inject(Id = "PrivateCreateText")]
    public TextMeshProUGUI _PrivateCreateText;
    [Inject(Id = "PrivateJoinCodeButtonText")]
    public TextMeshProUGUI _PrivateJoinCodeButtonText;

    // Resume Popup
    [Inject(Id = "ResumeHeader")]
    public TextMeshProUGUI _ResumeHeader;
    [Inject(Id = "ResumeSubHeader")]
    public TextMeshProUGUI _ResumeSubHeader;
    [Inject(Id = "ResumeYesText")]
    public TextMeshProUGUI _ResumeYesText;
    [Inject(Id = "ResumeNoText")]
    public TextMeshProUGUI _ResumeNoText;
    /// <summary>
    /// The resume yes/no buttons are declared beside their labels rather than with the other
    /// buttons.
    /// </summary>
    [Inject(Id = "ResumeYes")]
    public Button _ResumeYesButton;
    [Inject(Id = "ResumeNo")]
    public Button _ResumeNoButton;

    
    // Bet Popup
    [Inject(Id = "BetHeader")]
    public TextMeshProUGUI _BetHeader;

    /// <summary>
    /// The betting popup's parts follow: close button, win and entry texts, plus and minus buttons,
    /// and the start match button with its label. _BetHeader above belongs to the same popup.
    /// </summary>
    [Inject(Id = "BettingPopup")]
    public RectTransform _BettingPopup;
    [Inject(Id = "BettingPopupClose")]
    public Button _BettingPopupClose;
    [Inject(Id = "WinHeader")]
    public TextMeshProUGUI _WinHeader;
    [Inject(Id = "EntryPlaceholderText")]
    public TextMeshProUGUI _EntryPlaceholderText;
    [Inject(Id = "WinAmount")]
    public TextMeshProUGUI _WinAmount;
    [Inject(Id = "EntryAmount")]
    public TextMeshProUGUI _EntryAmount;
    [Inject(Id = "PlusButton")]
    public Button _PlusButton;
    [Inject(Id = "MinusButton")]
    public Button _MinusButton;
    [Inject(Id = "StartMatchButton")]
    public Button _StartMatchButton;
    [Inject(Id = "StartMatchButtonText")]
    public TextMeshProUGUI _StartMatchButtonText;

    /// <summary>
    /// These texts follow the bet popup without a heading of their own; TbdPrivate and TbdOnline
    /// are injected by Id like every other field.
    /// </summary>
    [Inject(Id = "SelectBetText")]
    public TextMeshProUGUI _SelectBetText;
    [Inject(Id = "TalkAndPlayLudoText")]
    public TextMeshProUGUI _TalkAndPlayLudoText;
    [Inject(Id = "EnterCodeText")]
    public TextMeshProUGUI _EnterCodeText;
    [Inject(Id = "TbdPrivate")]
    public TextMeshProUGUI _TbdPrivate;
    [Inject(Id = "TbdOnline")]
    public TextMeshProUGUI _TbdOnline;
}
