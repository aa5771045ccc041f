/// <summary>
/// Opens or closes the choice screen's online multiplayer popup.
/// </summary>
public static class OnlinePopupDisplay
{
    public class Action
    {
        public ChoicePopupState.ChoicePopupStatus Status = ChoicePopupState.ChoicePopupStatus.INACTIVE;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.ChoicePopup.OnlineChoicePopupStatus = action.Status;
            state.ChoicePopup.SetStateChanged(true);
            return state;
        }
    }
}
