/// <summary>
/// Action and reducer pair that copies a click-threshold status into the mode state and flags that
/// state changed. A new action defaults to THRESHOLD_INACTIVE.
/// </summary>
public static class ToggleModeClickThreshold
{
    public class Action
    {
        public ModesState.ModeClickStatus Status = ModesState.ModeClickStatus.THRESHOLD_INACTIVE;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.Mode.ThresholdStatus = action.Status;
            state.Mode.SetStateChanged(true);
            return state;
        }
    }
}
