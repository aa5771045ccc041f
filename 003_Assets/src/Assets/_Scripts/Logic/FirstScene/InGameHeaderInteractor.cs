/*
 * Defines three Unidux reducers for the in-game header. Each action carries a DisplayStatus, and
 * its reducer writes it to one field of state.HeaderDisplayState: the header itself, its options
 * menu, or the are-you-sure panel. Each reducer then marks that sub-state as changed, so
 * subscribers filtering on IsStateChanged react. The state is changed in place and the same
 * instance is returned.
 */
using System;
using static LPUnidux;
using UniRx;
using UnityEngine;

public static class ToggleInGameHeaderDisplay
{
    public class Action
    {
        /// <summary>
        /// An action dispatched without setting Status hides its element, because the default is
        /// INACTIVE.
        /// </summary>
        public HeadersDisplayState.DisplayStatus Status = HeadersDisplayState.DisplayStatus.INACTIVE;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.HeaderDisplayState.InGameHeaderDisplayStatus = action.Status;
            // Without this flag, subscribers that filter on HeaderDisplayState.IsStateChanged
            // would skip the update.
            state.HeaderDisplayState.SetStateChanged(true);
            return state;
        }
    }
}

public static class ToggleInGameHeaderOptionsDisplay
{
    public class Action
    {
        public HeadersDisplayState.DisplayStatus Status = HeadersDisplayState.DisplayStatus.INACTIVE;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.HeaderDisplayState.InGameHeaderDisplayOptionsStatus = action.Status;
            state.HeaderDisplayState.SetStateChanged(true);
            return state;
        }
    }
}

public static class ToggleInGameAreYouSurePanelDisplay
{
    public class Action
    {
        public HeadersDisplayState.DisplayStatus Status = HeadersDisplayState.DisplayStatus.INACTIVE;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.HeaderDisplayState.InGameAreYouSurePanelDisplay = action.Status;
            state.HeaderDisplayState.SetStateChanged(true);
            return state;
        }
    }
}
