/// <summary>
/// Show and Hide dispatch FbDisconnectionPopUpDisplay with Status set to true or false. Unlike the
/// disconnection helpers, neither of them touches the tint overlay.
/// </summary>
public static class FbDisconnectionDisplayActions
{
    public static void Show()
    {
        FbDisconnectionPopUpDisplay.Action action = new FbDisconnectionPopUpDisplay.Action();
        action.Status = true;
        LPUnidux.LPStore.Dispatch(action);
    }

    public static void Hide()
    {
        FbDisconnectionPopUpDisplay.Action action = new FbDisconnectionPopUpDisplay.Action();
        action.Status = false;
        LPUnidux.LPStore.Dispatch(action);
    }
}
