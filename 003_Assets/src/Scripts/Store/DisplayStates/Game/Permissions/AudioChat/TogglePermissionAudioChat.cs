/*
 * Action and reducer for the audio chat permission flag. The reducer copies Status into
 * AudioChatPermissionState.isEnabled and marks that slice changed on every dispatch, mutating and
 * returning the same state object.
 */
using System;
using static LPUnidux;
using Unidux;

public static class TogglePermissionAudioChat
{
    public class Action
    {
        public bool Status;

        public Action()
        {
        }
    }

    public class Reducer : ReducerBase<LPUIState, TogglePermissionAudioChat.Action>
    {
        public Reducer()
        {
        }

        public override LPUIState Reduce(LPUIState state, TogglePermissionAudioChat.Action action)
        {
            state.AudioChatPermissionState.isEnabled = action.Status;
            state.AudioChatPermissionState.SetStateChanged(true);
            return state;
        }
    }
}
