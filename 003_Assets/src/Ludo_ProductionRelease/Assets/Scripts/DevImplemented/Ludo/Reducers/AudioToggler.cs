/*
 * Updates the audio-chat part of LPUIState through Unidux actions and reducers, and provides
 * helpers that build those actions and dispatch them to LPUnidux.LPStore. One action sets
 * visibility and the lingered end-call flag. The other records one player's call status. Both
 * reducers change the state they are given and return that same instance.
 */
using Fabric;
using Fabric.Answers;
using System;
using System.Runtime.CompilerServices;
using Unidux;


    public static class AudioChatToggler
    {
        public class Action
        {
            public bool show;

            public bool lingered_end_Call;

        }

        public class Reducer : ReducerBase<LPUIState, AudioChatToggler.Action>
        {

            public override LPUIState Reduce(LPUIState state, Action action)
            {
            state.AudioChatState.Show = action.show;
            state.AudioChatState.lingered_end_call = action.lingered_end_Call;
            // Only this reducer marks the audio-chat state as changed; a player-status update
            // leaves the flag untouched.
            state.AudioChatState.SetStateChanged(true);
            return state;
            }
        }

    }

    public static class PlayerAudioChatStatus
    {
        public class Action
        {
            public int playerID;

            public CallStatus callstatus;

        }

        public class Reducer : ReducerBase<LPUIState, PlayerAudioChatStatus.Action>
        {

            public override LPUIState Reduce(LPUIState state, Action action)
            {
            // Stores the status under playerID, replacing any earlier value for that player.
            state.AudioChatState.playerAudioState[action.playerID] = action.callstatus;
            return state;
            }
        }

    }

    public static class AudioActionDispatcher
    {
        public static void ShowAudioChatItems()
        {
            AudioChatToggler.Action action = new AudioChatToggler.Action();

            // lingered_end_Call keeps its default of false.
            action.show = true;

            LPUnidux.LPStore.Dispatch(action);
        }

        public static void HideAudioChatItems()
        {
            AudioChatToggler.Action action = new AudioChatToggler.Action();

            action.show = false;
            action.lingered_end_Call = false;
            LPUnidux.LPStore.Dispatch(action);
        }

        public static void HideAudioChatItemsForGameSummary()
        {
            AudioChatToggler.Action action = new AudioChatToggler.Action();

            action.show = false;
            // This matches HideAudioChatItems except that the lingered flag is true; it is the
            // only dispatcher that sets it.
            action.lingered_end_Call = true;
            LPUnidux.LPStore.Dispatch(action);
        }

        public static void SetPlayerStatus(int playerID, CallStatus callstatus)
        {
            PlayerAudioChatStatus.Action action = new PlayerAudioChatStatus.Action();

            action.callstatus = callstatus;
            action.playerID = playerID;

            LPUnidux.LPStore.Dispatch(action);
        }

    }
