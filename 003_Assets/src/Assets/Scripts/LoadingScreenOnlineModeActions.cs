/*
 * Builds store actions and dispatches them to the shared LPUnidux store. The first four set the
 * matchmaker display state and whether it is showing. The last two switch the loading-scene tint
 * and then apply the same change to the in-game header tint. Each method creates a fresh action,
 * fills it and dispatches it at once.
 */
using MMCommon;

public static class LoadingScreenOnlineModeActions {
    #region matchmaking
    public static void DispatchMatchMakingDone() {
        var action = new OnlineMatcmakingStateDisplay.Action();
        // Completed is dispatched with isShowing true, so the matchmaking display stays visible
        // after it finishes.
        action.state = OnlineModeLoaderState.MatchMakerStates.Completed;
        action.isShowing = true;
        LPUnidux.LPStore.Dispatch(action);
        

    }

    public static void DispatchMatchMakingInProgress() {
        var action = new OnlineMatcmakingStateDisplay.Action();
        action.state = OnlineModeLoaderState.MatchMakerStates.Running;
        action.isShowing = true;
        LPUnidux.LPStore.Dispatch(action);
        
        
    }

    public static void DispatchForceStopMatchMaking() {
        var action = new OnlineMatcmakingStateDisplay.Action();
        action.state = OnlineModeLoaderState.MatchMakerStates.Stopped;
        action.isShowing = false;
        LPUnidux.LPStore.Dispatch(action);
        
        

    }
    
    public static void ResetMatchMakingInState() {
        var action = new OnlineMatcmakingStateDisplay.Action();
        // Dispatches the same Stopped and hidden action as DispatchForceStopMatchMaking.
        action.state = OnlineModeLoaderState.MatchMakerStates.Stopped;
        action.isShowing = false;
        LPUnidux.LPStore.Dispatch(action);
        
        

    }
    
    #endregion
    
    #region Loading Background Panel

    public static void DispatchShowLoadingSceneTintAction() {
        var action = new LoadingSceneTintStateDisplay.Action();
        action.show = true;
        LPUnidux.LPStore.Dispatch(action);
        // The header tint follows in the same call, so both tint panels change together.
        InGameHeaderDisplayActions.DispatchShowHeaderTintPanel();
    }

    public static void DispatchHideLoadingSceneTintAction() {
        var action = new LoadingSceneTintStateDisplay.Action();
        action.show = false;
        LPUnidux.LPStore.Dispatch(action);
        InGameHeaderDisplayActions.DispatchHideHeaderTintPanel();
    }
    
    #endregion
}
