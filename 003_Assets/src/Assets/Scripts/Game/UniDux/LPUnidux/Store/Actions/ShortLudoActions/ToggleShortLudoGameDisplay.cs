/*
 * Action and reducer that copy Status into the short game display state's show flag. They mark
 * that state changed on every dispatch, including repeats of the same value.
 */
using System;
using Unidux;

public static class ToggleShortLudoGameDisplay
{
    public class Action
    {
        public bool Status;
    }

    public class Reducer : ReducerBase<LPUIState, ToggleShortLudoGameDisplay.Action>
    {
        public override LPUIState Reduce(LPUIState state, ToggleShortLudoGameDisplay.Action action)
        {
            state.ShortLudoExperienceEngineDisplayState.show = action.Status;
            state.ShortLudoExperienceEngineDisplayState.SetStateChanged(true);
            return state;
        }
    }
}
