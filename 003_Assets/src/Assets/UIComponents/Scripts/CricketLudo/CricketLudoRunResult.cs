/// <summary>
/// Runs a free hit can score in Cricket Ludo.
/// </summary>
public static class CricketLudoRunResult
{
    public const int RUN_0 = 0;
    public const int RUN_4 = 4;
    public const int RUN_6 = 6;
}
