/// <summary>
/// Dispatches ExitGamePopupDisplay actions, and the reducer writes the flag to ExitGameStatus.show.
/// DisableExitGamePopup sends Status false and EnableExitGamePopup sends true.
/// </summary>
public static class ExitGamePopupStatus
{
    public static void DisableExitGamePopup()
    {
        ExitGamePopupDisplay.Action action = new ExitGamePopupDisplay.Action();

        action.Status = false;

        LPUnidux.LPStore.Dispatch(action);
    }

    public static void EnableExitGamePopup()
    {
        ExitGamePopupDisplay.Action action = new ExitGamePopupDisplay.Action();

        action.Status = true;

        LPUnidux.LPStore.Dispatch(action);
    }
}
