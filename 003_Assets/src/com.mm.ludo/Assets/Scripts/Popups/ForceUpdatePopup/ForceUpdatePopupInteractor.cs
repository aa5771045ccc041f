/*
 * Hosts the "force-update-popup" route and renders it from store state. OnCreate and OnResume
 * capture an update callback from the navigation context when present, then dispatch
 * ShowForceUpdatePopup with the whole context. The reducer marks the ForceUpdatePopup slice
 * changed, and the Start subscription passes that slice to the child presenter along with a
 * callback that invokes the captured Action. OnResume also needs Start to have run first, since it
 * uses the presenter found there.
 */
using System;
using System.Collections.Generic;
using static LPUnidux;
using TeldaLio;
using MMStore;
using UniRx;
using UnityEngine;
using Zenject;

public class ForceUpdatePopupInteractor : MonoBehaviour,INavigable
{
    private ForceUpdatePopupPresenter _ForceUpdatePopupPresenter;
    [Inject]
    private RLocalizationManager _LocalizationManager;

    public const string ENDPOINT = "force-update-popup";

    /// <summary>
    /// Set only when the context holds "should-force-update"; otherwise it keeps the value from an
    /// earlier create or resume. The as-cast yields null when the stored value is not an Action.
    /// </summary>
    private Action _onForceUpdate;

    public string EndPoint()
    {
        return ENDPOINT;
    }

    public bool HistoryEnabled()
    {
        return true;
    }

    public bool IsFullscreenAndOpaque()
    {
        return true;
    }

    bool INavigable.OnBackPressed(Dictionary<string, object> context)
    {
        return true;
    }

    public void OnCreate(Dictionary<string, object> context)
    {
        if (context.ContainsKey("should-force-update"))
        {
            _onForceUpdate = context["on-force-update"] as Action;
        }

        MiviVo.Error("ON CREATE FORCE UPDATE");
        ShowForceUpdatePopup.Action action = new ShowForceUpdatePopup.Action();
        action.ForceUpdatePopupData = context;
        LPStore.Dispatch(action);
    }

    void INavigable.OnDestroy(Dictionary<string, object> context)
    {
        
    }

    void INavigable.OnPause(bool safeToHide, Dictionary<string, object> context)
    {

    }

    public void OnResume(Dictionary<string, object> context)
    {
        if (context.ContainsKey("should-force-update"))
        {
            _onForceUpdate = context["on-force-update"] as Action;
        }

        _ForceUpdatePopupPresenter.gameObject.SetActive(true);
        MiviVo.Error("ON RESUME FORCE UPDATE");
        ShowForceUpdatePopup.Action action = new ShowForceUpdatePopup.Action();
        action.ForceUpdatePopupData = context;
        LPStore.Dispatch(action);
    }

    void Awake()
    {
        Router.RegisterEndpoint(this);
    }

    void OnDestroy()
    {
        Router.UnregisterEndpoint(this);
    }

    private void Start()
    {
        Router.RegisterEndpoint(this);

        _ForceUpdatePopupPresenter = GetComponentInChildren<ForceUpdatePopupPresenter>();

        LPStore.Subject
            .Where<LPUIState>
            (
                (LPUIState state) => {
                                        return state.ForceUpdatePopup.IsStateChanged;
                                    }
            )
            .Subscribe((LPUIState state) => {

                MiviVo.Error("FORCE UPDATE RENDER CALLED");
                // The lambda reads _onForceUpdate when the presenter invokes it, not when
                // rendering, so a callback captured by a later OnResume is the one that runs.
                _ForceUpdatePopupPresenter.RenderForceUpdatePopup(state.ForceUpdatePopup, () => 
                {
                    _onForceUpdate();
                });
            })
            .AddTo(this);

        
    }
}
