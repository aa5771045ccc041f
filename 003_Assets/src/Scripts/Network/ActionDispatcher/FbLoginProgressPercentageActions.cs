/*
 * Wraps a progress value in a SetBarPercentageForFbLogin action and dispatches it, so the reducer
 * stores it as the Fb login bar percentage.
 */
using System;
using TeldaLio;
using Unidux;
using UnityEngine;

public static class FbLoginProgressPercentageActions
{
    public static void SetFbLoginProgressPercentageActions(float value)
    {
        SetBarPercentageForFbLogin.Action action = new SetBarPercentageForFbLogin.Action();
        action.percent = value;
        LPUnidux.LPStore.Dispatch(action);
    }
}
