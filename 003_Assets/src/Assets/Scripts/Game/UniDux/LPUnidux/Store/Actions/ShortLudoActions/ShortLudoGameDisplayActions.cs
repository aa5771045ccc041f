/*
 * Dispatches the toggle action with Status true to show, or false to hide, the short game display.
 * Each dispatch marks that display state changed even when the value is unchanged.
 */
using System;
using Unidux;
using static LPUnidux;

public static class ShortLudoGameDisplayActions
{
    public static void DispatchHideShortLudoGameSceneAction()
    {
        ToggleShortLudoGameDisplay.Action action = new ToggleShortLudoGameDisplay.Action();
        action.Status = false;
        LPStore.Dispatch(action);
    }

    public static void DispatchShowShortLudoGameSceneAction()
    {
        ToggleShortLudoGameDisplay.Action action = new ToggleShortLudoGameDisplay.Action();
        action.Status = true;
        LPStore.Dispatch(action);
    }
}
