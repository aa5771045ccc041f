/// <summary>
/// Sets DisconnectionState.DisableAutoReconnect through ToggleReconnectionStatus.
/// DisableAutoReconnectStatus dispatches true and EnableAutoReconnectStatus dispatches false,
/// because the flag records that auto-reconnect is off.
/// </summary>
public static class DisconnectionUiStatus
{
    public static void DisableAutoReconnectStatus()
    {
        ToggleReconnectionStatus.Action action = new ToggleReconnectionStatus.Action();

        action.Status = true;

        LPUnidux.LPStore.Dispatch(action);
    }

    public static void EnableAutoReconnectStatus()
    {
        ToggleReconnectionStatus.Action action = new ToggleReconnectionStatus.Action();

        action.Status = false;

        LPUnidux.LPStore.Dispatch(action);
    }
}
