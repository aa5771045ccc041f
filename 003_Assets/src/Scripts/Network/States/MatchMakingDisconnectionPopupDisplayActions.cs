/// <summary>
/// Show and Hide dispatch MatchMakingDisconnectionPopUpDisplay with Status set to true or false.
/// Unlike the disconnection, no-internet and session helpers, they leave the tint overlay alone.
/// </summary>
public static class MatchMakingDisconnectionPopupDisplayActions
{
    public static void Show()
    {
        MatchMakingDisconnectionPopUpDisplay.Action action = new MatchMakingDisconnectionPopUpDisplay.Action();
        action.Status = true;
        LPUnidux.LPStore.Dispatch(action);
    }

    public static void Hide()
    {
        MatchMakingDisconnectionPopUpDisplay.Action action = new MatchMakingDisconnectionPopUpDisplay.Action();
        action.Status = false;
        LPUnidux.LPStore.Dispatch(action);
    }
}
