/*
 * Defines the action and the reducer for the reconnection timeout banner flag.
 */
using System;
using Unidux;

public static class ReconnectionTimeoutBannerDisplay
{
    public class Action
    {
        public bool Status;
    }

    public class Reducer : ReducerBase<LPUIState, ReconnectionTimeoutBannerDisplay.Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.reconnectionTimeoutBannerState.show = action.Status;
            // Marking the slice changed triggers the interactor's subscription to
            // ReconnectionPopupBannerDisplayHandler.
            state.reconnectionTimeoutBannerState.SetStateChanged(true);
            return state;
        }
    }
}
