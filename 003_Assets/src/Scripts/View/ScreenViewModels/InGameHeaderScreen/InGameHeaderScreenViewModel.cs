/*
 * Collects references for the in-game header and the popups reachable from it. In a game, these
 * are the per-mode menu, rules and exit buttons and HUD banners, plus the exit confirmation,
 * free-coin and reward-coin popups. Outside a game, they are the sound and effects controls and
 * the profile, settings, report and share popups. Zenject fills each public field from the binding
 * that matches both the field's type and the string Id in its [Inject] attribute. No attribute is
 * marked Optional, so a missing binding stops injection of this component. The two #region blocks
 * are ignored by the compiler and only fold the fields in an editor.
 */
using UnityEngine.UI;
using Zenject;
using UnityEngine;
using TMPro;

public class InGameHeaderScreenViewModel : MonoBehaviour
{
    #region In Game
    [Inject(Id = "InClassicGameMenu")]
    public Button _InClassicGameMenu;

    [Inject(Id = "InClassicGameRules")]
    public Button _InClassicGameRules;

    /// <summary>
    /// The exit buttons use Ids ending in ExitLobby while their fields end in Lobby, and the Id is
    /// what the container looks up.
    /// </summary>
    [Inject(Id = "InClassicGameExitLobby")]
    public Button _InClassicGameLobby;

    [Inject(Id = "InCricketGameMenu")]
    public Button _InCricketGameMenu;

    [Inject(Id = "InCricketGameRules")]
    public Button _InCricketGameRules;

    [Inject(Id = "InCricketGameExitLobby")]
    public Button _InCricketGameLobby;

    /// <summary>
    /// The three Quick-mode Ids feed fields named Short. Renaming a field leaves injection intact,
    /// but changing an Id string needs the same change on the binding side.
    /// </summary>
    [Inject(Id = "InQuickGameMenu")]
    public Button _InShortGameMenu;

    [Inject(Id = "InQuickGameRules")]
    public Button _InShortGameRules;

    [Inject(Id = "InQuickGameExitLobby")]
    public Button _InShortGameLobby;

    [Inject(Id = "HUDClassicBanner")]
    public Image _HUDClassicBanner;

    [Inject(Id = "HUDCricketBanner")]
    public Image _HUDCricketBanner;

    /// <summary>
    /// Like the Quick buttons above, the HUDQuickBanner Id fills a field named _HUDShortBanner.
    /// </summary>
    [Inject(Id = "HUDQuickBanner")]
    public Image _HUDShortBanner;

    [Inject(Id = "AreYouSure")]
    public RectTransform _AreYouSure;

    [Inject(Id = "AreYouSureNo")]
    public Button _AreYouSureNo;

    [Inject(Id = "AreYouSureYes")]
    public Button _AreYouSureYes;

    /// <summary>
    /// Two separate Image tints are injected: this one under AreYouSurePopupTint and _HeaderTint
    /// under TintBackGroundForHeader. Code that uses one does not touch the other.
    /// </summary>
    [Inject(Id = "AreYouSurePopupTint")]
    public Image _PopupTint;

    [Inject(Id = "TintBackGroundForHeader")]
    public Image _HeaderTint;

    [Inject(Id = "SubTextBetAmountLost")]
    public TextMeshProUGUI _SubTextBetAmountLost;

    [Inject(Id = "FreeCoinPopup")]
    public RectTransform _FreeCoinPopup;

    [Inject(Id = "FreeCoinHeader")]
    public TextMeshProUGUI _FreeCoinHeader;

    [Inject(Id = "FreeCoinSubText1")]
    public TextMeshProUGUI _FreeCoinSubText1;

    [Inject(Id = "TimeLeftSubText")]
    public TextMeshProUGUI _TimeLeftSubText;

    [Inject(Id = "FreeCoinSubText2")]
    public TextMeshProUGUI _FreeCoinSubText2;

    /// <summary>
    /// The watch-ad control has two Button fields, one bound as WatchAdButtonYes and one as
    /// WatchAdButtonInActive, so each state has its own bound object.
    /// </summary>
    [Inject(Id = "WatchAdButtonYes")]
    public Button _WatchAdButtonYes;

    [Inject(Id = "WatchAdButtonInActive")]
    public Button _WatchAdButtonInActive;

    [Inject(Id = "WatchAdButtonText")]
    public TextMeshProUGUI _WatchAdButtonText;

    [Inject(Id = "NoWatchAdButtonText")]
    public TextMeshProUGUI _NoWatchAdButtonText;

    [Inject(Id = "FreeCoinsPopupCloseButton")]
    public Button _FreeCoinsPopupCloseButton;

    /// <summary>
    /// NotAvailableBodyText and AvailableBodyText are bound as RectTransforms, not text components.
    /// These fields therefore reference the holders of the body text rather than its
    /// TextMeshProUGUI.
    /// </summary>
    [Inject(Id = "NotAvailableBodyText")]
    public RectTransform _NotAvailableBodyText;

    [Inject(Id = "AvailableBodyText")]
    public RectTransform _AvailableBodyText;

    [Inject(Id = "FreeCoinAdAvailableText")]
    public TextMeshProUGUI _FreeCoinAdAvailableText;

    [Inject(Id = "RewardCoinPopup")]
    public RectTransform _RewardCoinPopup;

    [Inject(Id = "RewardCoinHeader")]
    public TextMeshProUGUI _RewardCoinHeader;

    [Inject(Id = "RewardCoinSubText")]
    public TextMeshProUGUI _RewardCoinSubText;

    [Inject(Id = "RewardButton")]
    public Button _RewardButton;

    [Inject(Id = "RewardButtonText")]
    public TextMeshProUGUI _RewardButtonText;

    [Inject(Id = "RewardCoinsPopupCloseButton")]
    public Button _RewardCoinsPopupCloseButton;

    [Inject(Id = "CoinAmountText")]
    public TextMeshProUGUI _CoinAmountText;

    [Inject(Id = "RewardAmountButtonText")]
    public TextMeshProUGUI _RewardAmountButtonText;

    [Inject(Id = "RewardCoinsText")]
    public TextMeshProUGUI _RewardCoinsText;

    [Inject(Id = "SessionIdText")]
    public TextMeshProUGUI _SessionIdText;

    [Inject(Id = "coinHud")]
    public TextMeshProUGUI _coinHud;

    #endregion

    #region Out Of Game
    [Inject(Id = "OutOfGameMenu")]
    public Button _OutOfGameMenu;

    [Inject(Id = "OutOfGameSound")]
    public Button _OutOfGameSound;

    /// <summary>
    /// The sound on and off states are two Image fields, while the effects control has a single
    /// strike image, so the two toggles are represented differently.
    /// </summary>
    [Inject(Id = "OutOfGameSoundOn")]
    public Image _OutOfGameSoundOn;

    [Inject(Id = "OutOfGameSoundOff")]
    public Image _OutOfGameSoundOff;

    [Inject(Id = "OutOfGameSfx")]
    public Button _OutOfGameSfx;

    [Inject(Id = "OutOfGameSfxStrike")]
    public Image _OutOfGameSfxStrike;

    [Inject(Id = "YesButtonText")]
    public TextMeshProUGUI _YesButtonText;

    [Inject(Id = "NoButtonText")]
    public TextMeshProUGUI _NoButtonText;

    [Inject(Id = "PopupHeader")]
    public TextMeshProUGUI _PopupHeader;

    [Inject(Id = "PopupSubText")]
    public TextMeshProUGUI _PopupSubText;

    [Inject(Id = "PlayerProfileName")]
    public TextMeshProUGUI _PlayerProfileName;

    [Inject(Id = "PlayerProfilePicture")]
    public Image _PlayerProfilePicture;

    [Inject(Id = "PlayerProfileHolder")]
    public RectTransform _PlayerProfileHolder;

    [Inject(Id = "SettingsPopup")]
    public RectTransform _SettingsPopup;

    [Inject(Id = "SettingsHeader")]
    public TextMeshProUGUI _SettingsHeader;

    /// <summary>
    /// Each language is bound as a pair of Buttons, Selected and UnSelected, in the same pattern as
    /// the LSTC language buttons on the disconnection screen model but under Settings Ids.
    /// </summary>
    [Inject(Id = "SettingsEnglishSelected")]
    public Button _SettingsEnglishSelected;

    [Inject(Id = "SettingsEnglishUnSelected")]
    public Button _SettingsEnglishUnSelected;

    [Inject(Id = "SettingsHindiSelected")]
    public Button _SettingsHindiSelected;

    [Inject(Id = "SettingsHindiUnSelected")]
    public Button _SettingsHindiUnSelected;

    [Inject(Id = "SettingsClose")]
    public Button _SettingsClose;

    /// <summary>
    /// Several settings fields carry shorter names than their Ids, such as _Vibration from
    /// SettingsVibration and _AcceptText from SettingsAccept.
    /// </summary>
    [Inject(Id = "SettingsVibration")]
    public TextMeshProUGUI _Vibration;

    [Inject(Id = "Music_Sfx_Text")]
    public TextMeshProUGUI _MusicSfxText;

    [Inject(Id = "SettingsAccept")]
    public TextMeshProUGUI _AcceptText;

    [Inject(Id = "ReportAbuseButton")]
    public Button _ReportAbuseButton;

    [Inject(Id = "crossButton")]
    public Button _crossButton;

    [Inject(Id = "ReportAbusePopup")]
    public RectTransform _ReportAbusePopup;

    [Inject(Id = "AbuserImage")]
    public Image _AbuserImage;

    [Inject(Id = "AbuserName")]
    public TextMeshProUGUI _AbuserName;

    [Inject(Id = "ReportInfo")]
    public TextMeshProUGUI _ReportInfo;

    [Inject(Id = "ReportAbuseText")]
    public TextMeshProUGUI _ReportAbuseText;

    [Inject(Id = "ReportAbuseConfirm")]
    public RectTransform _ReportAbuseConfirm;

    [Inject(Id = "AbuseConfirmButton")]
    public Button _AbuseConfirmButton;

    [Inject(Id = "AbuseDeclineButton")]
    public Button _AbuseDeclineButton;

    /// <summary>
    /// The confirmation step has its own image and name fields, bound as AbuserImage2 and
    /// AbuserName2, separate from the first report popup's AbuserImage and AbuserName.
    /// </summary>
    [Inject(Id = "AbuserImage2")]
    public Image _AbuserImage2;

    [Inject(Id = "AbuserName2")]
    public TextMeshProUGUI _AbuserName2;

    [Inject(Id = "ReportConfirmInfo")]
    public TextMeshProUGUI _ReportConfirmInfo;

    [Inject(Id = "AbuseConfirmQuestionText")]
    public TextMeshProUGUI _AbuseConfirmQuestionText;

    [Inject(Id = "AbuseConfirmYes")]
    public TextMeshProUGUI _AbuseConfirmYes;

    [Inject(Id = "AbuseConfirmNo")]
    public TextMeshProUGUI _AbuseConfirmNo;

    [Inject(Id = "SharePopup")]
    public RectTransform _SharePopup;

    [Inject(Id = "SharePopupHeader")]
    public TextMeshProUGUI _SharePopupHeader;

    [Inject(Id = "SharePopupBodyText")]
    public TextMeshProUGUI _SharePopupBodyText;

    [Inject(Id = "SharePopupPanelHolder")]
    public RectTransform _SharePopupPanelHolder;
    
    [Inject(Id = "SharePopupCloseButton")]
    public Button _SharePopupCloseButton;

    /// <summary>
    /// CoinHUDContainer is a RectTransform, distinct from the coinHud text injected in the In Game
    /// region.
    /// </summary>
    [Inject(Id = "CoinHUDContainer")]
    public RectTransform _CoinHUDContainer;
    #endregion
}
