/// <summary>
/// The player setup picked in a choice popup (2, 3 or 4 players, create or join a private table).
/// </summary>
public static class SetPlayerSetupType
{
    public class Action
    {
        public PlayerSetTypeState.PlayerSetupType PlayerSetupType = PlayerSetTypeState.PlayerSetupType.NONE;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.PlayerSetupType.CurrentPlayerSetupType = action.PlayerSetupType;
            state.PlayerSetupType.SetStateChanged(true);
            return state;
        }
    }
}
