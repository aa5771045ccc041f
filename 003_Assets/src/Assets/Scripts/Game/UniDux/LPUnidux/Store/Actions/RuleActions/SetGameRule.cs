/*
 * Action and reducer that write the selected rule into Mode.CurrentRule and mark the Mode slice
 * changed. An action left unset writes NONE. Subscribers filtered on Mode changes, such as the
 * mode screen's, run again.
 */
using System;
using Unidux;

public static class SetGameRule
{
    public class Action
    {
        public ModesState.Modes SelectedRule = ModesState.Modes.NONE;
    }

    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.Mode.CurrentRule = action.SelectedRule;
            state.Mode.SetStateChanged(true);
            return state;
        }
    }
}
