/// <summary>
/// Opens (true) or closes (false) one popup of the choice screen, as NewModeScreenPopup does for the mode screen.
/// </summary>
public static class ChoicePopup
{
    public static void ShowLocal(bool status)
    {
        LocalPopupDisplay.Action action = new LocalPopupDisplay.Action();
        action.Status = status ? ChoicePopupState.ChoicePopupStatus.ACTIVE : ChoicePopupState.ChoicePopupStatus.INACTIVE;
        LPUnidux.LPStore.Dispatch(action);
    }

    public static void ShowVsComputer(bool status)
    {
        VsComputerPopupDisplay.Action action = new VsComputerPopupDisplay.Action();
        action.Status = status ? ChoicePopupState.ChoicePopupStatus.ACTIVE : ChoicePopupState.ChoicePopupStatus.INACTIVE;
        LPUnidux.LPStore.Dispatch(action);
    }

    public static void ShowOnline(bool status)
    {
        OnlinePopupDisplay.Action action = new OnlinePopupDisplay.Action();
        action.Status = status ? ChoicePopupState.ChoicePopupStatus.ACTIVE : ChoicePopupState.ChoicePopupStatus.INACTIVE;
        LPUnidux.LPStore.Dispatch(action);
    }

    public static void ShowPrivate(bool status)
    {
        PrivatePopupDisplay.Action action = new PrivatePopupDisplay.Action();
        action.Status = status ? ChoicePopupState.ChoicePopupStatus.ACTIVE : ChoicePopupState.ChoicePopupStatus.INACTIVE;
        LPUnidux.LPStore.Dispatch(action);
    }

    public static void ShowPrivateEnterCode(bool status)
    {
        PrivateEnterCodePopupDisplay.Action action = new PrivateEnterCodePopupDisplay.Action();
        action.Status = status ? ChoicePopupState.ChoicePopupStatus.ACTIVE : ChoicePopupState.ChoicePopupStatus.INACTIVE;
        LPUnidux.LPStore.Dispatch(action);
    }

    public static void ShowResume(bool status)
    {
        ResumePopupDisplay.Action action = new ResumePopupDisplay.Action();
        action.Status = status ? ChoicePopupState.ChoicePopupStatus.ACTIVE : ChoicePopupState.ChoicePopupStatus.INACTIVE;
        LPUnidux.LPStore.Dispatch(action);
    }

    public static void ShowBetting(bool status)
    {
        BettingPopupDisplay.Action action = new BettingPopupDisplay.Action();
        action.Status = status ? ChoicePopupState.ChoicePopupStatus.ACTIVE : ChoicePopupState.ChoicePopupStatus.INACTIVE;
        LPUnidux.LPStore.Dispatch(action);
    }
}
