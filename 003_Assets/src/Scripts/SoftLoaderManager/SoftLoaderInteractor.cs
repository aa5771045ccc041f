using System.Collections.Generic;
using static LPUnidux;
using TeldaLio;
using UniRx;
using UnityEngine;

/// <summary>
/// Interactor which acts as a link between
/// Presentation layer and State in Unidux.
/// It also implements the INavigable interface
/// which allows it to be navigated to using the
/// Router framework.
/// </summary>
public partial class SoftLoaderInteractor : MonoBehaviour, INavigable {
    private SoftLoaderPresenter _Presenter;

    #region INavigable

    public string EndPoint()
    {
        return "soft-loader";
    }

    public bool HistoryEnabled()
    {
        return true;
    }

    public bool IsFullscreenAndOpaque()
    {
        return false;
    }

    /// <summary>
    /// Every lifecycle callback hides both the loader and the bar. Navigating to or away from this
    /// endpoint therefore never leaves it visible. Showing happens only through SoftLoaderActions
    /// dispatches.
    /// </summary>
    public void OnCreate(Dictionary<string, object> context)
    {
        SoftLoaderActions.DispatchHideSoftLoader();
        SoftLoaderActions.DispatchHideSoftLoaderLoadingBar();
    }

    public void OnResume(Dictionary<string, object> context)
    {
        SoftLoaderActions.DispatchHideSoftLoader();
        SoftLoaderActions.DispatchHideSoftLoaderLoadingBar();
    }

    void INavigable.OnDestroy(Dictionary<string, object> context)
    {
        SoftLoaderActions.DispatchHideSoftLoader();
        SoftLoaderActions.DispatchHideSoftLoaderLoadingBar();
    }

    public void OnPause(bool safeToHide, Dictionary<string, object> context)
    {
        SoftLoaderActions.DispatchHideSoftLoader();
        SoftLoaderActions.DispatchHideSoftLoaderLoadingBar();
    }

    #endregion INavigable

    private void Awake()
    {
        Router.RegisterEndpoint(this);
        // Hide the SoftLoader by default if opened
        SoftLoaderActions.DispatchHideSoftLoader();
        // Looked up once from the children. Both subscriptions below call into it on every change
        // of their slice.
        _Presenter = GetComponentInChildren<SoftLoaderPresenter>();        
        
        // Subscribe to states for branching code and rendering separately
        LPStore.Subject.Where(state => state.SoftLoaderState.IsStateChanged).Subscribe((state) =>
        {
            _Presenter.RenderSoftLoaderScreen();
        });

        LPStore.Subject.Where(state => state.SoftLoaderLoadingBarState.IsStateChanged).Subscribe((state) =>
        {
            _Presenter.RenderSoftLoaderLoadingBar();
        });
    }
}
