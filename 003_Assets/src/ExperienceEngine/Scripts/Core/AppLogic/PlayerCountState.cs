using System;

namespace EE {
    /// <summary>
    /// For one number of players in a game: whether a player's UI shows, and the player number it stands for.
    /// </summary>
    [Serializable]
    public struct PlayerCountState {
        public bool isActive;
        public int playerNum;
    }
}
