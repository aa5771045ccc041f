/// <summary>
/// Dispatches matchmaking results to the LPUnidux store: whether the match uses a bot, together
/// with a url, and the id and name of each participant found. Each call creates and dispatches one
/// new action.
/// </summary>
public static class MatchMakingOnlineModeActions {

    #region Match Making Type

    public static void DispatchMatchMakingInfo(bool bot, string url) {
        var action = new OnlineMatchmakingCompletedStateDisplay.Action();
        action.bot = bot;
        action.url = url;
        LPUnidux.LPStore.Dispatch(action);
    }

    public static void DispatchOnlineParticipantFound(int id, string name) {
        var action = new OnlineParticipantFoundDisplay.Action();
        action.participantAddedId = id;
        action.name = name;
        LPUnidux.LPStore.Dispatch(action);
        
    }

    #endregion
}
