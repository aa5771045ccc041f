/// <summary>
/// Dispatches PrivateTableFullDisplay with Status set to true or false, then shows or hides the
/// tint overlay to match, so the table-full popup and its tint switch together.
/// </summary>
public static class PrivateTableFullDisplayActions
{
    public static void DispatchShowAction()
    {
        PrivateTableFullDisplay.Action action = new PrivateTableFullDisplay.Action();

        action.Status = true;

        LPUnidux.LPStore.Dispatch(action);
        DIsconnectionSceneTintActionDispatcher.DispatchShowTintOverlay();
    }

    public static void DispatchHideAction()
    {
        PrivateTableFullDisplay.Action action = new PrivateTableFullDisplay.Action();

        action.Status = false;
        LPUnidux.LPStore.Dispatch(action);
        DIsconnectionSceneTintActionDispatcher.DispatchHideTintOverlay();
    }
}
