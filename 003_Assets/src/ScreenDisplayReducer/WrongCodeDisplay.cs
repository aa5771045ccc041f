/*
 * Reduce copies the action's Status into WrongCodeState.show and marks that sub-state changed, so
 * store subscribers that filter on IsStateChanged react.
 */
using Unidux;
using UniRx;

public static class WrongCodeDisplay
{
    public class Action
    {
        public bool Status;
    }

    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.WrongCodeState.show = action.Status;
            state.WrongCodeState.SetStateChanged(true);
            return state;
        }
    }
}
