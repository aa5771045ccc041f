/*
 * Runs the mode-selection screen as a router endpoint that registers with the LPUnidux router in
 * Start. Lifecycle calls dispatch show and hide actions for the mode screen and the in-game
 * header. The presenter object's visibility follows the store's Mode.show flag, which is re-read
 * whenever the header display state reports a change. Localization is reapplied on header or
 * banner changes. The reward-timer subscription starts as an empty disposable, and OnResume
 * restarts it from the presenter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaLio;
using MMRemote;
using UniRx;
using UnityEngine;
using Zenject;

public class ModeScreenInteractor : MonoBehaviour, INavigable {
    // Controller is resposible for handling client-side interaction with user.
    #region Navigable interface
    [Inject] private RLocalizationManager _LocalizationManager;
    private ModeScreenPresenter _Presenter;
    /// <summary>
    /// Subscription for the presenter's next-reward countdown text. It is replaced on each resume
    /// and disposed on destroy.
    /// </summary>
    private System.IDisposable _SetNextRewardTimer;


    public string EndPoint() {
        return "mode-selection";
    }

    public bool HistoryEnabled() {
        return true;
    }

    public bool IsFullscreenAndOpaque() {
        return false;
    }

    public void OnCreate(Dictionary<string, object> context) {
        Debug.Log("navigated to mode-screen");
        DispatchShowModeScreenAction();
        InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
    }

    public void OnResume(Dictionary<string, object> context) {
        // Disposes the previous timer before starting a new one, so two timers never update the
        // text at once.
        _SetNextRewardTimer.Dispose();
        DispatchShowModeScreenAction();
        InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
        _SetNextRewardTimer = _Presenter.SetNextRewardTimerText();
        // Records the mode screen as the current analytics source screen.
        AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_MODE;
    }

    void INavigable.OnDestroy(Dictionary<string, object> context) {
        DispatchHideModeScreenAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();
        _SetNextRewardTimer.Dispose();
    }

    /// <summary>
    /// The reward timer is not disposed here; OnResume disposes and recreates it.
    /// </summary>
    public void OnPause(bool safeToHide, Dictionary<string, object> context) {
        DispatchHideModeScreenAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();
    }

    /// <summary>
    /// Any caller of OnPrepare on this endpoint gets a NotSupportedException.
    /// </summary>
    public IEnumerator OnPrepare(Dictionary<string, object> context, Action<bool> onCompleteCallback) {
        throw new NotSupportedException();
    }

    bool INavigable.OnBackPressed(Dictionary<string, object> context) {
        // If the rule overlay is open, back closes only that overlay. Otherwise back opens the
        // are-you-sure prompt with the header and tint, and hides the header options.
        if(LPUnidux.LPStore.State.RuleState.Show){
            RuleScreenDisplayActions.DispatchHideRuleSceneAction();
        }else{
            InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
            InGameHeaderDisplayActions.DispatchShowInGameAreYouSureAction();
            InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
            InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
        }
        // The free and reward coin panels are hidden in both branches.
        InGameHeaderDisplayActions.DispatchHideFreeCoinPanelAction();
        InGameHeaderDisplayActions.DispatchHideRewardCoinPanelAction();
        return true;
    }
    #endregion
    void Start() {
        // Replaces null with an empty disposable, so the Dispose calls in OnResume and OnDestroy
        // have an object to act on.
        _SetNextRewardTimer = Disposable.Empty;
        _Presenter = GetComponentInChildren<ModeScreenPresenter>();
        LPUnidux.Router.RegisterEndpoint(this);
        // The screen starts hidden until the router creates or resumes it.
        DispatchHideModeScreenAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();
        // Visibility is re-read from Mode.show only when the header display state changes. Every
        // lifecycle method here follows its mode action with an in-game header action.
        LPUnidux.LPStore.Subject
            .Where(state => state.HeaderDisplayState.IsStateChanged)
            .Subscribe(state => {
                if(LPUnidux.LPStore.State.Mode.show) {
                    _Presenter.gameObject.SetActive(true);
                } else {
                    _Presenter.gameObject.SetActive(false);
                }
            });

        // Relocalizes on banner status changes and, below, on header changes.
        LPUnidux.LPStore.Subject
            .Where(state => state.LSTCBannerStatus.IsStateChanged)
            .Subscribe(state => {
                    _Presenter.Localize(_LocalizationManager.GetActiveLanguage());
            });

        LPUnidux.LPStore.Subject
            .Where(state => state.HeaderDisplayState.IsStateChanged)
            .Subscribe(state => {
                    _Presenter.Localize(_LocalizationManager.GetActiveLanguage());
            });
    }

    private void DispatchShowModeScreenAction() {
        var action = new ModeDisplayAction.Action();
        action.show = true;
        LPUnidux.LPStore.Dispatch(action);
    }

    private void DispatchHideModeScreenAction() {
        var action = new ModeDisplayAction.Action();
        action.show = false;
        LPUnidux.LPStore.Dispatch(action);
    }
}
