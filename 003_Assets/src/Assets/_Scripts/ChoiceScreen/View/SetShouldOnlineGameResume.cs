/// <summary>
/// Whether the online game is resumed.
/// </summary>
public static class SetShouldOnlineGameResume
{
    public class Action
    {
        public bool ShouldOnlineResume;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.GameResumeAndAutoPlayState.ShouldOnlineResume = action.ShouldOnlineResume;
            state.GameResumeAndAutoPlayState.SetStateChanged(true);
            return state;
        }
    }
}
