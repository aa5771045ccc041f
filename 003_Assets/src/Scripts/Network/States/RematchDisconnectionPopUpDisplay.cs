/*
 * Defines the action and the reducer that set the rematch disconnection popup flag.
 */
using System;
using Unidux;

public static class RematchDisconnectionPopUpDisplay
{
    public class Action
    {
        public bool Status;
    }

    public class Reducer : ReducerBase<LPUIState, RematchDisconnectionPopUpDisplay.Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.rematchDisconnection.show = action.Status;
            // SetStateChanged makes the interactor call RematchDisconnectionDisplayHandler, even
            // when the flag keeps its value.
            state.rematchDisconnection.SetStateChanged(true);
            return state;
        }
    }
}
