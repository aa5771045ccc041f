/*
 * Shows or hides the soft-loading screen and its loading bar from two separate LPStore states.
 * Before that, Awake fits the canvas scaler to the screen's aspect ratio using the 0.57 threshold
 * the other popups use.
 */
using static LPUnidux;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class SoftLoaderPresenter : MonoBehaviour
{
    [Inject]
    private SoftLoaderViewModel _ViewModel;

    [Inject(Id = "SoftLoadingCanvasScalar")]
    private CanvasScaler _scalar;

    public void Awake()
    {
        #region Setting Canvas Match
        float width = Screen.width;
        float height = Screen.height;
        float aspectRatio = width / height;

        if (aspectRatio >= 0.57f)
            _scalar.matchWidthOrHeight = 1f;
        else if (aspectRatio <= 0.57f)
            _scalar.matchWidthOrHeight = 0f;
        #endregion
    }

    public void RenderSoftLoaderScreen()
    {
        var isResourcesLoaded = LPStore.State.SoftLoaderState.isShowing;

        // Toggles this presenter's own GameObject rather than a panel inside the view model.
        this.gameObject.SetActive(isResourcesLoaded);
    }

    public void RenderSoftLoaderLoadingBar()
    {
        var isResourceLoading = LPStore.State.SoftLoaderLoadingBarState.isShowing;

        _ViewModel._TransparentPanelLoadingBar.gameObject.SetActive(isResourceLoading);
    }
}
