/*
 * Defines the action and the reducer for the server-side messaging popup, which store a visibility
 * flag and a Time value together.
 */
using System;
using Unidux;

public static class ServerMessagingPopupDisplay
{
    public class Action
    {
        public bool Status;
        public long Time;
    }

    public class Reducer : ReducerBase<LPUIState, ServerMessagingPopupDisplay.Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.ServerSideMessaging.Show = action.Status;
            state.ServerSideMessaging.Time = action.Time;
            state.ServerSideMessaging.SetStateChanged(true);
            // Writes an error-level log line showing that the reducer ran, alongside the log lines
            // in the dispatch helper and in the interactor's handler.
            TeldaLio.MiviVo.Error("SSM STATE CHANGED");
            return state;
        }
    }
}
