/*
 * Sends ToggleCricketGameDisplay actions to the shared LPStore: Status false hides the cricket
 * game scene and Status true shows it.
 */
using System;
using static LPUnidux;

public static class CricketGameDisplayActions {

    public static void DispatchHideCricketGameSceneAction ()
    {
        var action = new ToggleCricketGameDisplay.Action { Status = false };
        LPStore.Dispatch (action);
    }

    public static void DispatchShowCricketGameSceneAction()
    {
        var action = new ToggleCricketGameDisplay.Action { Status = true };
        LPStore.Dispatch (action);
    }

}
