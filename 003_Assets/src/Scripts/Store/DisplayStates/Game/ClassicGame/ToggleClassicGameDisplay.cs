/*
 * Action and reducer for the classic game display flag. The reducer copies Status into
 * ClassicExperienceEngineDisplayState.show and marks that slice changed on every dispatch, even
 * when the value is unchanged.
 */
using System;
using static LPUnidux;
using Unidux;

public static class ToggleClassicGameDisplay
{
    public class Action
    {
        public bool Status;

        public Action()
        {
        }
    }

    public class Reducer : ReducerBase<LPUIState, ToggleClassicGameDisplay.Action>
    {
        public Reducer()
        {
        }

        public override LPUIState Reduce(LPUIState state, ToggleClassicGameDisplay.Action action)
        {

            state.ClassicExperienceEngineDisplayState.show = action.Status;
            state.ClassicExperienceEngineDisplayState.SetStateChanged(true);
            return state;
        }
    }
}
