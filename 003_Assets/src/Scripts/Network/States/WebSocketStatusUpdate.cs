/*
 * Defines the action and the reducer that store the web socket activity flag.
 */
using System;
using Unidux;

public static class WebSocketStatusUpdate
{
    public class Action
    {
        public bool Status;
    }

    public class Reducer : ReducerBase<LPUIState, WebSocketStatusUpdate.Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            // This reducer only sets the flag and does not call SetStateChanged on the slice.
            state.InternetCheckByWebSocket.IsWebSocketActive = action.Status;
            return state;
        }
    }
}
