/// <summary>
/// The state of the private table's join button (unclicked, clicked once, twice).
/// </summary>
public static class SetJoinButtonStatus
{
    public class Action
    {
        public ChoiceState.PrivateJoinButtonStatus Status;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.Choice.JoinStatus = action.Status;
            state.Choice.SetStateChanged(true);
            return state;
        }
    }
}
