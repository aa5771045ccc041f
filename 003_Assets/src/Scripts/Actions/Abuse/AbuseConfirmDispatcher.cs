/*
 * Stores the abuse-report confirmation request in the UI state: the reducer copies the action's
 * flag, player id, name and MMID onto abuseConfirmReportSate and flags it changed, so store
 * subscribers that filter on that flag, such as the in-game header, react.
 */
using Unidux;
using static LPUnidux;

public static class ShowAbuseConfirmReport
{
    public class Action
    {
        public bool abuseConfirm;
        public int playerId;
        public string playerName = string.Empty;
        public string playerMMID = string.Empty;
    }
	public class Reducer : ReducerBase<LPUIState, Action>
	{
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.abuseConfirmReportSate.AbusedConfirm = action.abuseConfirm;
            state.abuseConfirmReportSate.playerId = action.playerId;
            state.abuseConfirmReportSate.playerName = action.playerName;
            state.abuseConfirmReportSate.playerMMID = action.playerMMID;
            state.abuseConfirmReportSate.SetStateChanged(true);

            return state;
        }
    }
}
