/*
 * Two helpers dispatch ShowFbLoginSceneBar actions with show set to true or false, and the reducer
 * copies that flag into fbLoginSate.showBar and marks the slice changed.
 */
using System;
using TeldaLio;
using Unidux;
using UnityEngine;

public static class FbLoginScreenBarDisplayActions
{
    public static void DispatchShowFbloginBarScreenAction()
    {
        ShowFbLoginSceneBar.Action action = new ShowFbLoginSceneBar.Action();
        action.show = true;
        LPUnidux.LPStore.Dispatch(action);
    }

    public static void DispatchHideFbloginBarScreenAction()
    {
        ShowFbLoginSceneBar.Action action = new ShowFbLoginSceneBar.Action();
        action.show = false;
        LPUnidux.LPStore.Dispatch(action);
    }
}
