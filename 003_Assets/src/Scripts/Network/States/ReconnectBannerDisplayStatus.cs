/// <summary>
/// Toggles the reconnection timeout banner through ReconnectionTimeoutBannerDisplay, whose reducer
/// stores the flag in reconnectionTimeoutBannerState.show. DisableReconnectBanner dispatches false
/// and EnableReconnectBanner dispatches true.
/// </summary>
public static class ReconnectBannerDisplayStatus
{
    public static void DisableReconnectBanner()
    {
        ReconnectionTimeoutBannerDisplay.Action action = new ReconnectionTimeoutBannerDisplay.Action();

        action.Status = false;

        LPUnidux.LPStore.Dispatch(action);
    }

    public static void EnableReconnectBanner()
    {
        ReconnectionTimeoutBannerDisplay.Action action = new ReconnectionTimeoutBannerDisplay.Action();

        action.Status = true;

        LPUnidux.LPStore.Dispatch(action);
    }
}
