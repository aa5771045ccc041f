/// <summary>
/// DispatchShowAction and DispatchHideAction send LSTCBannerDisplay with Status set to true or
/// false, and no tint overlay is toggled. RematchDisconnectionPopupDisplayActions.Show uses the
/// hide path.
/// </summary>
public static class LSTCBannerDisplayActions
{
    public static void DispatchShowAction()
    {
        LSTCBannerDisplay.Action action = new LSTCBannerDisplay.Action();

        action.Status = true;

        LPUnidux.LPStore.Dispatch(action);
    }

    public static void DispatchHideAction()
    {
        LSTCBannerDisplay.Action action = new LSTCBannerDisplay.Action();

        action.Status = false;

        LPUnidux.LPStore.Dispatch(action);
    }
}
