/*
 * Two helpers build a WrongCodeDisplay.Action with Status set to true or false and dispatch it to
 * LPStore, raising or clearing the wrong-code flag.
 */
using System;

using static LPUnidux;

public static class WrongCodeDisplayActions
{
    public static void DispatchShowWrongCodeAction()
    {
        WrongCodeDisplay.Action action = new WrongCodeDisplay.Action();
        action.Status = true;
        LPStore.Dispatch(action);
    }

    public static void DispatchHideWrongCodeAction()
    {
        WrongCodeDisplay.Action action = new WrongCodeDisplay.Action();
        action.Status = false;
        LPStore.Dispatch(action);
    }
}
