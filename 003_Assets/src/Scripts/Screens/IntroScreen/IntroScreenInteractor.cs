/*
 * Registers the intro screen with the router and drives its IntroScreenPresenter: router callbacks
 * dispatch show or hide intro actions, and Start subscribes to introState changes so the
 * presenter's ShowIntro runs on each flagged update. Start also sets up the presenter's Diwali
 * items once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static LPUnidux;
using TeldaLio;
using UniRx;
using UnityEngine;
using Zenject;

public class IntroScreenInteractor : MonoBehaviour, INavigable
{
    private IntroScreenPresenter _IntroScreen;

    [InjectAttribute]
    private RLocalizationManager _LocalizationManager;

    public string EndPoint() { return "Intro"; }

    public bool HistoryEnabled() {
        return true;
    }

    public bool IsFullscreenAndOpaque() {
        return false;
    }

    public void OnCreate(Dictionary<string, object> context)
    {
        IntroSceneDisplayAction.DispatchShowIntroSceneAction();
    }

    /// <summary>
    /// Resuming also resets the matchmaking state through LoadingScreenOnlineModeActions.
    /// </summary>
    public void OnResume(Dictionary<string, object> context) {
        IntroSceneDisplayAction.DispatchShowIntroSceneAction();
        LoadingScreenOnlineModeActions.ResetMatchMakingInState();
    }

    void INavigable.OnDestroy(Dictionary<string, object> context)
    {
        IntroSceneDisplayAction.DispatchHideIntroSceneAction();
    }

    public void OnPause(bool safeToHide, Dictionary<string, object> context)
    {
        // Pausing disposes the presenter before dispatching the hide.
        _IntroScreen.Dispose();
        IntroSceneDisplayAction.DispatchHideIntroSceneAction();
    }

    /// <summary>
    /// This public overload serves calls made through the class type; calls through INavigable go
    /// to the explicit implementation below. Both return true.
    /// </summary>
    public bool OnBackPressed(Dictionary<string, object> context) {
        return true;
    }

    public System.Collections.IEnumerator OnPrepare(Dictionary<string, object> context, System.Action<bool> onCompleteCallback)
    {
        yield break;
    }

    bool INavigable.OnBackPressed(Dictionary<string, object> context)
    {
        return true;
    }

    void Start() {
        LPUnidux.Router.RegisterEndpoint(this);
        // Passing true includes inactive children, so the presenter is found even if its object
        // starts disabled.
        _IntroScreen = GetComponentInChildren<IntroScreenPresenter>(true);
        IntroSceneDisplayAction.DispatchHideIntroSceneAction();

        var disposableState = LPUnidux.LPStore.Subject
            .Where(state => state.introState.IsStateChanged)
            .Subscribe(state =>
            {
                _IntroScreen.ShowIntro();
            });

        _IntroScreen.SetDiwaliItems();
    }
}
