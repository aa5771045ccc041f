/// <summary>
/// Opens or closes the choice screen's private table code entry popup.
/// </summary>
public static class PrivateEnterCodePopupDisplay
{
    public class Action
    {
        public ChoicePopupState.ChoicePopupStatus Status = ChoicePopupState.ChoicePopupStatus.INACTIVE;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.ChoicePopup.PrivateEnterCodePopupStatus = action.Status;
            state.ChoicePopup.SetStateChanged(true);
            return state;
        }
    }
}
