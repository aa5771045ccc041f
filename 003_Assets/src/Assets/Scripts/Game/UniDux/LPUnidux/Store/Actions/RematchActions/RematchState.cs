/*
 * Action and reducer that copy the isRematch flag into rematchState and mark it changed. This
 * triggers every subscriber filtered on rematch-state changes.
 */
using System;
using Unidux;

public class RematchStateDisplay
{
    public class Action
    {
        public bool isRematch;
    }

    public class Reducer : ReducerBase<LPUIState, RematchStateDisplay.Action>
    {
        public override LPUIState Reduce(LPUIState state, RematchStateDisplay.Action action)
        {
            state.rematchState.isRematch = action.isRematch;
            state.rematchState.SetStateChanged(true);
            return state;
        }
    }
}
