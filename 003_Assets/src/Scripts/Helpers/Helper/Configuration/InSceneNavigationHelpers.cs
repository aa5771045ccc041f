/*
 * Navigates the shared router to "/new-choice-selection", passing an empty context dictionary.
 */
using System.Collections.Generic;
using static LPUnidux;

public static class NavigateFromInGameHeader
{

    public static void NavigateToLobby()
    {
        LPUnidux.Router.NavigateTo("/new-choice-selection", new Dictionary<string, object>());
    }
}
