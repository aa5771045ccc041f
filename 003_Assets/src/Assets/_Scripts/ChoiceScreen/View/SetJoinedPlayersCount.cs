/// <summary>
/// How many players have joined the private table.
/// </summary>
public static class SetJoinedPlayersCount
{
    public class Action
    {
        public int JoinedPlayersCount;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.Choice.JoinedPeopleCount = action.JoinedPlayersCount;
            state.Choice.SetStateChanged(true);
            return state;
        }
    }
}
