/// <summary>
/// The rematch scene's progress, from the first request to the move back to the board or its failure.
/// </summary>
public enum RematchStatesForScene
{
    Rematch_None,
    Rematch_Initialise,
    Rematch_Progress,
    Rematch_Accepted,
    Rematch_Move_ToBoard,
    Rematch_Completed,
    Rematch_TimerOver_Failed,
    Rematch_Connection_Lost
}
