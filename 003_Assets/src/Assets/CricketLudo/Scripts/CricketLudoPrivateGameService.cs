/*
 * Runs the client side of a private Cricket Ludo match over the websocket dispatcher, forwarding
 * each server game message to a shared utility class and on to the UI delegate. CreateGame
 * registers the message handlers and either creates or joins a private room, or, on resume,
 * reloads the saved player mapping and corners and asks the server to replace the player. When the
 * begin-game message arrives, the server player list becomes a client-id and corner mapping;
 * player names, image links and corners are saved to PersistentDB so a reconnect can rebuild the
 * same view. A dice-roll start time, reset on turn changes and peg moves, drives the
 * remaining-time value sent with current moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.JSON;
using EE;
using TeldaLio;
using UnityEngine;
using Zenject;
using static WebsocketMessageDispatcher.MessageConstant;

public class CricketLudoPrivateGameService : ICricketLudoGameService
{
    /// <summary>
    /// Prefix for the display name; the MMID is appended once the callback in CreateGame delivers
    /// it.
    /// </summary>
    private string _myName = "player_";
    [Inject]
    private WebsocketMessageDispatcher _Dispatcher;
    
    [Inject]
    private CricketLudoGameState _GameState;
    
    private PlayerSetupType _mypst;
    
    /// <summary>
    /// Server-side id of the local player, found by matching profile MMIDs in SetPlayerIDMapping;
    /// stays -1 until a begin-game message is handled.
    /// </summary>
    private int myServerPlayerID = -1;
    private int _NoOfBallsForMatch = 3;
    /// <summary>
    /// MMIDs of every profile in server order, passed to StartAudioChat when the game begins.
    /// </summary>
    private List<string> _ALLMMID = new List<string>();
    private List<string> ImageUrl = new List<string>();
    /// <summary>
    /// Server player id for each entry of ImageUrl and PlayersName, kept in the same order.
    /// </summary>
    private List<int> ImageURlSequence = new List<int>();
    private List<string> PlayersName = new List<string>();
    private PlayerIDMapping _PlayerIDMapping;
    private int _firstTurnPlayerID;
    /// <summary>
    /// Corner indices occupied in this match, with the local player's corner 0 first; rebuilt from
    /// the server list or reloaded from PersistentDB on resume.
    /// </summary>
    private List<int> activeCorners;
    private ICricketLudoGameServiceDelegate _Delegate;
    /// <summary>
    /// Set whenever a turn or peg move restarts the timer; GetTimeLeft measures from it.
    /// </summary>
    private DateTime _diceRollStartTime;
    private int[] _RunoutOffset;
    private int[] _FreeHitOffset;
    private int[] _SafeCellOffsets;

    private MMAadharClient _MMAadharClient;

    private string _MMID;
    
    /// <summary>
    /// Never assigned in this class, so it keeps its default 0, which equals the client id the
    /// corner loop in SetPlayerIDMapping gives the local player.
    /// </summary>
    private int _myPlayerID;

    private void ResetRollStartTime()
    {
        _diceRollStartTime = DateTime.Now;
        Debug.Log("*TIMER RESET*");
    }

    /// <summary>
    /// Binds each server message type to its handler; CreateGame calls this before any room is
    /// created or joined.
    /// </summary>
    private void RegisterHandlers()
    {
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_BEGIN_GAME, OnBeginGame);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_ROLL_DICE_RESULT, RollDiceForResult);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SWITCH_TURN, SwitchPlayerTurn);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SET_CURRENT, SetCurrentMoves);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_UNLOCK_PEG, UnlockPeg);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_MOVE_PEG, MovePeg);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_ROLL_FREE_HIT_RESULT, RollFreeHitResult);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_GAME_WON, GameWon);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_GAME_TIE, HandleGameTie);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_UPDATE_BALLS_LEFT, UpdateBallsLeft);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_APPLY_BOT_MOVE, ApplyBotMove);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECEIVED_EMOJI, OnReceivedEmoji);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECEIVED_AUDIO_STATUS, OnReceivedAudioStatus);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SESSION_TIMED_OUT, OnSessionTimedOut);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_FIRST_PLAYER_TURN, OnReceivingFirstPlayerTurn);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECONNECTION, OnReconnect);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_GAME_WON_RESULT, OnReconnectGameWonResult);
        
    }

    /// <summary>
    /// The mapping must be built before SetupOnlineGame, since that passes activeCorners to
    /// StartGame. Enum.Parse throws if the server names a setup type this client lacks.
    /// </summary>
    private void OnBeginGame(Dictionary<string, object> payload)
    {
        _mypst = (PlayerSetupType)Enum.Parse(typeof(PlayerSetupType), payload[C.KEY_PLAYER_SETUP_TYPE].ToString());
        Debug.Log("player_setup_type proposed by server is " + _mypst.ToString());

        PlayerIDMapping x = SetPlayerIDMapping(payload);
        SetupOnlineGame(payload);
        _Delegate.SetPlayerProfiles(ImageUrl, ImageURlSequence, PlayersName);

        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_START);

        // Remembers this session's choices, mode and start time so a later launch can offer to
        // resume it.
        PersistentDB.getInstance().Set(C.Persistence.KEY_MY_LAST_CHOICE, PlayerSetupTypeUtils.GetChoice(_mypst).ToString());
        PersistentDB.getInstance().Set(C.Persistence.KEY_MY_LAST_PLAYER_CHOICE, PlayerSetupTypeUtils.GetPlayerChoice(_mypst).ToString());
        PersistentDB.getInstance().Set(C.Persistence.KEY_MY_LAST_MODE,LPUnidux.LPStore.State.Mode.CurrentMode.ToString());

        PersistentDB.getInstance().Set(C.Persistence.KEY_LAST_SESSION_TS, Utilities.LocalCurrentEpochInSeconds());
        PersistentDB.getInstance().Set(C.Persistence.KEY_LAST_IS_PRIVATE, true);

        _Delegate.StartAudioChat(_ALLMMID, x, null, true);
        // The local player starts with no manual delay and auto move on; otherwise the configured
        // manual delay and auto-move setting apply.
        if (_firstTurnPlayerID == _myPlayerID)
        {
            _Delegate.StartFirstPlayerTurn(_firstTurnPlayerID, true, C.GamePlay._TIMER_TOTAL_TIME, 0,
                C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }
        else
        {
            _Delegate.StartFirstPlayerTurn(_firstTurnPlayerID, false, C.GamePlay._TIMER_TOTAL_TIME,
                C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }

        // Set by BeginGame; it must have been called before this message arrives or this call
        // throws.
        _onBegin();
        ResetRollStartTime();
    }

    /// <summary>
    /// Rebuilds the board after a reconnect from the lists saved in SetPlayerIDMapping plus the
    /// server's game_state. It relies on activeCorners having been reloaded by the resume branch of
    /// CreateGame.
    /// </summary>
    private void OnReconnect(Dictionary<string, object> payload)
    {
        ImageUrl = GetListfromString(PersistentDB.getInstance().Get<String>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL, ""));
        List<string> lst6 = GetListfromString(PersistentDB.getInstance().Get<String>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL_SEQUNCE, ""));

        // int.Parse throws on any non-numeric entry, so the stored sequence must hold only ids.
        ImageURlSequence = lst6.Select(int.Parse).ToList();
        PlayersName = GetListfromString(PersistentDB.getInstance().Get<String>(C.Persistence.KEY_ALLPLAYER_NAME, ""));

        SetupOnlineResumeGame(payload);

        _Delegate.SetPlayerProfiles(ImageUrl, ImageURlSequence, PlayersName);

        var gameState = payload["game_state"] as Dictionary<string, object>;

        // A fresh mapping is loaded from persistence rather than reusing _PlayerIDMapping.
        PlayerIDMapping ma = new PlayerIDMapping();
        ma.GetMapping();

        _Delegate.RestoreGameState(gameState, ma);

        List<string> _ALLMMIDcopy = new List<string>();

        // Collects the server ids held in the mapping, as strings, in the mapping's enumeration
        // order.
        foreach (KeyValuePair<int, int> entry in ma.GetClientToServerMapping())
        {
            _ALLMMIDcopy.Add(entry.Value.ToString());
        }
        Dictionary<int, int> dict = new Dictionary<int, int>();
        foreach (KeyValuePair<string, object> entry in gameState)
        {
           string key= entry.Key.ToString();
           // Status entries carry the player id in the second '_'-separated part of the key; for a
           // key whose second part is 2, dict[2] receives that entry's value.
           if(key.Contains(C.KEY_PLAYER_STATUS))
            {
                int value = Convert.ToInt32(entry.Value);
                int playerid= Convert.ToInt32(entry.Key.Split('_')[1].ToString());
                dict[playerid] = value;
                
            }
        }

        _Delegate.StartAudioChat(_ALLMMIDcopy, ma,dict,true);

        // Treats the reconnect payload as a turn switch so the current turn and its timer resume.
        SwitchPlayerTurn(payload);

    }
  

    /// <summary>
    /// Stored lists are written with a trailing comma after every item, so the last, empty piece is
    /// dropped: "a,b," splits to a, b and an empty string, leaving a and b. An empty input yields
    /// one empty piece and returns an empty list.
    /// </summary>
    private List<string> GetListfromString(string ComaSeperatedString)
    {
        List<string> list = ComaSeperatedString.Split(',').ToList<string>();
        list.RemoveAt(list.Count - 1);
        return list;
    }
    /// <summary>
    /// Used when the match ended while the client was away: it restores profiles and the board,
    /// then shows the result through GameWon.
    /// </summary>
    private void OnReconnectGameWonResult(Dictionary<string, object> payload)
    {
        ImageUrl = GetListfromString(PersistentDB.getInstance().Get<String>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL, ""));
        List<string> imageseq = GetListfromString(PersistentDB.getInstance().Get<String>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL_SEQUNCE, ""));

        ImageURlSequence = imageseq.Select(int.Parse).ToList();
        PlayersName = GetListfromString(PersistentDB.getInstance().Get<String>(C.Persistence.KEY_ALLPLAYER_NAME, ""));
        SetupOnlineResumeGame(payload);

        _Delegate.SetPlayerProfiles(ImageUrl, ImageURlSequence, PlayersName);
        GameWon(payload);

    }
    /// <summary>
    /// Sends the MMID, display name, game mode and the Facebook id (under the image key) to request
    /// a private game start.
    /// </summary>
    public void StartPrivateGame()
    {
        #region Start Private Game payload construction and sending
        var payload = new Dictionary<string, object>();
        payload.Add(C.KEY_MMID, _MMID);
        payload.Add(C.KEY_PLAYER_NAME, _myName);
        payload.Add(PAYLOAD_KEY.GAME_MODE, GameMode.CRICKET_LUDO_v1.ToString());
        payload.Add(C.KEY_IMAGE_URL, FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().fbId);
        _Dispatcher.SendStartPrivatePayload(C.TYPE_START_PRIVATE, payload);
        #endregion
    }
    /// <summary>
    /// The handlers below forward each payload to the shared utility class with the local id, the
    /// mapping and the delegate; those given ResetRollStartTime restart the turn timer.
    /// </summary>
    void RollDiceForResult(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.RollDiceForResult(payload, _myPlayerID, _PlayerIDMapping, _Delegate);
    }

    void RollFreeHitResult(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.RollFreeHitResult(payload, _myPlayerID, _PlayerIDMapping, _Delegate);
    }

    void SwitchPlayerTurn(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.SwitchPlayerTurn(payload, _myPlayerID, _PlayerIDMapping, _Delegate,
            ResetRollStartTime);
    }

    void SetCurrentMoves(Dictionary<string, object> payload)
    {
        // Passes the seconds left in the current roll so the delegate can show or enforce the
        // remaining time.
        CricketLudoOnlineGameServiceUtils.SetCurrentMoves(payload, _myPlayerID, GetTimeLeft(), _PlayerIDMapping, _Delegate);
    }

    void UnlockPeg(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.UnlockPeg(payload, _myPlayerID, _PlayerIDMapping, _Delegate, ResetRollStartTime);
    }

    void MovePeg(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.MovePeg(payload, _myPlayerID, _PlayerIDMapping, _Delegate, ResetRollStartTime);
    }

    void UpdateBallsLeft(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.UpdateBallsLeft(payload, _Delegate);
    }

    void ApplyBotMove(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.ApplyBotMove(payload, _PlayerIDMapping, _Delegate);
    }

    void GameWon(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.GameWon(payload, _PlayerIDMapping, _Delegate, _Dispatcher);
    }

    void HandleGameTie(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.HandleGameTie(payload, _PlayerIDMapping, _Delegate);
    }
    void OnReceivedEmoji(Dictionary<string,object>payload)
    {
        CricketLudoOnlineGameServiceUtils.OnReceivedEmoji(payload, _PlayerIDMapping, _Delegate);
    }

    void OnReceivedAudioStatus(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.OnReceivedAudioStatus(payload, _PlayerIDMapping, _Delegate);
        Debug.LogError("--------------callback for audio chat received------------");
    }
    void OnSessionTimedOut(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.OnSessionTimedOut(payload,_Delegate);
    }
    void OnReceivingFirstPlayerTurn(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.OnReceivingFirstPlayerTurn(payload, _myPlayerID, _PlayerIDMapping, _Delegate);
    }

    public void SetDelegate(ICricketLudoGameServiceDelegate d)
    {
        _Delegate = d;
    }

    /// <summary>
    /// The MMID arrives asynchronously; SetPlayerIDMapping compares profiles with _MMID, so it must
    /// be loaded before the begin-game message is handled.
    /// </summary>
    public void CreateGame(PlayerSetupType pst, Action<bool, string> onCreate, string roomCode, bool fromFile = false)
    {
        _MMAadharClient = TeldaLio.MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance());

        _MMAadharClient.PostMMIDAndSecretLoaded((mmid, secret) => {
            _MMID = mmid;
            _myName += _MMID;
        });

        _mypst = pst;
        RegisterHandlers();
        // Resume path: reloads the saved mapping and corners instead of creating or joining a
        // room, and onCreate is not called on this path.
        if (LPUnidux.LPStore.State.GameResumeAndAutoPlayState.ShouldOnlineResume)
        {
            _PlayerIDMapping = new PlayerIDMapping();
            _PlayerIDMapping.GetMapping();
            activeCorners = new List<int>();
            string storedCornersString = PersistentDB.getInstance().Get(C.Persistence.KEY_LAST_ACTIVE_CORNERS, "");
            // Corners were saved as a JSON array by SetPlayerIDMapping; each decoded number is
            // converted back to int.
            List<object> storedCorners = Json.Decode(storedCornersString) as List<object>;
            foreach (object corner in storedCorners)
            {
                activeCorners.Add(Convert.ToInt32(corner));
            }
            ReplacePlayer();
        }
        else
        {


            string fbId = FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().fbId;
            string name = FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().Name;
            if (pst.Equals(PlayerSetupType.PRIVATE_TABLE_CREATE))
            {
                _Dispatcher.CreatePrivate(GameMode.CRICKET_LUDO_v1, pst, fbId, name, (didCreate, reasonForFailure) => {
                    if (didCreate)
                    {
                        onCreate(true, string.Empty);
                    }
                    else
                    {
                        onCreate(false, reasonForFailure);
                    }
                }, (String disconnectionError) => {
                    Debug.LogError("CricketLudoOnlineGameService disconnected from server!");
                });
            }
            else if (pst.Equals(PlayerSetupType.PRIVATE_TABLE_JOIN) && !roomCode.Equals(string.Empty))
            {
                _Dispatcher.JoinPrivate(roomCode, GameMode.CRICKET_LUDO_v1, pst, fbId, name, (didCreate, reasonForFailure) => {
                    if (didCreate)
                    {
                        onCreate(true, string.Empty);
                    }
                    else
                    {
                        onCreate(false, reasonForFailure);
                    }
                }, (String disconnectionError) => {
                    Debug.LogError("CricketLudoOnlineGameService disconnected from server!");
                });
            }
        }
    }
    /// <summary>
    /// Private games cannot be loaded from a file; this method and RestoreLoadedGame always throw.
    /// </summary>
    public void CreateGameFromFile(string filePath, PlayerSetupType pst, Action<bool, string> onCreate)
    {
        throw new NotSupportedException();
    }

    private Action _onBegin;

    /// <summary>
    /// Only stores the callback; OnBeginGame runs it once the server starts the match.
    /// </summary>
    public void BeginGame(Action onBegin)
    {
        _onBegin = onBegin;
    }

    public void CloseConnection()
    {
        _Dispatcher.CloseConnection();
    }

    public void RequestDiceRoll(int playerID)
    {
        CricketLudoOnlineGameServiceUtils.RequestDiceRoll(playerID, _myPlayerID, _PlayerIDMapping, _Dispatcher);
    }

    public void GetCurrentMoves(int playerID)
    {
        CricketLudoOnlineGameServiceUtils.GetCurrentMoves(playerID, _myPlayerID, _PlayerIDMapping, _Dispatcher);
    }

    public void ApplyMove(int playerID, int pegNumber, int move)
    {
        CricketLudoOnlineGameServiceUtils.ApplyMove(playerID, pegNumber, move, _myPlayerID, _PlayerIDMapping, _Dispatcher);
    }

    public void RestoreLoadedGame(string restoreFilePath)
    {
        throw new NotSupportedException();
    }

    public void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves)
    {
        CricketLudoOnlineGameServiceUtils.GetBotSelectedMove(playerID, moves, _PlayerIDMapping, _Dispatcher);
    }

    public void RequestFreeHit(int playerID, bool rollDiceAgain, int result)
    {
        CricketLudoOnlineGameServiceUtils.RequestFreeHit(playerID, rollDiceAgain, _myPlayerID, _PlayerIDMapping, _Dispatcher, result);
    }

    public void GameTie(List<int> winnerPlayerIDs, List<int> loserPlayerIDs)
    {
        CricketLudoOnlineGameServiceUtils.GameTie(winnerPlayerIDs, loserPlayerIDs, _PlayerIDMapping, _Dispatcher);
    }

    /// <summary>
    /// Builds four placeholder profiles whatever the player count: slot 0 is the local "You", slots
    /// 1 to 3 are networked friends. Their images stay null because the texture array is never
    /// filled.
    /// </summary>
    private PlayerProfile[] GetPlayerProfiles()
    {
        Texture2D[] _profileImage = new Texture2D[4];
        PlayerProfile[] _playerProfiles = new PlayerProfile[4];
        for (int i = 0; i < _playerProfiles.Length; ++i)
        {
            if (i == 0)
            {
                _playerProfiles[i].name = "You";
                _playerProfiles[i].isLocalPlayer = true;
                _playerProfiles[i].isNetworkedPlayer = false;
            }
            else
            {
                _playerProfiles[i].name = "Friend: " + i;
                _playerProfiles[i].isLocalPlayer = false;
                _playerProfiles[i].isNetworkedPlayer = true;
            }
            _playerProfiles[i].profileImage = _profileImage[i];
            _playerProfiles[i].countryCode = "IND";
            _playerProfiles[i].isComputerPlayer = false;
            _playerProfiles[i].lastDiceRoll = 0;
            _playerProfiles[i].lastTurnDiceRolls = null;
        }

        return _playerProfiles;
    }

    public void SendEmoji(int playerID, EmojiState emoji)
    {
        CricketLudoOnlineGameServiceUtils.SendEmoji(playerID, emoji, _PlayerIDMapping, _Dispatcher);
    }

    public void SendAudioStatus(int playerID, CallStatus status)
    {
        CricketLudoOnlineGameServiceUtils.SendAudioStatus(playerID, status, _PlayerIDMapping, _Dispatcher);
    }
    
    /// <summary>
    /// Seconds left in the current roll, floored at 0; with a total of 10 and 4 seconds elapsed it
    /// returns 6, and after 12 seconds it returns 0.
    /// </summary>
    private float GetTimeLeft()
    {
        float timeLeft = C.GamePlay._TIMER_TOTAL_TIME - (float)((DateTime.Now - _diceRollStartTime).TotalSeconds);
        return (timeLeft > 0) ? timeLeft : 0;
    }

    /// <summary>
    /// Turns the server profile list into the client mapping, saves the name, image and id lists,
    /// and fills activeCorners with the local player in corner 0.
    /// </summary>
    private PlayerIDMapping SetPlayerIDMapping(Dictionary<string, object> playerProfiles)
    {
        string imageurl = string.Empty;
        string imageurlsequence = string.Empty;
        string PlayerName = string.Empty;
        AnalyticsState.getInstance().ResetGameplayData();
        _PlayerIDMapping = new PlayerIDMapping();
        List<object> profileList = playerProfiles[C.KEY_PLAYER_PROFILES] as List<object>;
        AnalyticsState.getInstance()._isSmartBot = Convert.ToBoolean(playerProfiles[C.KEY_IS_SMART_BOT]);
        AnalyticsState.getInstance()._isDiceBias = Convert.ToBoolean(playerProfiles[C.KEY_IS_DICE_BIAS]);

        int NoOfCornersInCricket = 4;
        int noOfActivePlayersInCricket = profileList.Count;
        AnalyticsState.getInstance().ResetGameplayData();
        AnalyticsState.getInstance()._totalPlayersCount = noOfActivePlayersInCricket;
        // Trims the score list to the active player count; GetRange throws if fewer scores exist.
        AnalyticsState.getInstance()._scores = AnalyticsState.getInstance()._scores.GetRange(0, noOfActivePlayersInCricket);
        Dictionary<int, object> indexToPlayerProfile = new Dictionary<int, object>();
        foreach (object profileObject in profileList)
        {
            Dictionary<string, object> profile = profileObject as Dictionary<string, object>;

            int serverPlayerId = Convert.ToInt32(profile[C.KEY_SERVER_PLAYER_ID]);
            // Keyed by server id so the corner loop below can walk profiles in server order.
            indexToPlayerProfile[serverPlayerId] = profileObject;


            _ALLMMID.Add(Convert.ToString(profile[C.KEY_MMID]));
            PlayersName.Add(Convert.ToString(profile[C.KEY_PLAYER_NAME]));
            // Players with an image id get a 128 by 128 Facebook picture link; others get an empty
            // string so positions stay aligned with PlayersName.
            if (profile.ContainsKey(C.KEY_IMAGE_URL) && !string.IsNullOrEmpty(Convert.ToString(profile[C.KEY_IMAGE_URL])))
            {
               
                string url = "https://graph.facebook.com/v2.6/";
                
                string icon = Convert.ToString(profile[C.KEY_IMAGE_URL]) + "/picture?height=128" + "&width=128";
                string finalUrl=url + icon;
                 ImageUrl.Add(finalUrl);
            }
            else
            {
                ImageUrl.Add(String.Empty);
            }
            ImageURlSequence.Add(serverPlayerId);


            // Matching the MMID identifies the local player and records its server id.
            if (profile[C.KEY_MMID].ToString().Equals(_MMID))
            {
                _PlayerIDMapping.SetClientToServerPlayerId(_myPlayerID, serverPlayerId);
                myServerPlayerID = serverPlayerId;
                Debug.Log("my server id:" + myServerPlayerID);
            }

            _PlayerIDMapping.SetPlayerInBotList(serverPlayerId, false);
        }

        // Each list is joined with a trailing comma after every item, the form GetListfromString
        // expects when reading back.
        foreach (string str in ImageUrl)
        {
            imageurl = imageurl + str + ",";

        }
        foreach (int sequenceIndex in ImageURlSequence)
        {
            imageurlsequence = imageurlsequence + sequenceIndex + ",";
        }
        foreach (string listofplayers in PlayersName)
        {
            PlayerName = PlayerName + listofplayers + ",";

        }
        PersistentDB.getInstance().Set(C.Persistence.KEY_ALLPLAYER_IMAGE_URL, imageurl);
        PersistentDB.getInstance().Set(C.Persistence.KEY_ALLPLAYER_IMAGE_URL_SEQUNCE, imageurlsequence);
        PersistentDB.getInstance().Set(C.Persistence.KEY_ALLPLAYER_NAME, PlayerName);


        activeCorners = new List<int>();
        activeCorners.Add(0);
        // Assumes server ids run from 0 to Count-1; a gap makes the lookup throw. Each player's
        // offset from the local server id gives its seat: with 3 players and local server id 1,
        // server 0 has offset -1, so client id 3-1=2 and corner 4-1=3, while server 2 gets client
        // id 1 and corner 1, giving activeCorners [0, 3, 1].
        for (int serverPlayerIndex = 0; serverPlayerIndex < indexToPlayerProfile.Count; ++serverPlayerIndex)
        {
            Dictionary<string, object> profile = indexToPlayerProfile[serverPlayerIndex] as Dictionary<string, object>;

            int storedServerPlayerId = serverPlayerIndex - myServerPlayerID;
            int _myClientId = storedServerPlayerId;
            _PlayerIDMapping.SetCornerIdForServerID(myServerPlayerID, 0);
            if (serverPlayerIndex != myServerPlayerID)
            {
                if (storedServerPlayerId < 0)
                {
                    _myClientId = noOfActivePlayersInCricket + storedServerPlayerId;
                    storedServerPlayerId = NoOfCornersInCricket + storedServerPlayerId;
                }

                _PlayerIDMapping.SetCornerIdForServerID(serverPlayerIndex, storedServerPlayerId);

                _PlayerIDMapping.SetClientToServerPlayerId(_myClientId, serverPlayerIndex);

                // In a two-player game the opponent's corner in the mapping is replaced by corner
                // 2.
                if (noOfActivePlayersInCricket == 2 && serverPlayerIndex != myServerPlayerID)
                {
                    _PlayerIDMapping.SetCornerIdForServerID(serverPlayerIndex, 2);
                }

                activeCorners.Add(storedServerPlayerId);
            }


            // The first-turn flag picks which client id starts; the local player's client id here
            // is 0.
            bool isFirstTurn = Convert.ToBoolean(profile[C.KEY_IS_FIRST_TURN]);
            if (isFirstTurn)
            {
                _firstTurnPlayerID = _myClientId;
            }
        }

        AnalyticsState.getInstance()._totalPlayersCount = noOfActivePlayersInCricket;
        AnalyticsState.getInstance()._scores = AnalyticsState.getInstance()._scores.GetRange(0, noOfActivePlayersInCricket);

        PersistentDB.getInstance().Set(C.Persistence.KEY_MY_SERVER_PLAYER_ID, myServerPlayerID);
        // Saves the mapping so OnReconnect and the resume path can restore it with GetMapping.
        _PlayerIDMapping.SetMapping();
        PersistentDB.getInstance().Set(C.Persistence.KEY_LAST_ACTIVE_CORNERS, Json.Encode(activeCorners));

        _PlayerIDMapping.ShowMapping();

        return _PlayerIDMapping;
    }

    /// <summary>
    /// Resume variant: reads the offsets and balls left from the nested game_state and tells
    /// StartGame it is resuming.
    /// </summary>
    private void SetupOnlineResumeGame(Dictionary<string, object> payload)
    {
        var gameState = payload["game_state"] as Dictionary<string, object>;
        _RunoutOffset = GetArrayFromObjects(gameState[C.KEY_RUNOUT_OFFSETS] as List<object>);
        _FreeHitOffset = GetArrayFromObjects(gameState[C.KEY_FREE_HIT_OFFSETS] as List<object>);
        _NoOfBallsForMatch = Convert.ToInt32(gameState[C.KEY_GAME_STATE_BALLS_LEFT]);
        _Delegate.StartGame(_NoOfBallsForMatch, _mypst, GetPlayerProfiles(), activeCorners.ToArray(), _RunoutOffset, _FreeHitOffset, true, ImageUrl, ImageURlSequence, PlayersName);
    }

    /// <summary>
    /// Fresh-match variant: reads the offsets and the full ball count from the top level of the
    /// payload.
    /// </summary>
    private void SetupOnlineGame(Dictionary<string, object> payload)
    {
        _RunoutOffset = GetArrayFromObjects(payload[C.KEY_RUNOUT_OFFSETS] as List<object>);
        _FreeHitOffset = GetArrayFromObjects(payload[C.KEY_FREE_HIT_OFFSETS] as List<object>);
        _NoOfBallsForMatch = Convert.ToInt32(payload[C.KEY_BALLS_FOR_MATCH]);
        _Delegate.StartGame(_NoOfBallsForMatch, _mypst, GetPlayerProfiles(), activeCorners.ToArray(), _RunoutOffset, _FreeHitOffset, false, ImageUrl, ImageURlSequence, PlayersName);
    }

    /// <summary>
    /// Converts decoded JSON numbers to ints; the list must be non-null, so a missing or non-list
    /// value throws.
    /// </summary>
    private int[] GetArrayFromObjects(List<object> objects)
    {
        List<int> intList = new List<int>();
        foreach (object obj in objects)
        {
            intList.Add(Convert.ToInt32(obj));
        }
        return intList.ToArray();
    }

    /// <summary>
    /// Asks the server through the dispatcher to put this client back into its running game.
    /// </summary>
    public void ReplacePlayer()
    {
        _Dispatcher.ReplacePlayer();
    }
}
