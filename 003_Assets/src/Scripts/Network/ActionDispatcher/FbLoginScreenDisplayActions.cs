/*
 * Dispatches ShowFbLoginScreen actions to show or hide the Fb login screen, and the reducer writes
 * the flag to fbLoginSate.show and marks that slice changed.
 */
using System;
using TeldaLio;
using Unidux;
using UnityEngine;

public static class FbLoginScreenDisplayActions
{
    public static void DispatchShowFbloginScreenAction()
    {
        ShowFbLoginScreen.Action action = new ShowFbLoginScreen.Action();
        action.show = true;
        LPUnidux.LPStore.Dispatch(action);
    }

    public static void DispatchHideFbloginScreenAction()
    {
        ShowFbLoginScreen.Action action = new ShowFbLoginScreen.Action();
        action.show = false;
        LPUnidux.LPStore.Dispatch(action);
    }
}
