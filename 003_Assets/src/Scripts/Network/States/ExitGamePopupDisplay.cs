/*
 * Defines the action and the reducer that set the exit-game popup flag.
 */
using System;
using Unidux;

public static class ExitGamePopupDisplay
{
    public class Action
    {
        public bool Status;
    }

    public class Reducer : ReducerBase<LPUIState, ExitGamePopupDisplay.Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.ExitGameStatus.show = action.Status;
            // Marking the slice changed lets IsStateChanged subscribers react, even when show
            // keeps its old value.
            state.ExitGameStatus.SetStateChanged(true);
            return state;
        }
    }
}
