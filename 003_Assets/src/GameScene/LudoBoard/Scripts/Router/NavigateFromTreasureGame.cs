/*
 * Wraps Router.NavigateTo for leaving the treasure game: the summary gets the caller's data, while
 * mode selection and lobby both open "/new-choice-selection" with an empty context.
 */
using System.Collections.Generic;
using static LPUnidux;

public static class NavigateFromTreasureGame 
{
    public static void NavigateToGameSummary(Dictionary<string, object> summaryData)
    {
        Router.NavigateTo("./game-summary", summaryData);
    }

    public static void NavigateToModeSelection()
    {
        Router.NavigateTo("/new-choice-selection", new Dictionary<string, object>());
    }

    public static void NavigateToLobby()
    {
        Router.NavigateTo("/new-choice-selection", new Dictionary<string, object>());
    }
}
