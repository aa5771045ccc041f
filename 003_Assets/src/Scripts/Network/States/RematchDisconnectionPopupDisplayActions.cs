/// <summary>
/// Show first hides the disconnection overlay and its tint, then raises the rematch popup, then
/// hides the LSTC banner. Hide clears only the rematch flag.
/// </summary>
public static class RematchDisconnectionPopupDisplayActions
{
    public static void Show()
    {
        DisconnectionDisplayActions.DispatchHideDisconnectionAction();
        RematchDisconnectionPopUpDisplay.Action action = new RematchDisconnectionPopUpDisplay.Action();
        action.Status = true;
        LPUnidux.LPStore.Dispatch(action);
        LSTCBannerDisplayActions.DispatchHideAction();
    }

    public static void Hide()
    {
        RematchDisconnectionPopUpDisplay.Action action = new RematchDisconnectionPopUpDisplay.Action();
        action.Status = false;
        LPUnidux.LPStore.Dispatch(action);
    }
}
