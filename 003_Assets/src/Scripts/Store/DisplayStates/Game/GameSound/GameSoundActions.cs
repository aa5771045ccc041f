/*
 * Dispatches ToggleGameSound actions with Status false for off and true for on. Unlike the
 * sound-effect toggle, its reducer writes nothing to persistent storage.
 */
using System;

using static LPUnidux;

public static class GameSoundActions
{
    public static void DispatchOffGameSoundAction()
    {

        ToggleGameSound.Action action = new ToggleGameSound.Action();
        action.Status = false;
        LPStore.Dispatch(action);
    }
    public static void DispatchOnGameSoundAction()
    {
        ToggleGameSound.Action action = new ToggleGameSound.Action();
        action.Status = true;
        LPStore.Dispatch(action);
    }
}
