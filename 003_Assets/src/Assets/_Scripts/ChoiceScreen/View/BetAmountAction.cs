/// <summary>
/// The bet of the match (kept negative: the amount taken from the wallet).
/// </summary>
public static class BetAmountAction
{
    public class Action
    {
        public long betAmount;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.BetState.betAmount = action.betAmount;
            state.BetState.SetStateChanged(true);
            return state;
        }
    }
}
