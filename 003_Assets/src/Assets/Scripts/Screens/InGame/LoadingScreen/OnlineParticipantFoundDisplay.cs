/// <summary>
/// Action and reducer that store the most recently found participant's id and name in shared state
/// and flag it changed, so LoadingScreenInteractor can pass both to its presenter. The name
/// defaults to empty.
/// </summary>
public static class OnlineParticipantFoundDisplay {
  public class Action {
    public int participantAddedId;
    public string name = string.Empty;
  }

  public class Reducer : Unidux.ReducerBase<LPUIState, Action> {
    public override LPUIState Reduce(LPUIState state, Action action) {
      state.OnlineMatchMakingParticipantFoundDisplay.participantAddedId = action.participantAddedId;
      state.OnlineMatchMakingParticipantFoundDisplay.name = action.name;
      state.OnlineMatchMakingParticipantFoundDisplay.SetStateChanged(true);

      return state;
    }
  }
}
