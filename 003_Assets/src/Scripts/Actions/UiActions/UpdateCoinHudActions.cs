/*
 * Dispatches an UpdateCoinHud action carrying the given coin value to the shared store.
 */
using static LPUnidux;

public static class CoinHudActions
{

    public static void UpdateCoin(long val)
    {
        var action = new UpdateCoinHud.Action
        {
            coinVal = val
        };

        LPUnidux.LPStore.Dispatch(action);
    }
}
