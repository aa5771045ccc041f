/// <summary>
/// Two helpers that dispatch ToggleModeClickThreshold actions to the LPUnidux store, one setting
/// THRESHOLD_ACTIVE and the other THRESHOLD_INACTIVE, so subscribers to the mode state see the
/// change.
/// </summary>
public static class ModeClickThresholdActions
{
    public static void DispatchModeClickThresholdActive()
    {
        var action = new ToggleModeClickThreshold.Action();
        action.Status = ModesState.ModeClickStatus.THRESHOLD_ACTIVE;
        LPUnidux.LPStore.Dispatch(action);
    }

    public static void DispatchModeClickThresholdInActive()
    {
        var action = new ToggleModeClickThreshold.Action();
        action.Status = ModesState.ModeClickStatus.THRESHOLD_INACTIVE;
        LPUnidux.LPStore.Dispatch(action);
    }
}
