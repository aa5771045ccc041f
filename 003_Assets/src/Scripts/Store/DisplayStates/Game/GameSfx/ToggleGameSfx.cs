/*
 * Reducer for the in-game sound-effect flag. It stores Status in InGameSfxStatus.active and
 * persists the inverse under "sfx_mute_state", so turning effects on (true) saves false. It then
 * marks the slice changed.
 */
using System;
using static LPUnidux;
using TeldaLio;
using MMStore;
using Unidux;

public static class ToggleGameSfx
{
    public class Action
    {
        public bool Status;

        public Action()
        {
        }
    }

    public class Reducer : ReducerBase<LPUIState, ToggleGameSfx.Action>
    {
        public Reducer()
        {
        }

        public override LPUIState Reduce(LPUIState state, ToggleGameSfx.Action action)
        {
            state.InGameSfxStatus.active = action.Status;
            PersistentDB.getInstance().Set<bool>("sfx_mute_state", !state.InGameSfxStatus.active);
            state.InGameSfxStatus.SetStateChanged(true);
            return state;
        }
    }
}
