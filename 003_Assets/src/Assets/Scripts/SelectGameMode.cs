/// <summary>
/// Action and reducer that store the selected game mode as CurrentMode, which NavigateFromMode
/// switches on. An unset action selects NONE.
/// </summary>
public static class SetGameMode
{
    public class Action
    {
        public ModesState.Modes SelectedMode = ModesState.Modes.NONE;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.Mode.CurrentMode = action.SelectedMode;
            state.Mode.SetStateChanged(true);
            return state;
        }
    }
}
