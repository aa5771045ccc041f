/// <summary>
/// Opens or closes the choice screen's local multiplayer popup.
/// </summary>
public static class LocalPopupDisplay
{
    public class Action
    {
        public ChoicePopupState.ChoicePopupStatus Status = ChoicePopupState.ChoicePopupStatus.INACTIVE;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.ChoicePopup.LocalChoicePopupStatus = action.Status;
            state.ChoicePopup.SetStateChanged(true);
            return state;
        }
    }
}
