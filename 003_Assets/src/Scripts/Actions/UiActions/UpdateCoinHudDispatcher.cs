/*
 * Copies the action's coin value into CoinHudState and flags it changed; an Action with coinVal
 * unset stores 1, not 0.
 */
using Unidux;
using static LPUnidux;

public static class UpdateCoinHud
{
    public class Action
    {
        public long coinVal = 1;
    }

    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.CoinHudState.coinVal = action.coinVal;
            state.CoinHudState.SetStateChanged(true);
            return state;

        }

    }
}
