/*
 * Dispatches ToggleGameSfx actions: off sends Status false and on sends true. The reducer both
 * updates the store and persists the mute flag.
 */
using System;

using static LPUnidux;

public static class GameSfxActions
{
    public static void DispatchOffGameSfxAction()
    {

        ToggleGameSfx.Action action = new ToggleGameSfx.Action();
        action.Status = false;
        LPStore.Dispatch(action);
    }
    public static void DispatchOnGameSfxAction()
    {
        ToggleGameSfx.Action action = new ToggleGameSfx.Action();
        action.Status = true;
        LPStore.Dispatch(action);
    }
}
