using System.Collections.Generic;
using UnityEngine;

namespace EE
{
    /// <summary>
    /// What the board shows of a player: name, picture, colour, score, who controls it and its last dice rolls.
    /// A struct: the services fill the fields of array elements in place.
    /// </summary>
    public struct PlayerProfile
    {
        public string name;
        public Texture2D profileImage;
        public Texture2D profileScoreDot;
        public bool isComputerPlayer;
        public bool isLocalPlayer;
        public bool isNetworkedPlayer;
        public bool isMaleProfile;
        public string countryCode;
        public int lastDiceRoll;
        public List<int> lastTurnDiceRolls;
        public string playerScore;
        public Color playerColor;
    }
}
