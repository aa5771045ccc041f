/*
 * Exposes the force-update popup's tint, banner, update button and header and body texts, each
 * injected by Zenject from the binding whose type and Id match the field.
 */
using UnityEngine.UI;
using Zenject;
using UnityEngine;
using TMPro;

public class ForceUpdateViewModel : MonoBehaviour
{
    [Inject(Id = "ForceUpdateTint")]
    public Image _UpdatePopupTint;

    [Inject(Id = "UpdatePopupBanner")]
    public Image _UpdatePopupBanner;

    [Inject(Id = "UpdateButton")]
    public Button _UpdateButton;

    [Inject(Id = "UpdateGameHeaderText")]
    public TextMeshProUGUI _UpdateGameHeaderText;

    [Inject(Id = "UpdateGameBodyText")]
    public TextMeshProUGUI _UpdateGameBodyText;
}
