/*
 * Dispatches ToggleClassicGameDisplay actions to hide or show the classic game scene. Only the
 * hide path checks LPStore for null, logging through LudoLogger instead of dispatching; the show
 * path dispatches unconditionally.
 */
using System;

using static LPUnidux;
using TeldaLio;
using MMStore;

public static class GameDisplayActions
{
    public static void DispatchHideClassicGameSceneAction()
    {

        ToggleClassicGameDisplay.Action action = new ToggleClassicGameDisplay.Action();
        action.Status = false;
        if (LPStore != null)
        {
            LPStore.Dispatch(action);
        }
        else
        {
            LudoLogger.LogNullException("GameDisplayActions","DispatchHideClassicGameSceneAction","LPUnidux.LPStore");
        }
    }
    
    public static void DispatchShowClassicGameSceneAction()
    {
        ToggleClassicGameDisplay.Action action = new ToggleClassicGameDisplay.Action();
        action.Status = true;
        LPStore.Dispatch(action);
    }
}
