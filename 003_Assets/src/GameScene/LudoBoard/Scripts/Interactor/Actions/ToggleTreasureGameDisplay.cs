/*
 * Sets the treasure game display state's show flag from the action's Status, then marks that state
 * changed so store subscribers re-render.
 */
using Unidux;
using static LPUnidux;

public static class ToggleTreasureGameDisplay
{
    public class Action
    {
        public bool Status;
    }

    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action) 
        {
            state.TreasureExperienceEngineDisplayState.show = action.Status;
            state.TreasureExperienceEngineDisplayState.SetStateChanged(true);
            return state;
        }
    }
}
