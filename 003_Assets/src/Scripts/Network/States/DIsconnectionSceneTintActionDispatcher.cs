/// <summary>
/// Shows or hides the tint overlay by dispatching ToggleTintOverlayStatusForLoadingScene with
/// Status set to true or false. Several overlay helpers here call it right after dispatching their
/// own action.
/// </summary>
public static class DIsconnectionSceneTintActionDispatcher
{
    public static void DispatchShowTintOverlay()
    {
        ToggleTintOverlayStatusForLoadingScene.Action action = new ToggleTintOverlayStatusForLoadingScene.Action();

        action.Status = true;

        LPUnidux.LPStore.Dispatch(action);
    }

    public static void DispatchHideTintOverlay()
    {
        ToggleTintOverlayStatusForLoadingScene.Action action = new ToggleTintOverlayStatusForLoadingScene.Action();

        action.Status = false;

        LPUnidux.LPStore.Dispatch(action);
    }
}
