/*
 * Collects the loading and matchmaking screen's references. These include the private-table start
 * and share controls, header and tip texts, dice images, timers, and online and non-online element
 * groups. They also include separate 2-player and 4-player panels with their tickers, photo and
 * name fields. Zenject fills every field from the binding whose type and string Id both match, and
 * because no attribute is Optional, a missing binding fails the injection. MatchmakingTicker
 * fields are injected like the Unity components, so that type must also be bound under each of its
 * Ids.
 */
using UnityEngine.UI;
using Zenject;
using UnityEngine;
using TMPro;

public class LoadingScreenViewModel : MonoBehaviour
{
    [Inject(Id = "StartPvt")]
    public Button _StartPvtButton;

    [Inject(Id = "TableCode")]
    public TextMeshProUGUI _TableCode;

    [Inject(Id = "JoinedPlayers")]
    public TextMeshProUGUI _JoinedPlayers;

    /// <summary>
    /// The share button is bound under AndroidShare, and only the Id, not the field name, ties it
    /// to the scene object.
    /// </summary>
    [Inject(Id = "AndroidShare")]
    public Button _ShareButton;

    [Inject(Id = "LoadingHeader")]
    public TextMeshProUGUI _HeaderText;

    /// <summary>
    /// Two header texts are injected as separate objects, one under LoadingHeader and one under
    /// LoadingHeaderAudio.
    /// </summary>
    [Inject(Id = "LoadingHeaderAudio")]
    public TextMeshProUGUI _HeaderTextAudio;

    [Inject(Id = "LoadingDices")]
    public RectTransform _LoadingDices;

    [Inject(Id = "ActiveInMultiplayerStateBanner")]
    public RectTransform _ActiveInMultiplayerStateBanner;

    [Inject(Id = "DiceOne")]
    public Image _DiceOne;

    [Inject(Id = "DiceTwo")]
    public Image _DiceTwo;

    [Inject(Id = "DiceThree")]
    public Image _DiceThree;

    [Inject(Id = "StartPrivateButtonText")]
    public TextMeshProUGUI _StartPrivateButtonText;

    [Inject(Id = "ShareCodeButtonText")]
    public TextMeshProUGUI _ShareCodeButtonText;

    [Inject(Id = "PermissionText")]
    public TextMeshProUGUI _PermissionText;

    [Inject(Id = "MatchTimerSeconds")]
    public TextMeshProUGUI _MatchTimerSeconds;

    [Inject(Id = "ShareTimerSeconds")]
    public TextMeshProUGUI _ShareTimerSeconds;

    [Inject(Id = "ExceptOnlineModeLoadingElements")]
    public RectTransform _ExceptOnlineModeLoadingElements;

    [Inject(Id = "OnlineModeLoadingElements")]
    public RectTransform _OnlineModeLoadingElements;

    [Inject(Id = "StartingChat")]
    public RectTransform _StartingChat;

    [Inject(Id = "Matchmaking")]
    public RectTransform _Matchmaking;

    [Inject(Id = "TickerSprite")]
    public Image _TickerSprite;

    /// <summary>
    /// The 2-player layout has its own ticker under 2P_MatchMakingTicker_1 in addition to this
    /// MatchMakingTicker one. The two are distinct fields and hold different instances unless their
    /// bindings point at the same object.
    /// </summary>
    [Inject(Id = "MatchMakingTicker")]
    public MatchmakingTicker _MatchMakingTicker;

    [Inject(Id = "PiyaWaveRipple")]
    public ParticleSystem _PiyaWaveRipple;

    [Inject(Id = "TipText")]
    public TextMeshProUGUI _TipText;

    [Inject(Id = "TextBetter")]
    public TextMeshProUGUI _TextBetter;

    [Inject(Id = "TextSearching")]
    public TextMeshProUGUI _TextSearching;

    [Inject(Id = "StartingAudioChat")]
    public TextMeshProUGUI _StartingAudioChat;

    [Inject(Id = "LoadingTint")]
    public Image _LoadingTint;

    [Inject(Id = "Better_With_HP")]
    public RectTransform _BetterWithHP;

    [Inject(Id = "Better_With_HP_Text")]
    public TextMeshProUGUI _BetterWithHPText;

    [Inject(Id = "Rematch_Pitch_New")]
    public TextMeshProUGUI _Rematch_Pitch_New;

    [Inject(Id = "Rematch_Pitch_New_Shdw")]
    public TextMeshProUGUI _Rematch_Pitch_New_Shdw;

    [Inject(Id = "Rematch_Pitch_Short")]
    public TextMeshProUGUI _Rematch_Pitch_Short;

    [Inject(Id = "Rematch_Pitch_Long")]
    public TextMeshProUGUI _Rematch_Pitch_Long;

    [Inject(Id = "Text_Finding_Match")]
    public TextMeshProUGUI _Text_Finding_Match;

    [Inject(Id = "Finding_Match_Holder")]
    public RectTransform _Finding_Match_Holder;

    [Inject(Id = "Lets_Play_Holder")]
    public RectTransform _Lets_Play_Holder;

    [Inject(Id = "Lets_Text")]
    public TextMeshProUGUI _Lets_Text;

    [Inject(Id = "Play_Text")]
    public TextMeshProUGUI _Play_Text;

    /// <summary>
    /// Ids may begin with a digit because they are plain strings, but C# identifiers may not. The
    /// leading underscore is what makes names such as _2PPanel legal identifiers.
    /// </summary>
    [Inject(Id = "2PPanel")]
    public RectTransform _2PPanel;

    [Inject(Id = "4PPanel")]
    public RectTransform _4PPanel;

    /// <summary>
    /// The 4-player panel takes three tickers numbered 1 to 3, while the 2-player panel takes one.
    /// </summary>
    [Inject(Id = "4P_MatchMakingTicker_1")]
    public MatchmakingTicker _4P_MatchMakingTicker_1;

    [Inject(Id = "4P_MatchMakingTicker_2")]
    public MatchmakingTicker _4P_MatchMakingTicker_2;

    [Inject(Id = "4P_MatchMakingTicker_3")]
    public MatchmakingTicker _4P_MatchMakingTicker_3;

    [Inject(Id = "2P_MatchMakingTicker_1")]
    public MatchmakingTicker _2P_MatchMakingTicker_1;

    [Inject(Id = "4P_You_Pic")]
    public Image _4P_You_Pic;

    [Inject(Id = "2P_You_Pic")]
    public Image _2P_You_Pic;

    [Inject(Id = "2P_You_Name")]
    public TextMeshProUGUI _2P_You_Name;

    [Inject(Id = "4P_You_Name")]
    public TextMeshProUGUI _4P_You_Name;
}
