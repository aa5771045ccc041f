/*
 * Records the profile info panel status in HeaderDisplayState.ProfileInfoPanelDisplay and flags
 * the change; the in-game header refreshes player profile details only when this status reads
 * ACTIVE.
 */
using static LPUnidux;
using Unidux;

public static class ProfilePanelDisplay
{
    public class Action
    {
        public HeadersDisplayState.DisplayStatus Status = HeadersDisplayState.DisplayStatus.INACTIVE;
    }

    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.HeaderDisplayState.ProfileInfoPanelDisplay = action.Status;
            state.HeaderDisplayState.SetStateChanged(true);
            return state;
        }
    }
}
