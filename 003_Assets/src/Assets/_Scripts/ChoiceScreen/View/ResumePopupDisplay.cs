/// <summary>
/// Opens or closes the choice screen's resume game popup.
/// </summary>
public static class ResumePopupDisplay
{
    public class Action
    {
        public ChoicePopupState.ChoicePopupStatus Status = ChoicePopupState.ChoicePopupStatus.INACTIVE;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.ChoicePopup.ResumePopupStatus = action.Status;
            state.ChoicePopup.SetStateChanged(true);
            return state;
        }
    }
}
