/*
 * Action and reducer that set rematchState.currentState. Unlike the other rematch reducers, it
 * does not mark the state changed, so IsStateChanged filters do not fire for it alone.
 */
using System;
using Unidux;

public class RematchStateDisplayer
{
    public class Action
    {
        public RematchState.states state;
    }

    public class Reducer : ReducerBase<LPUIState, RematchStateDisplayer.Action>
    {
        public override LPUIState Reduce(LPUIState state, RematchStateDisplayer.Action action)
        {
            state.rematchState.currentState = action.state;
            return state;
        }
    }
}
