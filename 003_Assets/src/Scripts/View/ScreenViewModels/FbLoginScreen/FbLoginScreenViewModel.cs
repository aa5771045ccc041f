/*
 * Holds the login screen's button, texts, progress bar image and container transforms, each filled
 * by Zenject from a binding with the matching type and string Id. Fields such as _LSTCTnCClick
 * take their object from the Id, here TnCClick, not from the field name.
 */
using UnityEngine.UI;
using Zenject;
using UnityEngine;
using TMPro;

public class FbLoginScreenViewModel : MonoBehaviour
{
    [Inject(Id = "FbLoginButton")]
    public Button _FbLoginButton;
    [Inject(Id = "LoginText")]
    public TextMeshProUGUI _LoginText;
    [Inject(Id = "TnCClick")]
    public Button _LSTCTnCClick;
    [Inject(Id = "PrivacyClick")]
    public Button _LSTCPrivacyClick;
    [Inject(Id = "LSTCIAcceptThese")]
    public TextMeshProUGUI _LSTCIAcceptThese;
    [Inject(Id = "ProgressBarPercent")]
    public Image _ProgressBarPercent;
    [Inject(Id = "ProgressBar")]
    public RectTransform _ProgressBar;
    [Inject(Id = "FbloginContainer")]
    public RectTransform _FbloginContainer;
    [Inject(Id = "TnCGameObject")]
    public RectTransform _TnCGameObject;
    [Inject(Id = "TextforFB")]
    public RectTransform _TextforFB;
    [Inject(Id = "DiwaliObjects")]
    public RectTransform _DiwaliObjects;
}
