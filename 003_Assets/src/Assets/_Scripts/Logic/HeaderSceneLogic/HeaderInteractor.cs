/*
 * Manages the top header. It has a reducer for HeaderDisplayStatus, static helpers that dispatch
 * show or hide and that navigate back or to the lobby, and the "header" endpoint. On every
 * lifecycle callback, the endpoint recomputes whether the header should show from the current mode
 * and choice. It forwards each HeaderDisplayState change to the child HeaderPresenter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static LPUnidux;
using TeldaLio;
using UniRx;
using UnityEngine;
using Zenject;

public static class ToggleHeaderDisplay
{
    public class Action
    {
        public HeadersDisplayState.DisplayStatus Status = HeadersDisplayState.DisplayStatus.INACTIVE;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.HeaderDisplayState.HeaderDisplayStatus = action.Status;
            state.HeaderDisplayState.SetStateChanged(true);
            return state;
        }
    }
}

public static class HeaderDisplayActions
{
    public static void DispatchHideHeaderSceneAction()
    {
        var action = new ToggleHeaderDisplay.Action();
        action.Status = HeadersDisplayState.DisplayStatus.INACTIVE;
        LPStore.Dispatch(action);
    }

    public static void DispatchShowHeaderSceneAction()
    {
        var action = new ToggleHeaderDisplay.Action();
        action.Status = HeadersDisplayState.DisplayStatus.ACTIVE;
        LPStore.Dispatch(action);
    }

}

public static class NavigateFromHeader
{
    public static void NavigateBack()
    {
        // "../" navigates relative to the current route. The lobby helper uses the absolute
        // "/new-choice-selection".
        LPUnidux.Router.NavigateTo("../", new Dictionary<string, object>());
    }

    public static void NavigateToLobby()
    {
        LPUnidux.Router.NavigateTo("/new-choice-selection", new Dictionary<string, object>());
    }
}

public class HeaderInteractor : MonoBehaviour, INavigable
{
    private HeaderPresenter _HeaderPresenter;
    /// <summary>
    /// Starts as Disposable.Empty, so the Dispose in Start is harmless on the first call.
    /// </summary>
    IDisposable _DisposableHeader = Disposable.Empty;


    public string EndPoint() { return "header"; }
    public bool HistoryEnabled() { return true; }
    public bool IsFullscreenAndOpaque() { return false; }

    public void OnCreate(Dictionary<string, object> context)
    {
        DisplayHeader();
    }

    public void OnResume(Dictionary<string, object> context)
    {
        DisplayHeader();
    }

    void INavigable.OnDestroy(Dictionary<string, object> context)
    {
        DisplayHeader();
    }

    public void OnPause(bool safeToHide, Dictionary<string, object> context)
    {
        DisplayHeader();
    }

    /// <summary>
    /// Visibility is recomputed before the press is consumed by returning true.
    /// </summary>
    public bool OnBackPressed(Dictionary<string, object> context)
    {
        DisplayHeader();
        return true;
    }

    public IEnumerator OnPrepare(Dictionary<string, object> context, Action<bool> onCompleteCallback) { yield break; }


    void Start()
    {
        // Disposing first keeps at most one header subscription in the field.
        _DisposableHeader.Dispose();

        _HeaderPresenter = GetComponentInChildren<HeaderPresenter>();

        LPUnidux.Router.RegisterEndpoint(this);

        DisplayHeader();

        // The in-game header reducers set the same HeaderDisplayState flag, so their dispatches
        // also reach HeaderHeaderStateChangeHandler here.
        _DisposableHeader = LPStore.Subject.Where(state => state.HeaderDisplayState.IsStateChanged).Subscribe(state =>
        {
            _HeaderPresenter.HeaderStateChangeHandler();

        });
    }

    void DisplayHeader()
    {
        // XOR: the header shows when exactly one of mode and choice is NONE. Mode CLASSIC with
        // choice NONE gives true ^ false, which is true, so it shows. When both are NONE or both
        // are set, it hides. Either dispatch marks HeaderDisplayState as changed and so triggers
        // the presenter.
        if (
            LPStore.State.Mode.CurrentMode == ModesState.Modes.NONE ^
            LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.NONE
        )
        {
            HeaderDisplayActions.DispatchShowHeaderSceneAction();
        }
        else
        {
            HeaderDisplayActions.DispatchHideHeaderSceneAction();
        }
    }
}
