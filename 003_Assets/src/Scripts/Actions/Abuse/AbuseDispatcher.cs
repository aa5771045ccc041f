/*
 * Same pattern for the abuse report itself: the reducer overwrites all four fields of
 * abuseReportSate from the action, so an action built with only abused = false also resets
 * playerId to 0 and both strings to empty.
 */
using Unidux;
using static LPUnidux;

public static class ShowAbuseReport
{
    public class Action
    {
        public bool abused;
        public int playerId;
        public string playerName = string.Empty;
        public string playerMMID = string.Empty;
    }

    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.abuseReportSate.Abused = action.abused;
            state.abuseReportSate.playerId = action.playerId;
            state.abuseReportSate.playerName = action.playerName;
            state.abuseReportSate.playerMMID = action.playerMMID;
            state.abuseReportSate.SetStateChanged(true);
            return state;
        }
    }
}
