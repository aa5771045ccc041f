/*
 * Controls the wrong-code popup. Registered with Router as the "wrongcode" endpoint, it dispatches
 * show or hide actions for WrongCodeState on navigation events, and a store subscription switches
 * this GameObject on or off to match that flag. A second subscription relocalizes the presenter
 * whenever the header display state changes.
 */
#define INTERACTOR_SUPPORTS_BACKPRESS

using System;
using System.Collections;
using System.Collections.Generic;
using TeldaLio;
using static LPUnidux;
using Unidux;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using UnityEngine.UI;
using UniRx;

public class WrongCodeScreenInteractor : MonoBehaviour, INavigable
{
    [Inject]
    private RLocalizationManager _LocalizationManager;
    private WrongCodeScreenPresenter _Presenter;
    private IDisposable _Disposable = UniRx.Disposable.Empty;


    public string EndPoint()
    {
        return "wrongcode";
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
    /// The popup is shown only while one of the four game experience engines is displayed;
    /// otherwise navigating here leaves it hidden. OnResume applies the same check.
    /// </summary>
    public void OnCreate(Dictionary<string, object> context)
    {
        if (LPStore.State.ClassicExperienceEngineDisplayState.show ||
            LPStore.State.CricketExperienceEngineDisplayState.show ||
            LPStore.State.TreasureExperienceEngineDisplayState.show ||
            LPStore.State.ShortLudoExperienceEngineDisplayState.show)
        {
            WrongCodeDisplayActions.DispatchShowWrongCodeAction();
        }
    }

    public void OnResume(Dictionary<string, object> context)
    {
        if (LPStore.State.ClassicExperienceEngineDisplayState.show ||
            LPStore.State.CricketExperienceEngineDisplayState.show ||
            LPStore.State.TreasureExperienceEngineDisplayState.show ||
            LPStore.State.ShortLudoExperienceEngineDisplayState.show)
        {
            WrongCodeDisplayActions.DispatchShowWrongCodeAction();
        }
    }

    /// <summary>
    /// Destroy, pause and back press all clear the flag, so the popup never outlives this screen
    /// being active in the router.
    /// </summary>
    void INavigable.OnDestroy(Dictionary<string, object> context)
    {
        WrongCodeDisplayActions.DispatchHideWrongCodeAction();
    }

    public void OnPause(bool safeToHide, Dictionary<string, object> context)
    {
        WrongCodeDisplayActions.DispatchHideWrongCodeAction();
    }

    public bool OnBackPressed(Dictionary<string, object> context)
    {
        WrongCodeDisplayActions.DispatchHideWrongCodeAction();
        return true;
    }

    public IEnumerator OnPrepare(Dictionary<string, object> context, Action<bool> onCompleteCallback)
    {
        yield break;
    }


    /// <summary>
    /// Finds the presenter, registers with Router, forces the popup hidden, and then subscribes.
    /// Any earlier subscription, initially the empty disposable, is disposed before being replaced.
    /// </summary>
    void Start()
    {
        _Presenter = GetComponentInChildren <WrongCodeScreenPresenter>();
        Router.RegisterEndpoint(this);
        
        WrongCodeDisplayActions.DispatchHideWrongCodeAction();

        _Disposable.Dispose();
        _Disposable = LPStore.Subject.Where(state => state.WrongCodeState.IsStateChanged)
            .Subscribe(state => 
            {
                // Reads LPStore.State rather than the emitted state. Deactivating the GameObject
                // does not end this subscription, which is what lets a later show reactivate it.
                if (LPStore.State.WrongCodeState.show)
                {
                    gameObject.SetActive(true);
                }
                else if (!LPStore.State.WrongCodeState.show)
                {
                    gameObject.SetActive(false);
                }
            });

        LPStore.Subject.Where(state => state.HeaderDisplayState.IsStateChanged)
            .Subscribe(state =>
            {
                // Relocalizes on every header change using the active language; _Presenter must
                // already have been found by the child lookup at the top of Start.
                string activeLanguage = _LocalizationManager.GetActiveLanguage();
                _Presenter.Localize(activeLanguage);
            });
    }
}
