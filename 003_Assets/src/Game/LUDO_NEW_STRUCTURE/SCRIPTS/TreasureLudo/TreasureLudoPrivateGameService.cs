/*
 * Drives an online private-table Treasure Ludo match by relaying between a websocket dispatcher
 * and a game-service delegate. CreateGame registers the message handlers. It then either creates
 * or joins a room, or, on resume, rebuilds the player-ID mapping and seat corners from persisted
 * values. The server's begin message builds the client-to-server player-ID mapping, seats the
 * players, starts the board and the first turn, and calls the callback stored by BeginGame. Later
 * server messages and outgoing player actions are mostly forwarded to
 * TreasureLudoOnlineGameServiceUtils with the local player ID and the mapping, and turn handlers
 * reset a timestamp that GetTimeLeft measures against.
 */
using System;
using System.Collections.Generic;
using BestHTTP.JSON;
using EE;
using LPGameUtils;
using static LPUnidux;
using TeldaLio;
using UniRx;
using UnityEngine;
using Zenject;

public class TreasureLudoPrivateGameService : ITreasureLudoGameService {
    /// <summary>
    /// Field-injected, so it stays null until the container injects it; every send and every
    /// subscription in this class goes through it.
    /// </summary>
    [Inject]
    private WebsocketMessageDispatcher _Dispatcher;

    private ITreasureLudoGameServiceDelegate _Delegate;
    /// <summary>
    /// CreateGame appends the MMID to this prefix once the MMID has loaded, giving the name that
    /// StartPrivateGame sends.
    /// </summary>
    private string _myName = "player_";
    /// <summary>
    /// Start of the current turn's timer; ResetRollStartTime sets it and GetTimeLeft reads it.
    /// </summary>
    private DateTime _diceRollStartTime;

    /// <summary>
    /// Set from CreateGame and then overwritten by the setup type the server proposes in the begin
    /// message; the resume setup reuses it.
    /// </summary>
    private PlayerSetupType _mypst;
    private PlayerIDMapping _PlayerIDMapping;
    /// <summary>
    /// Client-side ID of the player whose profile carries the first-turn flag; set by
    /// SetPlayerIDMapping.
    /// </summary>
    private int _firstTurnPlayerID;
    /// <summary>
    /// Board corner of each seated player, with index 0 being the local player in corner 0; filled
    /// by SetPlayerIDMapping or, on resume, from persisted JSON.
    /// </summary>
    private List<int> activeCorners;

    private int[] _GemPositions;

    private int[] _ChestPositions;

    /// <summary>
    /// MMIDs of all players in the order the server lists them; handed to the delegate to start
    /// audio chat.
    /// </summary>
    private List<string> _ALLMMID = new List<string>();
    private MMAadharClient _MMAadharClient;
    private string _MMID;
    /// <summary>
    /// Stays -1 until some profile's MMID matches _MMID.
    /// </summary>
    private int myServerPlayerID = -1;

    /// <summary>
    /// Nothing in this class assigns it, so it keeps the default 0, the slot that GetPlayerProfiles
    /// labels as the local player.
    /// </summary>
    private int _myPlayerID;

    /// <summary>
    /// Stored by BeginGame and invoked near the end of OnBeginGame.
    /// </summary>
    private Action _onBegin;

    private void ResetRollStartTime()
    {
        _diceRollStartTime = DateTime.Now;
        Debug.Log("*TIMER RESET*");
    }

    /// <summary>
    /// Called from CreateGame before any room is created or joined, so the handlers are in place
    /// before the server replies.
    /// </summary>
    private void RegisterHandlers() {
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_BEGIN_GAME, OnBeginGame);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_ROLL_DICE_RESULT, RollDiceForResult);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SWITCH_TURN, SwitchPlayerTurn);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SET_CURRENT, SetCurrentMoves);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_UNLOCK_PEG, UnlockPeg);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_MOVE_PEG, MovePeg);
        // The lambda reads the fields when each message arrives, so it uses the mapping current at
        // that moment rather than the one at registration.
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_ROLL_PICK_CHEST_RESULT, payload => TreasureLudoOnlineGameServiceUtils.RollPickChestResult(payload, _myPlayerID, _PlayerIDMapping, _Delegate));
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_GAME_WON, GameWon);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_APPLY_BOT_MOVE, ApplyBotMove);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECEIVED_EMOJI, OnReceivedEmoji);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SESSION_TIMED_OUT, OnSessionTimedOut);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECONNECTION, OnReconnect);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_GAME_WON_RESULT , OnReconnectGameWonResult);
    } 

    /// <summary>
    /// Handles the server's game start. SetPlayerIDMapping must run before SetupOnlineGame because
    /// it builds _PlayerIDMapping and activeCorners, which SetupOnlineGame and all later handlers
    /// read.
    /// </summary>
    private void OnBeginGame(Dictionary<string, object> payload) {
        // Enum.Parse throws if the server sends a name that is not in PlayerSetupType.
        _mypst = (PlayerSetupType) Enum.Parse(typeof(PlayerSetupType), payload[C.KEY_PLAYER_SETUP_TYPE].ToString());
        Debug.Log("player_setup_type proposed by server is " + _mypst.ToString());
        PlayerIDMapping mapping = SetPlayerIDMapping(payload);
        SetupOnlineGame(_mypst, payload);
        // Records the session as private, along with its choice, mode and timestamp, next to the
        // mapping and corners that SetPlayerIDMapping saves.
        PersistentDB.getInstance().Set<string>(C.Persistence.KEY_MY_LAST_CHOICE, LPUnidux.LPStore.State.Choice.CurrentChoice.ToString());
        PersistentDB.getInstance().Set<string>(C.Persistence.KEY_MY_LAST_PLAYER_CHOICE, LPUnidux.LPStore.State.PlayerSetupType.CurrentPlayerSetupType.ToString());
        PersistentDB.getInstance().Set<string>(C.Persistence.KEY_MY_LAST_MODE, LPUnidux.LPStore.State.Mode.CurrentMode.ToString());
        PersistentDB.getInstance().Set<long>(C.Persistence.KEY_LAST_SESSION_TS, Utilities.LocalCurrentEpochInSeconds());
        PersistentDB.getInstance().Set<bool>(C.Persistence.KEY_LAST_IS_PRIVATE, true);
        _Delegate.StartAudioChat(_ALLMMID, mapping);
        // The local player's first turn gets no manual delay and auto-move enabled; another
        // player's first turn uses the configured delay and auto-move flag.
        if (_firstTurnPlayerID == _myPlayerID) {
            _Delegate.StartFirstPlayerTurn(_firstTurnPlayerID, true, C.GamePlay._TIMER_TOTAL_TIME, 0f, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        } else {
            _Delegate.StartFirstPlayerTurn(_firstTurnPlayerID, false, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }
        // Throws NullReferenceException if BeginGame was not called before the server's begin
        // message arrives.
        _onBegin();
        // Starts the timer for the first turn's roll.
        ResetRollStartTime();
    }

    /// <summary>
    /// Rebuilds the board from the nested game_state, restores it, then reuses SwitchPlayerTurn on
    /// the same payload. Relies on _mypst and activeCorners having been set by CreateGame's resume
    /// path.
    /// </summary>
    private void OnReconnect(Dictionary<string, object> payload)
    {
        SetupOnlineResumeGame(payload);
        var gameState = payload["game_state"] as Dictionary<string , object>;
        _Delegate.RestoreGameState(gameState);
        SwitchPlayerTurn(payload);
    }

    /// <summary>
    /// Sets the board up in resume mode from the same payload before reporting the result.
    /// </summary>
    private void OnReconnectGameWonResult(Dictionary<string , object> payload)
    {
        SetupOnlineResumeGame(payload);
        GameWon(payload);
    }

    /// <summary>
    /// Sends this client's MMID and name with the game mode. Both come from the asynchronous MMID
    /// load in CreateGame, so they keep their initial values if that load has not completed.
    /// </summary>
    public void StartPrivateGame()
    {
        var payload = new Dictionary<string, object>();
        payload.Add(C.KEY_MMID, _MMID);
        payload.Add(C.KEY_PLAYER_NAME, _myName);
        payload.Add(WebsocketMessageDispatcher.MessageConstant.PAYLOAD_KEY.GAME_MODE, GameMode.TREASURE_LUDO_v1.ToString());

        _Dispatcher.SendStartPrivatePayload(C.TYPE_START_PRIVATE, payload);
    }

    private void RollDiceForResult(Dictionary<string, object> payload) {
        TreasureLudoOnlineGameServiceUtils.RollDiceForResult(payload, _myPlayerID, _PlayerIDMapping, _Delegate);
    }

    private void SwitchPlayerTurn(Dictionary<string, object> payload)
    {
        // The callback resets the turn timer whenever the utility invokes it.
        TreasureLudoOnlineGameServiceUtils.SwitchPlayerTurn(payload, _myPlayerID, _PlayerIDMapping, _Delegate, () =>
        {
            ResetRollStartTime();
        });
    }

    /// <summary>
    /// Passes the seconds left on the turn timer, computed at this moment by GetTimeLeft.
    /// </summary>
    private void SetCurrentMoves(Dictionary<string, object> payload) {
        TreasureLudoOnlineGameServiceUtils.SetCurrentMoves(payload, _myPlayerID, GetTimeLeft(), _PlayerIDMapping,
            _Delegate);
    }

    private void UnlockPeg(Dictionary<string, object> payload) {
        TreasureLudoOnlineGameServiceUtils.UnlockPeg(payload, _myPlayerID, _PlayerIDMapping, _Delegate, () =>
        {
            ResetRollStartTime();
        });
    }

    private void MovePeg(Dictionary<string, object> payload) {
        TreasureLudoOnlineGameServiceUtils.MovePeg(payload, _myPlayerID, _PlayerIDMapping, _Delegate, () =>
        {
            ResetRollStartTime();
        });
    }

    private void ApplyBotMove(Dictionary<string, object> payload) {
        TreasureLudoOnlineGameServiceUtils.ApplyBotMove(payload, _PlayerIDMapping, _Delegate);
    }

    private void GameWon(Dictionary<string, object> payload) {
        TreasureLudoOnlineGameServiceUtils.GameWon(payload, _PlayerIDMapping, _Delegate, _Dispatcher);
    }

    private void OnReceivedEmoji(Dictionary<string, object> payload) {
        TreasureLudoOnlineGameServiceUtils.OnReceivedEmoji(payload, _PlayerIDMapping, _Delegate);
    }

    private void OnSessionTimedOut(Dictionary<string, object> payload) {
        TreasureLudoOnlineGameServiceUtils.OnSessionTimedOut(payload, _Delegate);
    }

    public void RequestPickChest(int playerID, bool rollDiceAgain, int result) {
         TreasureLudoOnlineGameServiceUtils.RequestPickChest(playerID, rollDiceAgain, _myPlayerID, _PlayerIDMapping, _Dispatcher, result);
        
    }
    
    public void SetDelegate(ITreasureLudoGameServiceDelegate d) {
        _Delegate = d;
    }

    /// <summary>
    /// Reads gem and chest positions straight from the begin payload; false marks a fresh game
    /// rather than a resume.
    /// </summary>
    private void SetupOnlineGame(PlayerSetupType pst, Dictionary<string, object> payload) {
        _GemPositions = GetArrayFromObjects(payload[C.KEY_GEMS_POSITIONS] as List<object>);
        _ChestPositions = GetArrayFromObjects(payload[C.KEY_PICK_CHEST_POSITIONS] as List<object>);
        _Delegate.StartGame(pst, GetPlayerProfiles(), activeCorners.ToArray(), _GemPositions, _ChestPositions, false, null, null , null);
    }
    
    /// <summary>
    /// Works like SetupOnlineGame, but reads positions from the nested game_state, uses the stored
    /// setup type and passes true for resume.
    /// </summary>
    private void SetupOnlineResumeGame(Dictionary<string, object> payload) {
        var gameState = payload["game_state"] as Dictionary<string , object>;
        _GemPositions = GetArrayFromObjects(gameState[C.KEY_GEMS_POSITIONS] as List<object>);
        _ChestPositions = GetArrayFromObjects(gameState[C.KEY_PICK_CHEST_POSITIONS] as List<object>);
        _Delegate.StartGame(_mypst, GetPlayerProfiles(), activeCorners.ToArray(), _GemPositions, _ChestPositions, true, null, null , null);
    }

    /// <summary>
    /// Converts each JSON number to int; Convert.ToInt32 throws on a non-numeric entry, and a null
    /// list throws in the foreach.
    /// </summary>
    private int[] GetArrayFromObjects(List<object> objects) {
        var ints = new List<int>();
        foreach (object o in objects) {
            ints.Add(Convert.ToInt32(o));
        }
        return ints.ToArray();
    }
    
    /// <summary>
    /// roomCode is used only for PRIVATE_TABLE_JOIN, and fromFile is not read.
    /// </summary>
    public void CreateGame(PlayerSetupType pst, Action<bool, string> onCreate, string roomCode, bool fromFile = false) {
        _MMAadharClient = MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance());
        // The MMID arrives in a callback, possibly after CreateGame returns; SetPlayerIDMapping
        // later needs _MMID to find this client's profile.
        _MMAadharClient.PostMMIDAndSecretLoaded((string mmid, string _) => {
            _MMID = mmid;
            _myName += _MMID;
        });
        _mypst = pst;
        RegisterHandlers();
        // Resume path: loads the saved mapping and corners instead of asking the server for a new
        // room, then asks the dispatcher to replace the player.
        if (LPStore.State.GameResumeAndAutoPlayState.ShouldOnlineResume) {
            _PlayerIDMapping = new PlayerIDMapping();
            _PlayerIDMapping.GetMapping();
            activeCorners = new List<int>();
            string activeCornerString =
                PersistentDB.getInstance().Get<string>(C.Persistence.KEY_LAST_ACTIVE_CORNERS, string.Empty);

            // KEY_LAST_ACTIVE_CORNERS is written by SetPlayerIDMapping as a JSON array such as
            // [0,2,3,1].
            List<object> active_corners = Json.Decode(activeCornerString) as List<object>;
            foreach (object active_corner in active_corners) {
                activeCorners.Add(Convert.ToInt32(active_corner));
            }

            ReplacePlayer();
        } else {
        string fbId = FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().fbId;
        string myName = FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().Name;
            // Create and join both report through onCreate; any other setup type does nothing
            // here.
            if (pst.Equals(PlayerSetupType.PRIVATE_TABLE_CREATE))
        {
            _Dispatcher.CreatePrivate(GameMode.TREASURE_LUDO_v1, pst, fbId, myName, (didCreate, reasonForFailure) =>
            {
                if (didCreate)
                {
                    onCreate(true, string.Empty);
                }
                else
                {
                    onCreate(false, reasonForFailure);
                }
            }, disconnectionError => { Debug.LogError("TreasureLudoOnlineGameService disconnected from server!"); });
        }
        else if (pst.Equals(PlayerSetupType.PRIVATE_TABLE_JOIN))
        {
            // An empty room code skips the join, and onCreate is not called.
            if (!roomCode.Equals(string.Empty))
            {
                _Dispatcher.JoinPrivate(roomCode, GameMode.TREASURE_LUDO_v1, pst, fbId, myName, (didCreate, reasonForFailure) =>
                {
                    if (didCreate)
                    {
                        onCreate(true, string.Empty);
                    }
                    else
                    {
                        onCreate(false, reasonForFailure);
                    }
                }, disconnectionError => { Debug.LogError("TreasureLudoOnlineGameService disconnected from server!"); });
            }
        }

        }
    }

    public void CreateGameFromFile(string filePath, PlayerSetupType pst, Action<bool, string> onCreate) {
        throw new NotSupportedException();
    }
    
    /// <summary>
    /// Only stores the callback; the game actually begins when the server's begin message reaches
    /// OnBeginGame.
    /// </summary>
    public void BeginGame(Action onBegin)
    {
        _onBegin = onBegin;
    }
    
    public void CloseConnection() {
        _Dispatcher.CloseConnection();
    }

    public void RestoreLoadedGame(string restoreFilePath) {
        throw new NotSupportedException();
    }

    public void RequestDiceRoll(int playerID) {
        TreasureLudoOnlineGameServiceUtils.RequestDiceRoll(playerID, _myPlayerID, _PlayerIDMapping, _Dispatcher);
    }

    public void GetCurrentMoves(int playerID) {
        TreasureLudoOnlineGameServiceUtils.GetCurrentMoves(playerID, _myPlayerID, _PlayerIDMapping, _Dispatcher);
    }

    public void ApplyMove(int playerID, int pegNumber, int move) {
        TreasureLudoOnlineGameServiceUtils.ApplyMove(playerID, pegNumber, move, _myPlayerID, _PlayerIDMapping,
            _Dispatcher);
    }

    public void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves) {
        TreasureLudoOnlineGameServiceUtils.GetBotSelectedMove(playerID, moves, _PlayerIDMapping, _Dispatcher);
    }
    
    public void SendEmoji(int playerID, EmojiState emoji) {
        TreasureLudoOnlineGameServiceUtils.SendEmoji(playerID, emoji, _PlayerIDMapping, _Dispatcher);
    }

   
    /// <summary>
    /// Builds the client-to-server player-ID mapping from the begin payload. The local player is
    /// always client 0 in corner 0, and the others follow in server-ID order, wrapping around. Also
    /// records the smart-bot and dice-bias flags for analytics.
    /// </summary>
    private PlayerIDMapping SetPlayerIDMapping(Dictionary<string, object> playerProfiles) {
        _PlayerIDMapping = new PlayerIDMapping();
        List<object> playerProfilesPayload = playerProfiles[C.KEY_PLAYER_PROFILES] as List<object>;
        AnalyticsState.getInstance()._isSmartBot = System.Convert.ToBoolean(playerProfiles[C.KEY_IS_SMART_BOT]);
        AnalyticsState.getInstance()._isDiceBias = System.Convert.ToBoolean(playerProfiles[C.KEY_IS_DICE_BIAS]);
        int totalPlayers = 4;
        
        int playerCount = playerProfilesPayload.Count;
        Dictionary<int, object> serverPlayerIDToProfileMap = new Dictionary<int, object>();

        // First pass: indexes each profile by server ID, collects MMIDs, and finds this client's
        // server ID by matching its MMID.
        foreach (object ppp in playerProfilesPayload) {
            //A Player Profile is serialized 
            Dictionary<string, object> playerProfileObject = ppp as Dictionary<string, object>;
            int serverPlayerID = Convert.ToInt32(playerProfileObject[C.KEY_SERVER_PLAYER_ID]);
            serverPlayerIDToProfileMap[serverPlayerID] = ppp;
            _ALLMMID.Add(Convert.ToString(playerProfileObject[C.KEY_MMID]));
            Debug.Log("Received MMId of player " + serverPlayerID + " is : " + _ALLMMID[serverPlayerID]);
            //Match MMID of players sent by server with MMID persisted on client.
            if (playerProfileObject[C.KEY_MMID].ToString().Equals(_MMID)) {
                _PlayerIDMapping.SetClientToServerPlayerId(_myPlayerID, serverPlayerID);
                myServerPlayerID = serverPlayerID;
                Debug.Log("my server id:" + myServerPlayerID);
            } 
        }
        activeCorners = new List<int>();
        //Set corner 1 for me
        activeCorners.Add(0);
        // Use Below Algorithm to set corners and thus imprint on on player_id - player_profile mapping
        for (int serverPlayerID = 0; serverPlayerID < serverPlayerIDToProfileMap.Count; serverPlayerID++) {
            var playerProfile = serverPlayerIDToProfileMap[serverPlayerID] as Dictionary<string, object>;
            // Offset of each player from this client's server ID. Example with 4 players and
            // myServerPlayerID 2: server 3 gives 1, so client 1 sits in corner 1; server 0 gives
            // -2, so client 2 sits in corner 2; server 1 becomes client 3 in corner 3;
            // activeCorners ends as [0,2,3,1].
            int localPlayerID = serverPlayerID - myServerPlayerID;
            int serverPlayerIDToMapTo = localPlayerID;
            if (serverPlayerID != myServerPlayerID) {
                // Negative offsets wrap two ways. The client ID wraps by playerCount, so client
                // IDs stay in 0..playerCount-1, while the corner wraps by the 4 board corners.
                // With 2 players and myServerPlayerID 1, server 0 becomes client 1 seated in
                // corner 3.
                if (localPlayerID < 0) {
                    serverPlayerIDToMapTo = playerCount + localPlayerID;
                    localPlayerID = totalPlayers + localPlayerID;
                }
                _PlayerIDMapping.SetClientToServerPlayerId(serverPlayerIDToMapTo, serverPlayerID);
                activeCorners.Add(localPlayerID);
            }
            
            // Checked for every profile, including this client's own, whose client ID is 0.
            var answer = Convert.ToBoolean(playerProfile[C.KEY_IS_FIRST_TURN]);
            if (answer) {
                _firstTurnPlayerID = serverPlayerIDToMapTo;
            }
        }
        PersistentDB.getInstance().Set<int>(C.Persistence.KEY_MY_SERVER_PLAYER_ID, myServerPlayerID);
        _PlayerIDMapping.SetMapping();
        // Persists the corners as JSON, which CreateGame's resume path decodes back into
        // activeCorners.
        PersistentDB.getInstance().Set<string>(C.Persistence.KEY_LAST_ACTIVE_CORNERS, Json.Encode(activeCorners));
        _PlayerIDMapping.ShowMapping();
        return _PlayerIDMapping;
    }

    /// <summary>
    /// Always fills four slots, whatever the player count: slot 0 is the local "You" and the others
    /// are networked friends. The images array is never filled, so every profileImage is null.
    /// </summary>
    private PlayerProfile[] GetPlayerProfiles() {
        Texture2D[] images = new Texture2D[4];

        PlayerProfile[] playerProfiles = new PlayerProfile[4];
        for (int playerID = 0; playerID < playerProfiles.Length; playerID++) {
            if (playerID == 0) {
                playerProfiles[playerID].name = "You";
                playerProfiles[playerID].isLocalPlayer = true;
                playerProfiles[playerID].isNetworkedPlayer = false;
                

            } else {
                playerProfiles[playerID].name = "Friend: " + playerID;
                playerProfiles[playerID].isLocalPlayer = false;
                playerProfiles[playerID].isNetworkedPlayer = true;
 
            }

            playerProfiles[playerID].profileImage = images[playerID];
            playerProfiles[playerID].countryCode = "IND";
            playerProfiles[playerID].isComputerPlayer = false;
            playerProfiles[playerID].lastDiceRoll = 0;
            playerProfiles[playerID].lastTurnDiceRolls = null;
        }
        return playerProfiles;
    }

    /// <summary>
    /// Returns the seconds left of the manual delay since the last timer reset, clamped at 0. With
    /// a delay of 10 and 3.5 seconds elapsed it returns 6.5; after 12 seconds it returns 0.
    /// </summary>
    private float GetTimeLeft()
    {
        var leftTime = C.GamePlay._MANUAL_DELAY -(DateTime.Now - _diceRollStartTime).TotalSeconds;
        return leftTime > 0 ? (float)leftTime : 0;
    }

    /// <summary>
    /// Also called from CreateGame's resume path.
    /// </summary>
    public void ReplacePlayer() {
        _Dispatcher.ReplacePlayer();
    }
}
