namespace TeldaLio
{
    /// <summary>
    /// The CoMa sync status that the native side writes as an int under CoMaLoadOperation.COMASYNCSTATUSKEY.
    /// The two spellings of each state share its value.
    /// </summary>
    public enum CoMaSyncStatus
    {
        InProgress = 0,
        Progress = 0,
        Success = 1,
        Successful = 1,
        Failed = 2
    }
}
