namespace GameModes.ShortLudo
{
    /// <summary>
    /// Home stretches of the Short Ludo board: the 36 track cells come first, then three cells for each player.
    /// </summary>
    public static class HomeStretchCells
    {
        public static readonly PlayerHomeStretch Player1 = new PlayerHomeStretch(37, 39);
        public static readonly PlayerHomeStretch Player2 = new PlayerHomeStretch(40, 42);
        public static readonly PlayerHomeStretch Player3 = new PlayerHomeStretch(43, 45);
        public static readonly PlayerHomeStretch Player4 = new PlayerHomeStretch(46, 48);
    }
}
