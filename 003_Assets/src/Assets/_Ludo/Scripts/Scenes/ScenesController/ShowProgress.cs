using Unidux;

/// <summary>
/// The loading bar's progress: each action adds its share (the Bootstrap adds one per screen loaded, from the
/// bar's first 5%, up to 100%).
/// </summary>
public static class ShowProgress
{
    public class Action
    {
        public int ProgressPercent = 0;
    }

    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.Progress.ProgressBarPercentage = System.Math.Min(100, state.Progress.ProgressBarPercentage + action.ProgressPercent);
            state.Progress.SetStateChanged(true);
            return state;
        }
    }
}
