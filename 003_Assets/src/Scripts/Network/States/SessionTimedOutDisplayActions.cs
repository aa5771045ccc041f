/// <summary>
/// Shows or hides the session timed-out popup by dispatching SessionTimedOutDisplay with a Status
/// flag, then the matching tint-overlay action. The interactor's back handler uses the hide path.
/// </summary>
public static class SessionTimedOutDisplayActions
{
    public static void DispatchShowAction()
    {
        SessionTimedOutDisplay.Action action = new SessionTimedOutDisplay.Action();
        action.Status = true;
        LPUnidux.LPStore.Dispatch(action);
        DIsconnectionSceneTintActionDispatcher.DispatchShowTintOverlay();
    }

    public static void DispatchHideAction()
    {
        SessionTimedOutDisplay.Action action = new SessionTimedOutDisplay.Action();
        action.Status = false;
        LPUnidux.LPStore.Dispatch(action);
        DIsconnectionSceneTintActionDispatcher.DispatchHideTintOverlay();
    }
}
