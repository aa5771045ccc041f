using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// The Bootstrap scene's view: its canvas, the loading bar and its percentage text, and the Diwali decorations
/// shown when CoMa says Diwali is on.
/// </summary>
public class BootstrapViewModel : MonoBehaviour
{
    [Inject(Id = "BootstrapCanvas")]
    public GameObject _Canvas;

    [Inject(Id = "BootstrapProgressBar")]
    public Image _ProgressBarPercent;

    [Inject(Id = "BootstrapProgressText")]
    public TextMeshProUGUI _ProgressText;

    [Inject(Id = "BootstrapDiwaliObjects")]
    public RectTransform _DiwaliObjects;
}
