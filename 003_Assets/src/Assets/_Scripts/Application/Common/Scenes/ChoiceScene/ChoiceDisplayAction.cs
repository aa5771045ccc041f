/// <summary>
/// Shows or hides the choice screen (the old choice screen's twin of NewChoiceDisplayAction).
/// </summary>
public static class ChoiceDisplayAction
{
    public class Action
    {
        public bool Show;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.Choice.show = action.Show;
            state.Choice.SetStateChanged(true);
            return state;
        }
    }
}
