/*
 * Static helpers, each building one rematch action with the given value and dispatching it to
 * LPStore, whose reducers write the value into rematchState. Every helper except SetRematchState
 * goes through a reducer that marks rematchState changed. That change is what triggers
 * RematchSceneInteractor's subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using Unidux;
using static LPUnidux;

public static class RematchActionDispatcher
{
    public static void SetState(bool isRematch)
    {
        RematchStateDisplay.Action action = new RematchStateDisplay.Action();
        action.isRematch = isRematch;
        LPStore.Dispatch(action);
    }

    public static void ShowPanel()
    {
        RematchPanelDisplay.Action action = new RematchPanelDisplay.Action();
        action.show = true;
        LPStore.Dispatch(action);
    }

    public static void ShowRematchFound()
    {
        RematchMatchFound.Action action = new RematchMatchFound.Action();
        action.matchFound = true;
        LPStore.Dispatch(action);
    }

    public static void HideRematchFound()
    {
        RematchMatchFound.Action action = new RematchMatchFound.Action();
        action.matchFound = false;
        LPStore.Dispatch(action);
    }

    public static void HidePanel()
    {
        RematchPanelDisplay.Action action = new RematchPanelDisplay.Action();
        action.show = false;
        LPStore.Dispatch(action);
    }

    public static void WsCleanup(bool cleanup)
    {
        RematchWsCleanup.Action action = new RematchWsCleanup.Action();
        action.wsCleanup = cleanup;
        LPStore.Dispatch(action);
    }

    /// <summary>
    /// Its reducer does not mark the state changed, so subscribers filtered on IsStateChanged do
    /// not react to this call by itself.
    /// </summary>
    public static void SetRematchState(RematchState.states s)
    {
        RematchStateDisplayer.Action action = new RematchStateDisplayer.Action();
        action.state = s;
        LPStore.Dispatch(action);
    }
}
