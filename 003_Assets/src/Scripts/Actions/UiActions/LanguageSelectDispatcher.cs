/*
 * Holds two reducers: one copies a session id into TestingState, which the in-game header shows,
 * and one stores the selected language code in HeaderDisplayState.CurrentLanguage; each flags its
 * sub-state changed after writing.
 */
using Unidux;
using static LPUnidux;

public static class QATestingSessionId
{
    public class Action
    {
        public string SessionId = string.Empty;
    }

    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.TestingState.SessionId = action.SessionId;
            state.TestingState.SetStateChanged(true);
            return state;
        }
    }
}
public static class LanguageSelectReducer
{
    public class Action
    {
        public string Language = "lang_eng";   // default value if invalid etc fallback
    }

    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            // Flagging HeaderDisplayState here also triggers every header panel subscriber, not
            // just localisation.
            state.HeaderDisplayState.CurrentLanguage = action.Language;
            state.HeaderDisplayState.SetStateChanged(true);
            return state;
        }

    }
}
