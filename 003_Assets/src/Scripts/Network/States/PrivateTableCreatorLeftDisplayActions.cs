/// <summary>
/// Each helper dispatches PrivateTableCreatorLeftDisplay with Status set to true or false, then
/// toggles the tint overlay the same way, keeping the creator-left popup and its tint in step.
/// </summary>
public static class PrivateTableCreatorLeftDisplayActions
{
    public static void DispatchShowAction()
    {
        PrivateTableCreatorLeftDisplay.Action action = new PrivateTableCreatorLeftDisplay.Action();

        action.Status = true;

        LPUnidux.LPStore.Dispatch(action);
        DIsconnectionSceneTintActionDispatcher.DispatchShowTintOverlay();
    }

    public static void DispatchHideAction()
    {
        PrivateTableCreatorLeftDisplay.Action action = new PrivateTableCreatorLeftDisplay.Action();

        action.Status = false;

        LPUnidux.LPStore.Dispatch(action);
        DIsconnectionSceneTintActionDispatcher.DispatchHideTintOverlay();
    }
}
