/*
 * Carries the popup's navigation context into the store. The reducer copies "should-force-update"
 * into ForceUpdatePopup.ShouldForceUpdate when present and keeps the previous value otherwise; a
 * non-bool value there makes the cast throw InvalidCastException. The slice is marked changed
 * either way.
 */
using System;
using System.Collections.Generic;
using static LPUnidux;
using TeldaLio;
using MMStore;
using Unidux;

public static class ShowForceUpdatePopup
{
    public class Action
    {
        public Dictionary<string, object> ForceUpdatePopupData;

        public Action()
        {
        }
    }

    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public Reducer()
        {
        }

        public override LPUIState Reduce(LPUIState state,Action action)
        {
            if(action.ForceUpdatePopupData.ContainsKey("should-force-update"))
            {
                state.ForceUpdatePopup.ShouldForceUpdate = (bool) action.ForceUpdatePopupData["should-force-update"];
            }

            MiviVo.Error("FORCE UPDATE REDUCER");
            state.ForceUpdatePopup.SetStateChanged(true);

            return state;
        }
    }
}
