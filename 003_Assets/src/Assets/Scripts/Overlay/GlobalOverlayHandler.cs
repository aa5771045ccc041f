/*
 * Returns true when any of five global state flags is on: the rule panel, the are-you-sure panel,
 * the popup tint, the disconnection overlay or the loading tint.
 */
using static LPUnidux;

public static class GlobalOverlayHandler
{
    public static bool IsAnyOverlayActive()
    {
       if (State.RuleState.Show||(State.HeaderDisplayState.InGameAreYouSurePanelDisplay==HeadersDisplayState.DisplayStatus.ACTIVE)||(State.HeaderDisplayState.PopUpTintPanelDisplay==HeadersDisplayState.DisplayStatus.ACTIVE) ||(State.DisconnectionGenericOverlayState.show==true)||(State.LoadingSceneTint.show==true))
       {
           return true;
       }
        return false;
    }
}
