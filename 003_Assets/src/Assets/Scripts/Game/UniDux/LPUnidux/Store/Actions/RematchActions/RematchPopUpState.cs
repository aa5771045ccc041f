/*
 * Action and reducer for the rematch panel's visibility. The show flag is copied into
 * rematchState, which is marked changed so the interactor activates or hides the presenter.
 */
using System;
using Unidux;

public class RematchPanelDisplay
{
    public class Action
    {
        public bool show;
    }

    public class Reducer : ReducerBase<LPUIState, RematchPanelDisplay.Action>
    {
        public override LPUIState Reduce(LPUIState state, RematchPanelDisplay.Action action)
        {
            state.rematchState.show = action.show;
            state.rematchState.SetStateChanged(true);
            return state;
        }
    }
}
