/// <summary>
/// Show and Hide dispatch OnlineGameResumeDisplay with Status set to true or false, and neither of
/// them changes the tint overlay.
/// </summary>
public static class OnlineGameResumeDisplayActions
{
    public static void Show()
    {
        OnlineGameResumeDisplay.Action action = new OnlineGameResumeDisplay.Action();
        action.Status = true;
        LPUnidux.LPStore.Dispatch(action);
    }

    public static void Hide()
    {
        OnlineGameResumeDisplay.Action action = new OnlineGameResumeDisplay.Action();
        action.Status = false;
        LPUnidux.LPStore.Dispatch(action);
    }
}
