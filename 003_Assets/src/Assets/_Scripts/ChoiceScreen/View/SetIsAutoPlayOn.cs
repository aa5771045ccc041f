/// <summary>
/// Whether the bot plays the player's turns.
/// </summary>
public static class SetIsAutoPlayOn
{
    public class Action
    {
        public bool IsAutoPlayOn;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.GameResumeAndAutoPlayState.IsAutoPlayOn = action.IsAutoPlayOn;
            state.GameResumeAndAutoPlayState.SetStateChanged(true);
            return state;
        }
    }
}
