/// <summary>
/// Faces of the dice as the offline rules name them. PlayerNumber7 is the exclusive upper bound
/// of Random.Range, so Range(PlayerNumber1, PlayerNumber7) rolls 1 to 6.
/// </summary>
public static class PlayerNumberOnDice
{
    public const int PlayerNumber1 = 1;
    public const int PlayerNumber2 = 2;
    public const int PlayerNumber6 = 6;
    public const int PlayerNumber7 = 7;
}
