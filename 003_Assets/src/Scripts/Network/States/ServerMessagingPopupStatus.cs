/// <summary>
/// Builds a ServerMessagingPopupDisplay action from the given visibility and time, logs at error
/// level, then dispatches it.
/// </summary>
public static class ServerMessagingPopupStatus
{
    public static void ShowServerMessagingPopup(bool state, long time)
    {
        ServerMessagingPopupDisplay.Action action = new ServerMessagingPopupDisplay.Action();

        action.Status = state;
        action.Time = time;
        TeldaLio.MiviVo.Error("SSM ACTION DISPATCHED");

        LPUnidux.LPStore.Dispatch(action);
    }
}
