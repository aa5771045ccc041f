using System;
using TeldaLio;
using Unidux;
using UnityEngine;

public static class FbLoginScreenDisplayActions
{
    public static void DispatchShowFbloginScreneAction()
    {
        ShowFbLoginScreen.Action action = new ShowFbLoginScreen.Action();
        action.show = true;
        LPUnidux.LPStore.Dispatch(action);
    }

    public static void DispatchHideFbloginScreneAction()
    {
        ShowFbLoginScreen.Action action = new ShowFbLoginScreen.Action();
        action.show = false;
        LPUnidux.LPStore.Dispatch(action);
    }
}
