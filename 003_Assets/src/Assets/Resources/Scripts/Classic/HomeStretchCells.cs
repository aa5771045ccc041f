namespace GameModes.Classic
{
    /// <summary>
    /// Home stretches of the Classic board: the 52 track cells come first, then five cells for each player.
    /// </summary>
    public static class HomeStretchCells
    {
        public static readonly PlayerHomeStretch Player1 = new PlayerHomeStretch(53, 57);
        public static readonly PlayerHomeStretch Player2 = new PlayerHomeStretch(58, 62);
        public static readonly PlayerHomeStretch Player3 = new PlayerHomeStretch(63, 67);
        public static readonly PlayerHomeStretch Player4 = new PlayerHomeStretch(68, 72);
    }
}
