/*
 * Holds references to the choice screen's controls: buttons for each play option, the share,
 * feedback and messenger buttons, the coin and ad HUD, the online-play button, the player image,
 * and several message labels. Zenject fills every public field after the object is created, by
 * matching the field type plus the Id string to a container binding. The class holds no behaviour,
 * so any code that reads these fields before injection will find them null.
 */
using Zenject;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class NewChoiceScreenViewModel : MonoBehaviour
{
    [Inject(Id = "VsComputerChoice")] public Button _VsComputerChoiceButton;
    [Inject(Id = "OnlineMultiplayerChoice")] public Button _OnlineMultiplayerChoiceButton;
    [Inject(Id = "PrivateTableChoice")] public Button _PrivateTableChoiceButton;
    [Inject(Id = "LocalMultiplayerChoice")] public Button _LocalMultiplayerChoiceButton;
    [Inject(Id = "LocalText")] public TextMeshProUGUI _LocalText;
    [Inject(Id = "PrivateText")] public TextMeshProUGUI _PrivateText;
    [Inject(Id = "VsCompText")] public TextMeshProUGUI _VsCompText;
    [Inject(Id = "OnlineText")] public TextMeshProUGUI _OnlineText;

    /// <summary>
    /// These Ids are the same strings that ModeScreenViewModel uses, so both classes get whatever
    /// the container binds under them. Renaming an Id here only stays consistent if the binding
    /// changes too.
    /// </summary>
    [Inject(Id = "ShareApp")] public Button _ShareAppButton;
    [Inject(Id = "FeedbackButton")] public Button _FeedbackButton;

    [Inject(Id = "FeedbackText")] public TextMeshProUGUI _FeedbackText;

    [Inject(Id = "MessengerButton")] public Button _MessengerButton;
    [Inject(Id = "MessengerText")] public TextMeshProUGUI _MessengerText;

    [Inject(Id = "AdHud")] public RectTransform _AdHud;
    /// <summary>
    /// The Id is matched exactly, so "CoinHudContainer" here and "CoinHUDContainer" in
    /// NewModeScreenViewModel are separate keys.
    /// </summary>
    [Inject(Id = "CoinHudContainer")] public RectTransform _CoinHudContainer;
    [Inject(Id = "AdHudFreeCoinText")] public TextMeshProUGUI _AdHudFreeCoinText;
    [Inject(Id = "AdButton")] public Button _AdButton;
    [Inject(Id = "RewardTimerText")] public TextMeshProUGUI _RewardTimerText;
    /// <summary>
    /// The field name and the Id differ here, so search by the Id "NewChoiceSettings" when looking
    /// for the binding.
    /// </summary>
    [Inject(Id = "NewChoiceSettings")] public Button _SettingsButton;
    [Inject(Id = "CoinHudChoice")] public TextMeshProUGUI _CoinHudChoice;
    [Inject(Id = "PlayOnlineButtonText")] public TextMeshProUGUI _PlayOnlineButtonText;
    [Inject(Id = "PlayOnlineButton")] public Button _PlayOnlineButton;
    /// <summary>
    /// This is an Image rather than a text or button, so the binding under "PlayerImage" must
    /// supply that type.
    /// </summary>
    [Inject(Id = "PlayerImage")] public Image _PlayerImage;
    [Inject(Id = "DiwaliDiya")] public RectTransform _DiwaliDiya;

    [Inject(Id = "SharePanelHolderForChoice")] public RectTransform _SharePanelHolder;

    /// <summary>
    /// The same rematch pitch Ids appear in NewModeScreenViewModel, which also binds a fourth, long
    /// variant.
    /// </summary>
    [Inject(Id = "Rematch_Pitch_New")] public TextMeshProUGUI _Rematch_Pitch_New;
    [Inject(Id = "Rematch_Pitch_New_Shdw")] public TextMeshProUGUI _Rematch_Pitch_New_Shdw;
    [Inject(Id = "Rematch_Pitch_Short")] public TextMeshProUGUI _Rematch_Pitch_Short;

    /// <summary>
    /// These three labels are found under the prefix SM_, one of them marked for downtime.
    /// </summary>
    [Inject(Id = "SM_MsgText")] public TextMeshProUGUI _SM_MsgText;
    [Inject(Id = "SM_MsgText_Downtime")] public TextMeshProUGUI _SM_MsgText_Downtime;
    [Inject(Id = "SM_TimeText")] public TextMeshProUGUI _SM_TimeText;
}
