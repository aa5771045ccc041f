/// <summary>
/// The private table code typed to join a table.
/// </summary>
public static class SetRoomCode
{
    public class Action
    {
        public string RoomCode = string.Empty;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.Choice.RoomCode = action.RoomCode;
            state.Choice.SetStateChanged(true);
            return state;
        }
    }
}
