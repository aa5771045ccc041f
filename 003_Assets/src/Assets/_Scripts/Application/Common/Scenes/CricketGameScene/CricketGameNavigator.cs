/*
 * Routes away from the cricket game through Router, handing the caller's summary data onward or an
 * empty dictionary.
 */
using static LPUnidux;
using System.Collections.Generic;
using UnityEngine;

public static class NavigateFromCricketGame {
    public static void NavigateToGameSummary(Dictionary<string, object> summaryData)
    {
        // Online multiplayer goes to the rematch scene by absolute path, and every other choice
        // goes to the relative game-summary route.
        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
        {
            Router.NavigateTo("/" + RematchSceneInteractor.REMATCH_SCENE, summaryData);
            return;
        }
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
