/*
 * Builds a ToggleTreasureGameDisplay action, with Status false to hide or true to show the
 * treasure game scene, and dispatches it to LPStore.
 */
using static LPUnidux;

public static class TreasureGameDisplayActions 
{
    public static void DispatchHideTreasureGameSceneAction()
    {
        ToggleTreasureGameDisplay.Action action = new ToggleTreasureGameDisplay.Action();
        action.Status = false;
        LPStore.Dispatch(action);
    }

    public static void DispatchShowTreasureGameSceneAction()
    {
        ToggleTreasureGameDisplay.Action action = new ToggleTreasureGameDisplay.Action();
        action.Status = true;
        LPStore.Dispatch(action);
    }
}
