/// <summary>
/// Shows or hides the disconnection overlay by dispatching DisconnectionDisplay with a Status flag,
/// then toggles the tint overlay the same way, so the overlay and its tint change together.
/// </summary>
public static class DisconnectionDisplayActions
{
    public static void DispatchShowDisconnectionAction()
    {
        DisconnectionDisplay.Action action = new DisconnectionDisplay.Action();
        action.Status = true;
        LPUnidux.LPStore.Dispatch(action);
        DIsconnectionSceneTintActionDispatcher.DispatchShowTintOverlay();
    }

    public static void DispatchHideDisconnectionAction()
    {
        DisconnectionDisplay.Action action = new DisconnectionDisplay.Action();
        action.Status = false;
        LPUnidux.LPStore.Dispatch(action);
        DIsconnectionSceneTintActionDispatcher.DispatchHideTintOverlay();
    }
}
