/// <summary>
/// The code of the private table this player created.
/// </summary>
public static class SetCreatedRoomCode
{
    public class Action
    {
        public string CreatedRoomCode = string.Empty;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.Choice.CreatedRoomCode = action.CreatedRoomCode;
            state.Choice.SetStateChanged(true);
            return state;
        }
    }
}
