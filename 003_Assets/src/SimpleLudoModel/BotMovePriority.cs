/// <summary>
/// Rates one bot move from what the move would do. The offline rules of every mode pass eight flags,
/// the most wanted first (win or long move, kill, ... ), and pick the peg with the lowest rating.
/// A move that does none of these things rates 9; 11 is kept by the callers for a peg that cannot move.
/// </summary>
public static class BotMovePriority
{
    public const int PLAIN_MOVE = 9;

    public static int GetBestMove(bool first, bool second, bool third, bool fourth, bool fifth, bool sixth, bool seventh, bool eighth)
    {
        bool[] flags = new bool[] { first, second, third, fourth, fifth, sixth, seventh, eighth };
        for (int i = 0; i < flags.Length; i++)
        {
            if (flags[i])
            {
                return i + 1;
            }
        }
        return PLAIN_MOVE;
    }
}
