/// <summary>
/// Action and reducer that set the mode screen's show flag in the store and mark the mode state
/// changed, so subscribers react to it.
/// </summary>
public static class ModeDisplayAction
    {

        public class Action
        {
            public bool show;
        }
        public class Reducer : Unidux.ReducerBase<LPUIState, Action>
        {
            public override LPUIState Reduce(LPUIState state, Action action)
            {
                state.Mode.show=action.show;
                state.Mode.SetStateChanged(true);
                return state;
            }
        }
    }
