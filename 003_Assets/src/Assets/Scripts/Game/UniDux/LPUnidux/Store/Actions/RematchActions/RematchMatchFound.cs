/*
 * Action and reducer that store the match-found flag in rematchState and mark it changed. The
 * rematch interactor calls RematchFoundHandler while the flag is true.
 */
using System;
using Unidux;

public class RematchMatchFound
{
    public class Action
    {
        public bool matchFound;
    }

    public class Reducer : ReducerBase<LPUIState, RematchMatchFound.Action>
    {
        public override LPUIState Reduce(LPUIState state, RematchMatchFound.Action action)
        {
            state.rematchState.matchFound = action.matchFound;
            state.rematchState.SetStateChanged(true);
            return state;
        }
    }
}
