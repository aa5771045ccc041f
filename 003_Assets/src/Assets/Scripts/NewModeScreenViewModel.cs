/*
 * Holds every reference the mode-selection screen needs. That covers the classic and cricket mode
 * toggles, the online, private table, versus computer and local panels with their 2P and 4P
 * choices, bet controls, the resume popup, popup tints, the coin HUD and the rematch pitch labels.
 * Zenject injects each public field by field type plus Id, and a missing binding makes injection
 * fail. The class has no methods, so code elsewhere swaps visibility between the paired objects
 * and writes the labels. Because many Ids are shared with other view models, a change to an Id
 * affects every class bound under it.
 */
using Zenject;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class NewModeScreenViewModel : MonoBehaviour
{

    /// <summary>
    /// Each mode has a button, a tick marker, and separate active and inactive visuals. Cricket
    /// also has a locked visual, so it has one more state object than classic.
    /// </summary>
    [Inject(Id = "ClassicMode")] public Button _ClassicModeButton;
    [Inject(Id = "ClassicModeTick")] public RectTransform _ClassicModeTick;
    [Inject(Id = "CricketMode")] public Button _CricketModeButton;
    [Inject(Id = "CricketModeTick")] public RectTransform _CricketModeTick;
    [Inject(Id = "ClassicButtonActive")] public RectTransform _ClassicButtonActive;
    [Inject(Id = "ClassicButtonInActive")] public RectTransform _ClassicButtonInActive;
    [Inject(Id = "CricketButtonActive")] public RectTransform _CricketButtonActive;
    [Inject(Id = "CricketButtonInActive")] public RectTransform _CricketButtonInActive;
    [Inject(Id = "CricketButtonLocked")] public RectTransform _CricketButtonLocked;

    /// <summary>
    /// The online panel pairs each player count with one selected and one unselected RectTransform.
    /// Showing the right one of each pair is left to the code that uses these fields.
    /// </summary>
    [Inject(Id = "OnlineInfoSurfacePanel")] public RectTransform _OnlineInfoSurfacePanel;
    [Inject(Id = "OnlineMultiplayer2P")] public Button _OnlineMultiplayer2P;
    [Inject(Id = "OnlineMultiplayer4P")] public Button _OnlineMultiplayer4P;

    [Inject(Id = "Online2PSelected")] public RectTransform _Online2PSelected;
    [Inject(Id = "Online2PUnSelected")] public RectTransform _Online2PUnSelected;
    [Inject(Id = "Online4PSelected")] public RectTransform _Online4PSelected;
    [Inject(Id = "Online4PUnSelected")] public RectTransform _Online4PUnSelected;

    /// <summary>
    /// Bet controls include the win amount label, plus and minus buttons and the start button with
    /// its label. The arithmetic behind them lives outside this class.
    /// </summary>
    [Inject(Id = "WinAmount")] public TextMeshProUGUI _WinAmount;
    [Inject(Id = "PlusButton")] public Button _PlusButton;
    [Inject(Id = "MinusButton")] public Button _MinusButton;
    [Inject(Id = "StartMatchButton")] public Button _StartMatchButton;
    [Inject(Id = "StartMatchButtonText")] public TextMeshProUGUI _StartMatchButtonText;
    [Inject(Id = "SelectBetText")] public TextMeshProUGUI _SelectBetText;
    [Inject(Id = "OnlineChoiceText")] public TextMeshProUGUI _OnlineChoiceText;


    /// <summary>
    /// The private table controls cover creating a table, entering a code and joining one, plus an
    /// enter-code popup with its own close button.
    /// </summary>
    [Inject(Id = "PrivateInfoSurfacePanel")] public RectTransform _PrivateInfoSurfacePanel;
    [Inject(Id = "CreatePvt")] public Button _CreatePrivateTableButton;
    /// <summary>
    /// This field uses the UnityEngine.UI InputField, not a TextMeshPro input, so the bound object
    /// must carry that component.
    /// </summary>
    [Inject(Id = "InputCodePvt")] public InputField _EnterPrivateTableCodeInput;
    [Inject(Id = "JoinPvt")] public Button _JoinPrivateTableButton;
    [Inject(Id = "JoinCode")] public Button _JoinCodeButton;
    [Inject(Id = "EnterCodePopup")] public RectTransform _EnterCodePopup;
    [Inject(Id = "EnterCodePopupClose")] public Button _EnterCodeClose;

    [Inject(Id = "PrivateTableChoicePopup")] public RectTransform _PrivateTableChoicePopup;

    /// <summary>
    /// These Ids are spelled "OnlineWithFrindsChoiceText" and "CreatTableText", and the binding
    /// must use those exact strings.
    /// </summary>
    [Inject(Id = "OnlineWithFrindsChoiceText")] public TextMeshProUGUI _OnlineWithFrindsChoiceText;
    [Inject(Id = "CreatTableText")] public TextMeshProUGUI _CreatTableText;
    [Inject(Id = "JoinTableInfoText")] public TextMeshProUGUI _JoinTableInfoText;
    [Inject(Id = "JoinTableText")] public TextMeshProUGUI _JoinTableText;
    [Inject(Id = "EnterCodeText")] public TextMeshProUGUI _EnterCodeText;
    [Inject(Id = "PrivateJoinCodeButtonText")] public TextMeshProUGUI _PrivateJoinCodeButtonText;

    /// <summary>
    /// The versus computer panel mirrors the online panel: 2P and 4P buttons, a start button, and a
    /// selected and unselected visual for each count.
    /// </summary>
    [Inject(Id = "VsComputerInfoSurfacePanel")] public RectTransform _VsComputerInfoSurfacePanel;
    [Inject(Id = "VsComputer2P")] public Button _VsComputer2P;
    [Inject(Id = "VsComputer4P")] public Button _VsComputer4P;
    [Inject(Id = "VsComputerStartButton")] public Button _VsComputerStartButton;

    [Inject(Id = "VsComputer2PSelected")] public RectTransform _VsComputer2PSelected;
    [Inject(Id = "VsComputer2PUnSelected")] public RectTransform _VsComputer2PUnSelected;
    [Inject(Id = "VsComputer4PSelected")] public RectTransform _VsComputer4PSelected;
    [Inject(Id = "VsComputer4PUnSelected")] public RectTransform _VsComputer4PUnSelected;


    /// <summary>
    /// The local multiplayer panel follows the same layout as the versus computer panel, with its
    /// own start button and four selection visuals.
    /// </summary>
    [Inject(Id = "LocalInfoSurfacePanel")] public RectTransform _LocalInfoSurfacePanel;
    [Inject(Id = "LocalMultiplayer2P")] public Button _LocalMultiplayer2P;
    [Inject(Id = "LocalMultiplayer4P")] public Button _LocalMultiplayer4P;
    [Inject(Id = "LocalMultiplayerStartButton")] public Button _LocalMultiplayerStartButton;


    [Inject(Id = "Local2PSelected")] public RectTransform _Local2PSelected;
    [Inject(Id = "Local2PUnSelected")] public RectTransform _Local2PUnSelected;
    [Inject(Id = "Local4PSelected")] public RectTransform _Local4PSelected;
    [Inject(Id = "Local4PUnSelected")] public RectTransform _Local4PUnSelected;

    /// <summary>
    /// Local and versus computer each have their own choice, player-count and play labels, bound
    /// under distinct Ids.
    /// </summary>
    [Inject(Id = "LocalChoiceText")] public TextMeshProUGUI _LocalChoiceText;
    [Inject(Id = "NoOfPlayerText")] public TextMeshProUGUI _NoOfPlayerText;
    [Inject(Id = "PlayText")] public TextMeshProUGUI _PlayText;

    [Inject(Id = "VsCompChoiceText")] public TextMeshProUGUI _VsCompChoiceText;
    [Inject(Id = "VsCompNoOfPlayerText")] public TextMeshProUGUI _VsCompNoOfPlayerText;
    [Inject(Id = "VsCompPlayText")] public TextMeshProUGUI _VsCompPlayText;

    /// <summary>
    /// The resume popup has a close button, a header and subheader, and yes and no buttons, each
    /// with its own label.
    /// </summary>
    [Inject(Id = "ResumePopup")] public RectTransform _ResumePopup;
    [Inject(Id = "ResumePopupClose")] public Button _ResumePopupClose;
    [Inject(Id = "ResumeHeader")] public TextMeshProUGUI _ResumeHeader;
    [Inject(Id = "ResumeSubHeader")] public TextMeshProUGUI _ResumeSubHeader;
    [Inject(Id = "ResumeYesText")] public TextMeshProUGUI _ResumeYesText;
    [Inject(Id = "ResumeNoText")] public TextMeshProUGUI _ResumeNoText;
    [Inject(Id = "ResumeYes")] public Button _ResumeYesButton;
    [Inject(Id = "ResumeNo")] public Button _ResumeNoButton;
    /// <summary>
    /// Both tints are Images bound under separate Ids, one named as visible and one as invisible.
    /// </summary>
    [Inject(Id = "PopupTint")] public Image _PopupTint;
    [Inject(Id = "PopupTintInvisible")] public Image _PopupTintInvisible;

    /// <summary>
    /// This Id begins with a lowercase c, so it is a different key from "CoinHudChoice" in
    /// NewChoiceScreenViewModel, even though both fields hold TextMeshProUGUI.
    /// </summary>
    [Inject(Id = "coinHudChoice")] public TextMeshProUGUI _CoinHudText;
    [Inject(Id = "SelectModeText")] public TextMeshProUGUI _SelectModeText;

    [Inject(Id = "DiwaliDiya")] public RectTransform _DiwaliDiya;

    [Inject(Id = "BetSelectionBox")] public RectTransform _BetSelectionBox;
    /// <summary>
    /// The Id "CoinHUDContainer" differs in case from NewChoiceScreenViewModel's
    /// "CoinHudContainer", so the two fields resolve to separate bindings.
    /// </summary>
    [Inject(Id = "CoinHUDContainer")] public RectTransform _CoinHUDContainer;

    /// <summary>
    /// The first three rematch pitch Ids match those in NewChoiceScreenViewModel;
    /// "Rematch_Pitch_Long" appears only here.
    /// </summary>
    [Inject(Id = "Rematch_Pitch_New")] public TextMeshProUGUI _Rematch_Pitch_New;
    [Inject(Id = "Rematch_Pitch_New_Shdw")] public TextMeshProUGUI _Rematch_Pitch_New_Shdw;
    [Inject(Id = "Rematch_Pitch_Short")] public TextMeshProUGUI _Rematch_Pitch_Short;
    [Inject(Id = "Rematch_Pitch_Long")] public TextMeshProUGUI _Rematch_Pitch_Long;
}
