/*
 * Action and reducer for the web-socket cleanup flag. Setting it true makes the rematch interactor
 * clean up and then dispatch it back to false. Each dispatch marks rematchState changed.
 */
using System;
using Unidux;

public class RematchWsCleanup
{
    public class Action
    {
        public bool wsCleanup;
    }

    public class Reducer : ReducerBase<LPUIState, RematchWsCleanup.Action>
    {
        public override LPUIState Reduce(LPUIState state, RematchWsCleanup.Action action)
        {
            state.rematchState.wsCleanup = action.wsCleanup;
            state.rematchState.SetStateChanged(true);
            return state;
        }
    }
}
