/*
 * Gathers, through Zenject field injection, the buttons, banners, header texts and tint used by
 * the disconnection-style popups, so other code can reach them from one MonoBehaviour instead of
 * searching the scene. Every field carries an [Inject] attribute with a string Id, and Zenject
 * matches a field by its declared type together with that Id, so the Id string, not the field
 * name, decides which bound object lands in it. None of the attributes set Optional, so an Id with
 * no binding of the right type makes injection of this component fail. The class has no methods,
 * and its fields stay empty until the container injects this instance.
 */
using UnityEngine.UI;
using Zenject;
using UnityEngine;
using TMPro;

public class DisconnectionScreenViewModel : MonoBehaviour
{
    [Inject(Id = "exitToLobby")]
    public Button _ExitToLobbyButton;

    [Inject(Id = "reconnectButton")]
    public Button _ReconnectButton;

    [Inject(Id = "reconnectOnlineButton")]
    public Button _ReconnectOnlineButton;

    [Inject(Id = "SessionTimeoutBanner")]
    public Image _SessionTimeoutBanner;

    [Inject(Id = "SessionTimeoutHeader")]
    public TextMeshProUGUI _SessionTimeoutHeader;

    [Inject(Id = "DisconnectionBanner")]
    public RectTransform _DisconnectionBanner;

    [Inject(Id = "DisconnectionOnlineBanner")]
    public RectTransform _DisconnectionOnlineBanner;

    [Inject(Id = "DisconnectionHeader")]
    public TextMeshProUGUI _DisconnectionHeader;

    [Inject(Id = "DisconnectionOnlineHeader")]
    public TextMeshProUGUI _DisconnectionOnlineHeader;

    [Inject(Id = "NoInternetConnectionBanner")]
    public RectTransform _NoInternetConnectionBanner;

    [Inject(Id = "NoInternetConnectionHeader")]
    public TextMeshProUGUI _NoInternetConnectionHeader;

    [Inject(Id = "PvtCreatorLeftBanner")]
    public Image _PvtCreatorLeftBanner;

    [Inject(Id = "PvtCreatorLeftHeader")]
    public TextMeshProUGUI _PvtCreatorLeftHeader;

    [Inject(Id = "PvtCreatorLeftSubText")]
    public TextMeshProUGUI _PvtCreatorLeftSubText;

    [Inject(Id = "PvtTableFullBanner")]
    public Image _PvtTableFullBanner;

    [Inject(Id = "PvtTableFullHeader")]
    public TextMeshProUGUI _PvtTableFullHeader;

    [Inject(Id = "PvtTableFullSubText")]
    public TextMeshProUGUI _PvtTableFullSubText;

    [Inject(Id = "ButtonText")]
    public TextMeshProUGUI _ButtonText;

    [Inject(Id = "ReconnectText")]
    public TextMeshProUGUI _ReconnectText;

    [Inject(Id = "ReconnectOnlineText")]
    public TextMeshProUGUI _ReconnectOnlineText;

    [Inject(Id = "InsufficientBanner")]
    public Image _InsufficientBanner;

    [Inject(Id = "InsufficientHeader")]
    public TextMeshProUGUI _InsufficientHeader;

    [Inject(Id = "InsufficientSubText")]
    public TextMeshProUGUI _InsufficientSubText;

    /// <summary>
    /// The LSTC fields are declared without blank lines between them but are injected the same way.
    /// Each language has a separate Selected Button and UnSelected Button, so the two states are
    /// two distinct bound objects.
    /// </summary>
    [Inject(Id = "LSTCBanner")]
    public RectTransform _LSTCBanner;
    [Inject(Id = "LSTCHeader")]
    public TextMeshProUGUI _LSTCHeader;
    [Inject(Id = "LSTCAcceptButton")]
    public Button _LSTCAcceptButton;
    [Inject(Id = "LSTCEnglishSelected")]
    public Button _LSTCEnglishSelected;
    [Inject(Id = "LSTCEnglishUnSelected")]
    public Button _LSTCEnglishUnSelected;
    [Inject(Id = "LSTCHindiSelected")]
    public Button _LSTCHindiSelected;
    [Inject(Id = "LSTCHindiUnSelected")]
    public Button _LSTCHindiUnSelected;
    [Inject(Id = "LSTCAcceptButtonText")]
    public TextMeshProUGUI _LSTCAcceptButtonText;

    [Inject(Id = "TintRaycast")]
    public Image _TintRaycast;

    [Inject(Id = "FBreconnectButton")]
    public Button _FBreconnectButton;

    [Inject(Id = "FBReconnectText")]
    public TextMeshProUGUI _FBReconnectText;

    [Inject(Id = "FBDisconnectionHeader")]
    public TextMeshProUGUI _FBDisconnectionHeader;

    [Inject(Id = "FbDisconnectionBanner")]
    public RectTransform _FbDisconnectionBanner;

    [Inject(Id = "ExitFromGameBanner")]
    public RectTransform _ExitFromGameBanner;

    /// <summary>
    /// This Id repeats the one on _ExitFromGameBanner, yet the two fields resolve separately
    /// because the lookup key pairs the Id with the field type. This field takes the
    /// TextMeshProUGUI bound under that Id, and the other takes the RectTransform.
    /// </summary>
    [Inject(Id = "ExitFromGameBanner")]
    public TextMeshProUGUI _ExitFromGameBannerText;

    [Inject(Id = "ExitFromGameButton")]
    public Button _ExitFromGameButton;

    [Inject(Id = "ExitFromGameButtonText")]
    public TextMeshProUGUI _ExitFromGameButtonText;

    [Inject(Id = "MatchMakingReconnectButton")]
    public Button _MatchMakingReconnectButton;

    /// <summary>
    /// Injection matches the Id string exactly and case-sensitively. This field therefore receives
    /// whatever is bound as MathMakingReconnectText, and the binding side must use that same
    /// spelling for the field to be filled.
    /// </summary>
    [Inject(Id = "MathMakingReconnectText")]
    public TextMeshProUGUI _MathMakingReconnectTextt;

    [Inject(Id = "MatchMakingDisconnectionHeader")]
    public TextMeshProUGUI _MatchMakingDisconnectionHeader;

    [Inject(Id = "MatchMakingDisconnectionBanner")]
    public RectTransform _MatchMakingDisconnectionBanner;

    [Inject(Id = "ReconnectionTimeoutBanner")]
    public RectTransform _ReconnectionTimeoutBanner;

    [Inject(Id = "ReconnectionTimeoutButton")]
    public Button _ReconnectionTimeoutButton;

    [Inject(Id = "ReconnectionTimeoutText")]
    public TextMeshProUGUI _ReconnectionTimeoutText;

    [Inject(Id = "ReconnectionTimeoutHeader")]
    public TextMeshProUGUI _ReconnectionTimeoutHeader;

    [Inject(Id = "RematchGoHomeButton")]
    public Button _RematchGoHomeButton;

    [Inject(Id = "RematchGoHomeText")]
    public TextMeshProUGUI _RematchGoHomeText;

    [Inject(Id = "RematchDisconnectionHeader")]
    public TextMeshProUGUI _RematchDisconnectionHeader;

    [Inject(Id = "RematchDisconnectionBanner")]
    public RectTransform _RematchDisconnectionBanner;

    /// <summary>
    /// The fields for the SM_ Ids are named after their role rather than their Id. When tracing a
    /// binding, search for the Id string, for example SM_Banner for _ServerMessagingPopup.
    /// </summary>
    [Inject(Id = "SM_Banner")]
    public RectTransform _ServerMessagingPopup;

    [Inject(Id = "SM_Header")]
    public TextMeshProUGUI _ServerMessagingHeader;

    [Inject(Id = "SM_Message")]
    public TextMeshProUGUI _ServerMessagingMessageText;

    [Inject(Id = "SM_Timer_Message")]
    public TextMeshProUGUI _ServerMessagingTimerText;

    [Inject(Id = "SM_Timer")]
    public TextMeshProUGUI _ServerMessagingTimer;

    [Inject(Id = "SM_Button")]
    public Button _ServerMessagingButton;

    [Inject(Id = "SM_Button_Text")]
    public TextMeshProUGUI _ServerMessagingButtonText;
}
