/// <summary>
/// Records whether the web socket is active. The enabled helper dispatches WebSocketStatusUpdate
/// with Status true and the disabled helper with Status false.
/// </summary>
public static class WebSocketStatus
{
    public static void SetWebSocketstatusEnabled()
    {
        WebSocketStatusUpdate.Action action = new WebSocketStatusUpdate.Action();

        action.Status = true;

        LPUnidux.LPStore.Dispatch(action);
    }

    public static void SetWebSocketstatusDisabled()
    {
        WebSocketStatusUpdate.Action action = new WebSocketStatusUpdate.Action();

        action.Status = false;

        LPUnidux.LPStore.Dispatch(action);
    }
}
