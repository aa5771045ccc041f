/// <summary>
/// Shows or hides the insufficient popup by dispatching InsufficientDisplay with a Status flag.
/// Each helper then dispatches the matching tint-overlay action, so the popup and the tint switch
/// in that order.
/// </summary>
public static class InsufficientDisplayActions
{
    public static void DispatchShowAction()
    {
        InsufficientDisplay.Action action = new InsufficientDisplay.Action();

        action.Status = true;

        LPUnidux.LPStore.Dispatch(action);
        DIsconnectionSceneTintActionDispatcher.DispatchShowTintOverlay();
    }

    public static void DispatchHideAction()
    {
        InsufficientDisplay.Action action = new InsufficientDisplay.Action();

        action.Status = false;
        LPUnidux.LPStore.Dispatch(action);
        DIsconnectionSceneTintActionDispatcher.DispatchHideTintOverlay();
    }
}
