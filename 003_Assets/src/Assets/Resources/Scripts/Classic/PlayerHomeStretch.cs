using System;

/// <summary>
/// The cells of one player's home stretch on the board, first and last, as 1-based cell indexes.
/// </summary>
[Serializable]
public struct PlayerHomeStretch
{
    public int start;
    public int end;

    public PlayerHomeStretch(int start, int end)
    {
        this.start = start;
        this.end = end;
    }
}
