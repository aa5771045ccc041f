/*
 * Registers the in-game header as a router endpoint and bridges store changes to its
 * InGamePresenter. Router callbacks dispatch show or hide actions for the header scene, while
 * Start finds the presenter, starts its reward timer and subscribes to the store's Subject; each
 * subscription filters on one sub-state's IsStateChanged flag and calls one presenter handler.
 * Start must run before OnDestroy, since OnDestroy disposes the timer handle that Start assigns.
 * Nine subscriptions share the HeaderDisplayState flag, so any header action runs all their
 * handlers.
 */
using UnityEngine;
using static LPUnidux;
using TeldaLio;
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UniRx;
using Zenject;

public class InGameHeaderScreeninteractor : MonoBehaviour, INavigable
{
    /// <summary>
    /// Injected by Zenject; read only in the language subscription to get the active language code.
    /// </summary>
    [InjectAttribute]
    private RLocalizationManager _LocalisationManager;

    /// <summary>
    /// Found among the children in Start; every subscription handler calls into it.
    /// </summary>
    private InGamePresenter _InGamePresenter;

    /// <summary>
    /// Subscription handles; Start sets them all to Disposable.Empty and then replaces most of them
    /// with real subscriptions.
    /// </summary>
    private IDisposable _DisposableMenu;
    private IDisposable _DisposableOptions;
    private IDisposable _DisposableAreYouSure;

    private IDisposable _DisposableShowSession;
    private IDisposable _DisposableSound;

    private IDisposable _DisposableShowCoinHud;

    private IDisposable _DisposableFreeCoinPanel;
    private IDisposable _DisposableRewardCoinPanel;
    /// <summary>
    /// Handle returned by the presenter's reward timer setup, disposed in OnDestroy.
    /// </summary>
    private IDisposable _SetNextRewardTimer;

    /// <summary>
    /// Name under which this screen registers with the router.
    /// </summary>
    public string EndPoint() { return "in-game-header"; }

    public bool HistoryEnabled()
    {
        return true;
    }

    public bool IsFullscreenAndOpaque()
    {
        return false;
    }

    /// <summary>
    /// Creation and resume both request the header scene ACTIVE; pause, back and destroy request
    /// INACTIVE.
    /// </summary>
    public void OnCreate(Dictionary<string, object> context)
    {
        InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
    }

    public void OnResume(Dictionary<string, object> context)
    {
        InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
    }

    void INavigable.OnDestroy(Dictionary<string, object> context)
    {
        // Ends the reward timer before hiding; the field stays null until Start has run.
        _SetNextRewardTimer.Dispose();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
    }

    public void OnPause(bool safeToHide, Dictionary<string, object> context)
    {
        InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
    }

    bool INavigable.OnBackPressed(Dictionary<string, object> context)
    {
        InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
        return true;
    }

    /// <summary>
    /// Prepares nothing: the iterator ends at once and onCompleteCallback is not invoked here.
    /// </summary>
    public System.Collections.IEnumerator OnPrepare(Dictionary<string, object> context, System.Action<bool> onCompleteCallback)
    {
        yield break;
    }

    void Start()
    {
        // The chained assignment gives every handle Disposable.Empty, a no-op disposable, before
        // the real values below.
        _DisposableMenu = _DisposableOptions = _DisposableAreYouSure = _DisposableShowSession = _DisposableSound = 
            _DisposableShowCoinHud = _DisposableFreeCoinPanel = _DisposableRewardCoinPanel = _SetNextRewardTimer = UniRx.Disposable.Empty;

        LPUnidux.Router.RegisterEndpoint(this);
            
        // Startup forces the header, the are-you-sure panel and both abuse panels to hidden; the
        // abuse hides also reset the stored player fields.
        InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();
        InGameHeaderDisplayActions.DispatchHideAbuseReportAction();
        InGameHeaderDisplayActions.DispatchHideAbuseReportConfirmAction();

        // Without includeInactive, GetComponentInChildren searches only active objects; a null
        // result would make the next line throw.
        _InGamePresenter = GetComponentInChildren<InGamePresenter>();

        _SetNextRewardTimer = _InGamePresenter.SetNextRewardTimerText();

        // This and the next four subscriptions all watch HeaderDisplayState, so one header action
        // runs the menu, options, are-you-sure, free-coin and reward-coin handlers together.
        _DisposableMenu = LPUnidux.LPStore.Subject
            .Where(state => state.HeaderDisplayState.IsStateChanged)
            .Subscribe(state =>
            {
                _InGamePresenter.HeaderMenuStateHandler();
            });

        _DisposableOptions = LPUnidux.LPStore.Subject
            .Where(state => state.HeaderDisplayState.IsStateChanged)
            .Subscribe(state =>
            {
                _InGamePresenter.HeaderOptionsHandler();
            });

        _DisposableAreYouSure = LPUnidux.LPStore.Subject
            .Where(state => state.HeaderDisplayState.IsStateChanged)
            .Subscribe(state =>
            {
                _InGamePresenter.AreYouSurePanelHandler();
            });

        _DisposableFreeCoinPanel = LPUnidux.LPStore.Subject
            .Where(state => state.HeaderDisplayState.IsStateChanged)
            .Subscribe(state =>
            {
                _InGamePresenter.FreeCoinPanelHandler();
            });

        _DisposableRewardCoinPanel = LPUnidux.LPStore.Subject
            .Where(state => state.HeaderDisplayState.IsStateChanged)
            .Subscribe(state =>
            {
                _InGamePresenter.RewardCoinPanelHandler();
            });

        // Refreshes the session id text when QATestingSessionId writes to TestingState.
        _DisposableShowSession = LPUnidux.LPStore.Subject
            .Where(state => state.TestingState.IsStateChanged)
            .Subscribe(state =>
            {
                _InGamePresenter.ShowSessionId();
            });

        _DisposableShowCoinHud = LPUnidux.LPStore.Subject
            .Where(state => state.CoinHudState.IsStateChanged)
            .Subscribe(state =>
            {
                _InGamePresenter.ShowCoinHud();
            });


        _DisposableSound = LPUnidux.LPStore.Subject
            .Where(state => state.InGameSoundStatus.IsStateChanged)
            .Subscribe(state =>
            {
                _InGamePresenter.SoundStatusHandler();
            });

        // From here on, subscriptions are kept only in locals, so this class holds no handle to
        // dispose them.
        var disposableSoundSfx = LPUnidux.LPStore.Subject
            .Where(state => state.InGameSfxStatus.IsStateChanged)
            .Subscribe(state =>
            {
                _InGamePresenter.SfxStatusHandler();
            });


        // Takes the language from the localization manager rather than from
        // state.HeaderDisplayState.CurrentLanguage, and runs on every header change.
        var disposableStateHeaderLanguage = LPUnidux.LPStore.Subject
            .Where(state => state.HeaderDisplayState.IsStateChanged)
            .Subscribe(state =>
            {
                string currLang = _LocalisationManager.GetActiveLanguage();
                _InGamePresenter.Localize(currLang);
            });

        var disposableStateProfilePanelInfo = LPUnidux.LPStore.Subject
            .Where(state => state.HeaderDisplayState.IsStateChanged)
            .Subscribe(state =>
            {
                // Only an ACTIVE profile status reloads details; other HeaderDisplayState changes
                // are ignored here.
                if (state.HeaderDisplayState.ProfileInfoPanelDisplay == HeadersDisplayState.DisplayStatus.ACTIVE)
                {
                    _InGamePresenter.SetPlayerProfileDetails();
                }
            });

        // Abuse report and confirm each have their own sub-state flag, so they fire independently
        // of header changes.
        var disposableAbuse = LPUnidux.LPStore.Subject
          .Where(state => state.abuseReportSate.IsStateChanged)
          .Subscribe(state =>
          {
              _InGamePresenter.HandleReportAbuse();
          });

        var disposableAbuseConfirm = LPUnidux.LPStore.Subject
          .Where(state => state.abuseConfirmReportSate.IsStateChanged)
          .Subscribe(state =>
          {
              _InGamePresenter.HandleReportAbuseConfirm();
          });

        var disposablePopTint = LPUnidux.LPStore.Subject
          .Where(state => state.HeaderDisplayState.IsStateChanged)
          .Subscribe(state =>
          {
              _InGamePresenter.PopupTintDisplayHandler();
          });

        var disposableHeaderTint = LPUnidux.LPStore.Subject
          .Where(state => state.HeaderDisplayState.IsStateChanged)
          .Subscribe(state =>
          {
              _InGamePresenter.HeaderTintDisplayHandler();
          });


        var disposableShare = LPUnidux.LPStore.Subject
          .Where(state => state.sharePopupState.IsStateChanged)
          .Subscribe(state =>
          {
              // Passes the stored bool rather than letting the presenter read the state.
              _InGamePresenter.ConfigureSharePopup(state.sharePopupState.show);
          });
    }
}
