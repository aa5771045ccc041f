/// <summary>
/// Whether the saved offline game is resumed.
/// </summary>
public static class SetShouldGameResume
{
    public class Action
    {
        public bool ShouldResume;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.GameResumeAndAutoPlayState.ShouldResume = action.ShouldResume;
            state.GameResumeAndAutoPlayState.SetStateChanged(true);
            return state;
        }
    }
}
