/*
 * Defines the action and the reducer for the auto-reconnect flag on DisconnectionState.
 */
using System;
using Unidux;

public static class ToggleReconnectionStatus
{
    public class Action
    {
        public bool Status;
    }

    public class Reducer : ReducerBase<LPUIState, ToggleReconnectionStatus.Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.DisconnectionState.DisableAutoReconnect = action.Status;
            // Marks the whole disconnection slice changed, so the interactor's
            // DisconnectionStateChangeHandler runs here too.
            state.DisconnectionState.SetStateChanged(true);
            return state;
        }
    }
}
