namespace TeldaLio
{
    /// <summary>
    /// The asset download status that the native side writes as an int under CoMaLoadOperation.ASSETDOWNLOADSTATUSKEY.
    /// The two spellings of success share its value.
    /// </summary>
    public enum CoMaAssetDownloadStatus
    {
        NotStarted = 0,
        Progress = 1,
        Success = 2,
        Successful = 2,
        Failed = 3
    }
}
