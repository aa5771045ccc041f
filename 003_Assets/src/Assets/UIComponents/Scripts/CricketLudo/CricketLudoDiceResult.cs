/// <summary>
/// Dice faces that the Cricket Ludo rules treat apart: 6 unlocks a peg and rolls again, 1 also unlocks.
/// </summary>
public static class CricketLudoDiceResult
{
    public const int DICE_1 = 1;
    public const int DICE_6 = 6;
}
