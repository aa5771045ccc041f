/*
 * Gathers the summary screen's UI references into one component and holds no logic of its own.
 * Every field is public and is filled by Zenject field injection. Each request names an identifier
 * that a binding in the injecting container must supply. The references fall into four placement
 * slots, from winner down to fourth. Each slot has an image, a border, name and score texts, a
 * score dot, mic on and off transforms and a pulse particle effect. Alongside the slots sit shared
 * buttons, two backgrounds, coin-reward elements, a countdown timer and a share panel holder.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SummaryScreenViewModel : MonoBehaviour
{
    #region Values
    /// <summary>
    /// If no binding matches this identifier, Zenject fails to resolve the field during injection,
    /// and until injection runs the field stays null.
    /// </summary>
    [Zenject.Inject(Id = "GameSummaryRematchButton")]
    public Button _GameSummaryRematchButton;
    [Zenject.Inject(Id = "WinnerImage")]
    public Image _Winner;
    [Zenject.Inject(Id = "SecondImage")]
    public Image _Second;
    [Zenject.Inject(Id = "ThirdImage")]
    public Image _Third;
    [Zenject.Inject(Id = "FourthImage")]
    public Image _Fourth;
    [Zenject.Inject(Id = "WinnerBorder")]
    public Image _WinnerBorder;
    /// <summary>
    /// Each slot gets a pair of transforms, one for the on state and one for the off state, rather
    /// than a single element.
    /// </summary>
    [Zenject.Inject(Id = "WinnerMicOn")]
    public RectTransform _WinnerMicOn;
    [Zenject.Inject(Id = "WinnerMicOff")]
    public RectTransform _WinnerMicOff;
    [Zenject.Inject(Id = "SecondImageBorder")]
    public Image _SecondBorder;
    [Zenject.Inject(Id = "ThirdImageBorder")]
    public Image _ThirdBorder;
    [Zenject.Inject(Id = "FourthImageBorder")]
    public Image _FourthBorder;
    [Zenject.Inject(Id = "WinnerName")]
    public TextMeshProUGUI _WinnerName;
    [Zenject.Inject(Id = "WinnerScore")]
    public TextMeshProUGUI _WinnerScore;
    [Zenject.Inject(Id = "SecondName")]
    public TextMeshProUGUI _SecondName;
    [Zenject.Inject(Id = "SecondScore")]
    public TextMeshProUGUI _SecondScore;
    [Zenject.Inject(Id = "SecondMicOn")]
    public RectTransform _SecondMicOn;
    [Zenject.Inject(Id = "SecondMicOff")]
    public RectTransform _SecondMicOff;
    [Zenject.Inject(Id = "ThirdName")]
    public TextMeshProUGUI _ThirdName;
    [Zenject.Inject(Id = "ThirdScore")]
    public TextMeshProUGUI _ThirdScore;
    [Zenject.Inject(Id = "ThirdMicOn")]
    public RectTransform _ThirdMicOn;
    [Zenject.Inject(Id = "ThirdMicOff")]
    public RectTransform _ThirdMicOff;
    [Zenject.Inject(Id = "FourthName")]
    public TextMeshProUGUI _FourthName;
    [Zenject.Inject(Id = "FourthScore")]
    public TextMeshProUGUI _FourthScore;
    [Zenject.Inject(Id = "FourthMicOn")]
    public RectTransform _FourthMicOn;
    [Zenject.Inject(Id = "FourthMicOff")]
    public RectTransform _FourthMicOff;
    [Zenject.Inject(Id = "GameSummaryExitButton")]
    public Button _GameSummaryExitButton;
    /// <summary>
    /// Two separate exit buttons are injected, each with its own text field further down:
    /// ExitButtonText and PvtExitButtonText.
    /// </summary>
    [Zenject.Inject(Id = "GameSummaryExitButtonPvt")]
    public Button _GameSummaryExitButtonPvt;
    /// <summary>
    /// Two background images are injected side by side, and nothing in this component chooses
    /// between them.
    /// </summary>
    [Zenject.Inject(Id = "ClassicBG")]
    public Image _ClassicBG;
    [Zenject.Inject(Id = "CricketBG")]
    public Image _CricketBG;
    [Zenject.Inject(Id = "WinnerScoreDot")]
    public Image _WinnerScoreDot;
    [Zenject.Inject(Id = "SecondScoreDot")]
    public Image _SecondScoreDot;
    [Zenject.Inject(Id = "ThirdScoreDot")]
    public Image _ThirdScoreDot;
    [Zenject.Inject(Id = "FourthScoreDot")]
    public Image _FourthScoreDot;
    /// <summary>
    /// The wrong-code screen view model also requests the identifier ExitButtonText, so which text
    /// object arrives here depends on the bindings of the container that injects this component.
    /// </summary>
    [Zenject.Inject(Id = "ExitButtonText")]
    public TextMeshProUGUI _ExitButtonText;
    [Zenject.Inject(Id = "PvtExitButtonText")]
    public TextMeshProUGUI _PvtExitButtonText;
    [Zenject.Inject(Id = "RematchButtonText")]
    public TextMeshProUGUI _RematchButtonText;
    /// <summary>
    /// The coin-reward group spans the label, amount, black panel and coin image fields over the
    /// next few lines.
    /// </summary>
    [Zenject.Inject(Id = "WonCoinText")]
    public TextMeshProUGUI _WonCoinText;
    [Zenject.Inject(Id = "WonCoinAmount")]
    public TextMeshProUGUI _WonCoinAmount;
    [Zenject.Inject(Id = "WonBlackPanel")]
    public Image _WonBlackPanel;
    [Zenject.Inject(Id = "WonCoinImage")]
    public Image _WonCoinImage;
    /// <summary>
    /// There is one particle system per placement slot, named to match the slots above.
    /// </summary>
    [Zenject.Inject(Id = "PulseEffectWinner")]
    public ParticleSystem _PulseEffectWinner;
    [Zenject.Inject(Id = "PulseEffectSecond")]
    public ParticleSystem _PulseEffectSecond;
    [Zenject.Inject(Id = "PulseEffectThird")]
    public ParticleSystem _PulseEffectThird;
    [Zenject.Inject(Id = "PulseEffectFourth")]
    public ParticleSystem _PulseEffectFourth;
    [Zenject.Inject(Id = "CountDownTimer")]
    public RectTransform _CountDownTimer;
    [Zenject.Inject(Id = "CountDownTimerText")]
    public TextMeshProUGUI _CountDownTimerText;
    [Zenject.Inject(Id = "SharePanelHolderGameSummary")]
    public RectTransform _SharePanelHolder;
    [Zenject.Inject(Id = "WonTextContainer")]
    public RectTransform _WonTextContainer;

    #endregion
}
