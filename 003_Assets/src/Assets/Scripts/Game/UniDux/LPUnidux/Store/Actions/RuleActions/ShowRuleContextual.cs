/*
 * Action and reducer that set the rule screen's visibility and mode selection together,
 * overwriting the selection on every dispatch. They mark RuleState changed, so the rule interactor
 * shows or hides its presenter.
 */
using System;
using Unidux;

public static class ShowRuleContextual
{
    public class Action
    {
        public bool Show;
        public ModesState.Modes CurrentMode = ModesState.Modes.NONE;
    }

    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.RuleState.CurrentModeSelection = action.CurrentMode;
            state.RuleState.Show = action.Show;
            state.RuleState.SetStateChanged(true);
            return state;
        }
    }
}
