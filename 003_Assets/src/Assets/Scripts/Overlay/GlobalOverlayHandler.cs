using static LPUnidux;

public static class GlobalOverlayHandler
{
    public static bool IsAnyOverlayActive()
    {
       if (RuleState.Show||(HeaderDisplayState.InGameAreYouSurePanelDisplay==PanelDisplayState.Show)||(HeaderDisplayState.PopUpTintPanelDisplay==PanelDisplayState.Show) ||(DisconnectionGenericOverlayState.show==true)||(LoadingSceneTint.show==true))
       {
           return true;
       }
        return false;
    }
}
