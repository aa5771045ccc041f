// A part of a player's corner UI (EE) and the states it shows in (local/networked player, active/inactive, roll requested, game type).
using System;
using UnityEngine;

namespace EE
{
    [Serializable]
    public class PlayerUIElement
    {
        public GameObject gameObject;
        public bool isLocalOnly;
        public bool isNetworkedOnly;
        public bool activePlayerOnly;
        public bool inactivePlayerOnly;
        public bool requestRollOnly;
        public bool hotSeatOnly;
        public bool onlineMultiplayerOnly;
        public bool vsComputerOnly;
    }
}
