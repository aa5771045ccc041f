/*
 * Wraps a session id string in a QATestingSessionId action and dispatches it to the shared store.
 */
using static LPUnidux;

public static class InGameSessionIdTextActions
{

    public static void SetSessionIdText(string id)
    {
        var action = new QATestingSessionId.Action
        {
            SessionId = id
        };

        LPUnidux.LPStore.Dispatch(action);
    }

}
