/*
 * Exposes one injected loading-bar panel, resolved by the Id TransparentPanelLoadingBar.
 */
using Zenject;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class SoftLoaderViewModel : MonoBehaviour
{
    [Inject(Id = "TransparentPanelLoadingBar")] public RectTransform _TransparentPanelLoadingBar;
}
