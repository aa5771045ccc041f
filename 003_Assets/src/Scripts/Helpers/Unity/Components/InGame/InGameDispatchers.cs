/*
 * Builds a language-selection action from the given key and dispatches it to the shared LPStore.
 */
using static LPUnidux;

public static class LanguageUpdateActionDispatchers
{
    public static void SetNewLanguage(string languageKey)
    {
        var action = new LanguageSelectReducer.Action
        {
            Language = languageKey
        };

        LPUnidux.LPStore.Dispatch(action);
    }
}
