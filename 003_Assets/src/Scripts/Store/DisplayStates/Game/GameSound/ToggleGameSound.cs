/*
 * Reducer for the in-game sound flag. It copies Status into InGameSoundStatus.show and marks that
 * slice changed, so change-filtered subscribers fire even when the value was already the same.
 */
using System;
using static LPUnidux;
using Unidux;

public static class ToggleGameSound
{
    public class Action
    {
        public bool Status;

        public Action()
        {
        }
    }

    public class Reducer : ReducerBase<LPUIState, ToggleGameSound.Action>
    {
        public Reducer()
        {
        }

        public override LPUIState Reduce(LPUIState state, ToggleGameSound.Action action)
        {
            state.InGameSoundStatus.show = action.Status;
            state.InGameSoundStatus.SetStateChanged(true);
            return state;
        }
    }
}
