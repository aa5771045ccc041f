/// <summary>
/// Each helper dispatches NoInternetConnectionDisplay with Status set to true or false, then
/// dispatches the matching tint-overlay action, so the no-internet popup and the tint switch in
/// that order.
/// </summary>
public static class NoInternetConnectionDisplayActions
{
    public static void DispatchShowAction()
    {
        NoInternetConnectionDisplay.Action action = new NoInternetConnectionDisplay.Action();

        action.Status = true;

        LPUnidux.LPStore.Dispatch(action);
        DIsconnectionSceneTintActionDispatcher.DispatchShowTintOverlay();
    }

    public static void DispatchHideAction()
    {
        NoInternetConnectionDisplay.Action action = new NoInternetConnectionDisplay.Action();

        action.Status = false;

        LPUnidux.LPStore.Dispatch(action);
        DIsconnectionSceneTintActionDispatcher.DispatchHideTintOverlay();
    }
}
