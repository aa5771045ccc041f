/// <summary>
/// Opens or closes the choice screen's betting popup.
/// </summary>
public static class BettingPopupDisplay
{
    public class Action
    {
        public ChoicePopupState.ChoicePopupStatus Status = ChoicePopupState.ChoicePopupStatus.INACTIVE;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.ChoicePopup.BettingPopupStatus = action.Status;
            state.ChoicePopup.SetStateChanged(true);
            return state;
        }
    }
}
