/*
 * Thin wrappers that each build a SetNetworkStates.Action with one fixed action type and the
 * caller's bool, then dispatch it to LPStore. SetNetworkStates.Reducer then writes the bool into
 * the matching field of state.Network, so callers pick a flag by method rather than by enum value.
 */
using System;
using UnityEngine;
using static LPUnidux;
using TeldaLio;

public static class GameNetworkActions
{

    public static void DispatchGameLoadingAction(bool status)
    {

        SetNetworkStates.Action action = new SetNetworkStates.Action();
        action.ActionType = SetNetworkStates.NetworkActionTypes.IS_GAME_SCENE_LOADING_ACTION;
        action.Status = status;
        LPStore.Dispatch(action);
    }


    public static void DispatchAutoReconnectAction(bool status)
    {
        SetNetworkStates.Action action = new SetNetworkStates.Action();
        action.ActionType = SetNetworkStates.NetworkActionTypes.IS_AUTO_RECONNECT;
        action.Status = status;
        LPStore.Dispatch(action);
    }

    public static void DispatchGameSceneActiveAction(bool status)
    {
        SetNetworkStates.Action action = new SetNetworkStates.Action();
        action.ActionType = SetNetworkStates.NetworkActionTypes.IS_GAME_SCENE_ACTIVE_ACTION;
        action.Status = status;
        LPStore.Dispatch(action);
    }

    /// <summary>
    /// The reducer maps IS_CREATING_ROOM_ACTION to state.Network.IsRoomCreated.
    /// </summary>
    public static void DispatchRoomCreatedAction(bool status)
    {
        SetNetworkStates.Action action = new SetNetworkStates.Action();
        action.ActionType = SetNetworkStates.NetworkActionTypes.IS_CREATING_ROOM_ACTION;
        action.Status = status;
        LPStore.Dispatch(action);
    }

    public static void DispatchReconnectAction(bool status)
    {
        // Logs the value before dispatching, so each reconnect flag change appears in the Unity
        // console.
        Debug.Log("DispatchReconnectAction: " + status);

        SetNetworkStates.Action action = new SetNetworkStates.Action();
        action.ActionType = SetNetworkStates.NetworkActionTypes.IS_RECONNECT;
        action.Status = status;
        LPStore.Dispatch(action);
    }

    /// <summary>
    /// WAS_RECONNECT is the one network type whose reducer case does not mark the state changed, so
    /// subscribers filtering on Network.IsStateChanged are not triggered by this dispatch alone.
    /// </summary>
    public static void DispatchLastReconnectionAction(bool status)
    {
        SetNetworkStates.Action action = new SetNetworkStates.Action();
        action.ActionType = SetNetworkStates.NetworkActionTypes.WAS_RECONNECT;
        action.Status = status;
        LPStore.Dispatch(action);
    }

    /// <summary>
    /// Writes IsDisposeLoading through the IS_DISPOSE_LOADING_ACTION type.
    /// </summary>
    public static void DispatchDisableReconnectionAction(bool status)
    {
        SetNetworkStates.Action action = new SetNetworkStates.Action();
        action.ActionType = SetNetworkStates.NetworkActionTypes.IS_DISPOSE_LOADING_ACTION;
        action.Status = status;
        LPStore.Dispatch(action);
    }
}
