/*
 * Chooses Router destinations for leaving a game, based on the current game choice and the stored
 * terms flag.
 */
using System.Collections.Generic;
using static LPUnidux;
using TeldaLio;

public static class NavigateFromGame
{
    /// <summary>
    /// Online multiplayer games go to the rematch scene by absolute path, and every other choice
    /// goes to the relative "./game-summary" route. Both pass summaryData on unchanged.
    /// </summary>
    public static void NavigateToGameSummary(Dictionary<string, object> summaryData)
    {
        if (LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
        {
            Router.NavigateTo("/" + RematchSceneInteractor.REMATCH_SCENE, summaryData);
        }
        else
        {
            Router.NavigateTo("./game-summary", summaryData);            
        }
    }

    /// <summary>
    /// Only the presence of "tnc_accepted" is checked, not its value; when the key is absent the
    /// banner is shown before navigating. NavigateToLobby does exactly the same.
    /// </summary>
    public static void NavigateToModeSelection()
    {
        if (!PersistentDB.getInstance().Has("tnc_accepted"))
        {
            LSTCBannerDisplayActions.DispatchShowAction();
        }
        Router.NavigateTo("/new-choice-selection", new Dictionary<string, object>());
    }

    public static void NavigateToLobby()
    {
        if (!PersistentDB.getInstance().Has("tnc_accepted"))
        {
            LSTCBannerDisplayActions.DispatchShowAction();
        }
        Router.NavigateTo("/new-choice-selection", new Dictionary<string, object>());
    }

}
