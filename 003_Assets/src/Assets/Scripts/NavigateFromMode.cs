/*
 * Leaves mode selection based on the store's CurrentMode. Rematch and new-match hide the header
 * and navigate to that mode's game route. NavigateToNextScreen may first load the mode's engine
 * scene additively, then goes to choice selection. Rematch uses "./" routes and, except for
 * treasure, passes should_show_header false; new match uses "/" routes with an empty context. A
 * mode with no case, such as NONE, only hides the header and navigates nowhere.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public static class NavigateFromMode
{
    /// <summary>
    /// Scans the open scenes by name, so an engine scene is not loaded a second time, which
    /// additive loading would otherwise do.
    /// </summary>
    private static bool IsSceneLoaded(string name)
     {
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            if (SceneManager.GetSceneAt(i).name == name)
                return true;
        }
        return false;
    }

    public static void NavigateToReMatch()
    {
        ModesState.Modes modeState = LPUnidux.LPStore.State.Mode.CurrentMode;
        HeaderDisplayActions.DispatchHideHeaderSceneAction();

        switch(modeState)
        {
            case ModesState.Modes.CLASSIC:
                // Relative route whose context turns the header off.
                LPUnidux.Router.NavigateTo("./game", new Dictionary<string, object> { { "should_show_header", false } });
                break;
            case ModesState.Modes.SHORT:
                LPUnidux.Router.NavigateTo("./short-ludo-game", new Dictionary<string, object> { { "should_show_header", false } });
                break;
            case ModesState.Modes.CRICKET:
                LPUnidux.Router.NavigateTo("./cricket-game", new Dictionary<string, object> { { "should_show_header", false } });
                break;
            case ModesState.Modes.TREASURE:
                // Treasure rematch passes an empty context, unlike the other rematch routes.
                LPUnidux.Router.NavigateTo("./treasure-game", new Dictionary<string, object> { });
                break;
        }
    }

    public static void NavigateToNewMatch()
    {
        ModesState.Modes modeState = LPUnidux.LPStore.State.Mode.CurrentMode;
        HeaderDisplayActions.DispatchHideHeaderSceneAction();

        switch(modeState)
        {
            case ModesState.Modes.CLASSIC:
                // Root route with an empty context, for every mode.
                LPUnidux.Router.NavigateTo("/game", new Dictionary<string, object> { });
                break;
            case ModesState.Modes.SHORT:
                LPUnidux.Router.NavigateTo("/short-ludo-game", new Dictionary<string, object> { });
                break;
            case ModesState.Modes.CRICKET:
                LPUnidux.Router.NavigateTo("/cricket-game", new Dictionary<string, object> { });
                break;
            case ModesState.Modes.TREASURE:
                LPUnidux.Router.NavigateTo("/treasure-game", new Dictionary<string, object> { });
                break;
        }
    }
   
    public static void NavigateToNextScreen()
    {
         ModesState.Modes modeState = LPUnidux.LPStore.State.Mode.CurrentMode;

        // Engine scenes load only when both the choice and the player setup type are NONE. For
        // example, CRICKET with both NONE loads ExperienceEngineCricket if it is not already open.
        // Any other choice skips straight to the steps below.
        if(LPUnidux.LPStore.State.Choice.CurrentChoice== ChoiceState.Choices.NONE &&
        LPUnidux.LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.NONE)
        {
            switch(modeState)
            {
                case ModesState.Modes.CLASSIC:
                    if (!IsSceneLoaded("ExperienceEngine"))
                        SceneManager.LoadScene("ExperienceEngine", LoadSceneMode.Additive);
                    break;

                case ModesState.Modes.SHORT:
                    if (!IsSceneLoaded("ExperienceEngineShortLudo"))
                        SceneManager.LoadScene("ExperienceEngineShortLudo", LoadSceneMode.Additive);
                    break;
                case ModesState.Modes.CRICKET:
                    if (!IsSceneLoaded("ExperienceEngineCricket"))                        
                        SceneManager.LoadScene("ExperienceEngineCricket", LoadSceneMode.Additive);
                    break;

                case ModesState.Modes.TREASURE:
                    if (!IsSceneLoaded("ExperienceEngineTreasureHunt"))
                    SceneManager.LoadScene("ExperienceEngineTreasureHunt", LoadSceneMode.Additive);
                    break;
            }
        }

        // The header is shown, choice popups are closed and choice-selection is opened in every
        // case, whatever the mode.
        HeaderDisplayActions.DispatchShowHeaderSceneAction();
        ChoicePopupBulkControl.CloseAll();
        
        LPUnidux.Router.NavigateTo("./choice-selection", new Dictionary<string, object> { });
    }
   
}
