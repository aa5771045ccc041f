/*
 * Stores whether the share pop-up should show in sharePopupState and flags it; the header
 * interactor passes this bool straight to ConfigureSharePopup.
 */
using Unidux;
using static LPUnidux;

public static class SharePopUp
{
    public class Action
    {
        public bool show;
    }

    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.sharePopupState.show = action.show;
            state.sharePopupState.SetStateChanged(true);
            return state;
        }
    }
}
