/// <summary>
/// The choice picked on the choice screen (local, vs computer, online, private).
/// </summary>
public static class SetGameChoice
{
    public class Action
    {
        public ChoiceState.Choices SelectedChoice = ChoiceState.Choices.NONE;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.Choice.CurrentChoice = action.SelectedChoice;
            state.Choice.SetStateChanged(true);
            return state;
        }
    }
}
