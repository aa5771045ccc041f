/*
 * Declares three action and reducer pairs that write UI fields into the shared LPUIState:
 * matchmaker visibility and stage, the loading tint flag, and the completed match's bot flag and
 * url. Each reducer assigns onto its sub-state in place and returns the same object, and the first
 * two also mark their sub-state changed.
 */
using static LPUnidux;
using UnityEngine;
using Unidux;

public static class OnlineMatcmakingStateDisplay
{
    public class Action
    {
        public bool isShowing;
        /// <summary>
        /// If an action leaves this unset, the reducer writes NotShowing, whatever isShowing holds.
        /// </summary>
        public OnlineModeLoaderState.MatchMakerStates state = OnlineModeLoaderState.MatchMakerStates.NotShowing;
    }

    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.onlineModeLoaderState.matchMakerState = action.state;
            state.onlineModeLoaderState.isShowing = action.isShowing;
            state.onlineModeLoaderState.SetStateChanged(true);
            return state;
        }
    }
}

public static class LoadingSceneTintStateDisplay
{
    public class Action
    {
        public bool show;
    }

    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.LoadingSceneTint.show = action.show;
            state.LoadingSceneTint.SetStateChanged(true);
            return state;
        }
    }
}

public static class OnlineMatchmakingCompletedStateDisplay
{
    public class Action
    {
        public bool bot;
        /// <summary>
        /// An action built without a url copies an empty string rather than null.
        /// </summary>
        public string url = string.Empty;
    }

    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.OnlineModeMatchMakingCompletedState.bot = action.bot;
            state.OnlineModeMatchMakingCompletedState.url = action.url;
            return state;
        }
    }
}
