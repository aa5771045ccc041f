/*
 * Runs the client side of a private online Ludo table. It asks the server to create or join a
 * room, or to replace a player when resuming, then subscribes handlers for the server's game
 * messages and forwards each one to shared helpers and to a delegate that drives the board. When
 * the begin message arrives, the player profiles become a mapping between server player ids, local
 * seats and board corners. That mapping, the names, the image URLs and the corners are kept in
 * persistent storage so a reconnect can rebuild the board. Outgoing actions go through the same
 * helpers and the injected dispatcher, and a roll timer that turn events reset supplies the time
 * left reported with current moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Gameplay;
using static LPUnidux;
using UnityEngine.Purchasing.Extension;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

/// <summary>
/// Most handlers read _PlayerIDMapping and _Delegate, so they rely on SetDelegate and on either the
/// begin message or CreateGame's resume path having set them first.
/// </summary>
public class SimpleLudoPrivateGameService : ISimpleLudoGameService
{
    /// <summary>
    /// CreateGame's MMID callback appends the MMID to this prefix before StartPrivateGame sends it
    /// as the player name.
    /// </summary>
    string _myName = "player_";

    /// <summary>
    /// Filled in SetPlayerIDMapping by matching a profile's MMID against _MMID, and stays -1 if no
    /// profile matches.
    /// </summary>
    private int myServerPlayerID = -1;

    [Inject]
    WebsocketMessageDispatcher _Dispatcher = null;

    ISimpleLudoGameServiceDelegate _Delegate = null;
    /// <summary>
    /// Stays at DateTime.MinValue until the first reset, so GetTimeLeft returns 0 before any turn
    /// has started.
    /// </summary>
    DateTime _diceRollStartTime = DateTime.MinValue;
    PlayerSetupType _mypst = PlayerSetupType.LOCAL_CPU;
    PlayerIDMapping _PlayerIDMapping = null;
    /// <summary>
    /// Holds a local seat, not a server id: SetPlayerIDMapping stores the defaultCorner of the
    /// profile flagged as first turn.
    /// </summary>
    int _firstTurnPlayerID = -1;
    /// <summary>
    /// Corners in use, with the local seat first at corner 0. It is null until SetPlayerIDMapping
    /// or the resume path in CreateGame fills it, and SetupOnlineGame calls ToArray on it.
    /// </summary>
    private List<int> activeCorners = null;
	/// <summary>
	/// Holds the MMID of each profile in the order of the server's list, and OnBeginGame hands them
	/// to audio chat.
	/// </summary>
	private List<string> _ALLMMID  = new List<string>();
    /// <summary>
    /// ImageUrl, ImageURlSequence and PlayersName run in parallel in profile order, and
    /// ImageURlSequence holds each profile's server player id. SetPlayerIDMapping appends to them
    /// without clearing, and the reconnect handlers replace them from storage.
    /// </summary>
    private List<string> ImageUrl = new List<string>();
    private List<int> ImageURlSequence = new List<int>();
    private List<string> PlayersName = new List<string>();
	private TeldaLio.MMAadharClient _MMAadharClient = null;
	string _MMID = null;
	/// <summary>
	/// Local seat of this client. SetPlayerIDMapping maps it to this client's server id, and it is
	/// compared with _firstTurnPlayerID.
	/// </summary>
	int _myPlayerID = 0;
	/// <summary>
	/// Set by BeginGame and invoked from OnBeginGame.
	/// </summary>
	Action _onBegin = null;
	private void ResetRollStartTime()
    {
        // Uses the local clock, and GetTimeLeft measures against the same clock.
        _diceRollStartTime = DateTime.Now;
        Debug.Log("*TIMER RESET*");
    }

    private void RegisterHandlers()
    {
        // Each server message type gets one private handler. The reconnection and game-won-result
        // messages rebuild the board from persisted data before acting.
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_BEGIN_GAME, OnBeginGame);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_ROLL_DICE_RESULT, RollDiceForResult);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SWITCH_TURN, SwitchPlayerTurn);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SET_CURRENT, SetCurrentMoves);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_UNLOCK_PEG, UnlockPeg);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_MOVE_PEG, MovePeg);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_GAME_WON, GameWon);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_APPLY_BOT_MOVE, ApplyBotMove);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECEIVED_EMOJI, OnReceivedEmoji);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECEIVED_AUDIO_STATUS, OnReceivedAudioStatus);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SESSION_TIMED_OUT, OnSessionTimedOut);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECONNECTION, OnReconnect);
		_Dispatcher.AddGameMessageSubscriber(C.TYPE_GAME_WON_RESULT, OnReconnectGameWonResult);
	}

    private void OnBeginGame(Dictionary<string, object> payload)
    {
        // The setup type sent by the server replaces the one passed to CreateGame.
        _mypst =
        (PlayerSetupType)Enum.Parse(typeof(PlayerSetupType),
        payload[C.KEY_PLAYER_SETUP_TYPE].ToString());
        Debug.Log("player_setup_type proposed by server is " + _mypst);
        // Must run before SetupOnlineGame, because it fills the profile lists and activeCorners
        // that the setup reads.
        PlayerIDMapping playerIDMapping = SetPlayerIDMapping(payload);
        SetupOnlineGame(_mypst);
        _Delegate.SetPlayerProfiles(ImageUrl, ImageURlSequence, PlayersName);
        // Records the choice, player choice, mode, session time and the private flag of this
        // session in persistent storage.
        TeldaLio.PersistentDB.getInstance().Set<string>(C.Persistence.KEY_MY_LAST_CHOICE, PlayerSetupTypeUtils.GetChoice(_mypst).ToString());
        TeldaLio.PersistentDB.getInstance().Set<string>(C.Persistence.KEY_MY_LAST_PLAYER_CHOICE, PlayerSetupTypeUtils.GetPlayerChoice(_mypst).ToString());
        TeldaLio.PersistentDB.getInstance().Set<string>(C.Persistence.KEY_MY_LAST_MODE, LPStore.State.Mode.CurrentMode.ToString());
        TeldaLio.PersistentDB.getInstance().Set<long>(C.Persistence.KEY_LAST_SESSION_TS, Utilities.LocalCurrentEpochInSeconds());
        TeldaLio.PersistentDB.getInstance().Set<bool>(C.Persistence.KEY_LAST_IS_PRIVATE, true);
        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_START);
        _Delegate.StartAudioChat(_ALLMMID, playerIDMapping, null, true);
        // When the local seat goes first, the manual delay is 0 and auto play is on. Otherwise the
        // configured delay and auto-move setting apply.
        if (_firstTurnPlayerID == _myPlayerID)
        {
            _Delegate.StartFirstPlayerTurn(
              _firstTurnPlayerID,
              true,
              C.GamePlay._TIMER_TOTAL_TIME,
              0f, // MANUAL DELAY SHOULD BE 0 FOR FIRST TURN ONLY
              C.GamePlay._BOT_DELAY,
              true, // AUTO PLAY SHOULD BE TRUE FOR FIRST TURN ONLY
              C.GamePlay._SHOW_TIMER,
              C.GamePlay._TIMER_TOTAL_TIME
            );
        }
        else
        {
            _Delegate.StartFirstPlayerTurn(
              _firstTurnPlayerID,
              false,
              C.GamePlay._TIMER_TOTAL_TIME,
              C.GamePlay._MANUAL_DELAY,
              C.GamePlay._BOT_DELAY,
              C.GamePlay._ENABLE_AUTO_MOVE,
              C.GamePlay._SHOW_TIMER,
              C.GamePlay._TIMER_TOTAL_TIME
            );
        }
		// BeginGame must have been called before the begin message arrives, because _onBegin is
		// invoked without a null check.
		_onBegin.Invoke();
        // Starts the roll window for the first turn, and GetTimeLeft counts from this point.
        ResetRollStartTime();
    }

    private void OnReconnect(Dictionary<string, object> payload)
    {
        // Reads back the comma-joined strings that SetPlayerIDMapping stored. int.Parse then turns
        // the stored server ids back into numbers.
        ImageUrl = GetListfromString(TeldaLio.PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL, String.Empty));
        List<string> imageUrlSequence = GetListfromString(TeldaLio.PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL_SEQUNCE, String.Empty));
        ImageURlSequence = imageUrlSequence.Select(int.Parse).ToList();
        PlayersName = GetListfromString(TeldaLio.PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_NAME, String.Empty));
        // Here _mypst and activeCorners come from CreateGame and its resume path, since no begin
        // message has set them in this session.
        SetupOnlineGame(_mypst);
        _Delegate.SetPlayerProfiles(ImageUrl, ImageURlSequence, PlayersName);
        Dictionary<string, object> gameState = payload["game_state"] as Dictionary<string, object>;
        // Rebuilt through GetMapping, the counterpart of the SetMapping call in
        // SetPlayerIDMapping.
        _PlayerIDMapping = new PlayerIDMapping();
        _PlayerIDMapping.GetMapping();
        _Delegate.RestoreGameState(gameState, _PlayerIDMapping);
        // Builds the list from the mapping's values, which are server player ids as strings.
        // OnBeginGame passes the MMIDs here instead.
        List<string> mmid = new List<string>();
        foreach (KeyValuePair<int, int> kvp in _PlayerIDMapping.GetClientToServerMapping())
        {
            mmid.Add(kvp.Value.ToString());
        }
        Dictionary<int, int> playerStatus = new Dictionary<int, int>();
        // Collects a status for each player from the game-state entries whose key contains the
        // player-status key.
        foreach (KeyValuePair<string, object> data in gameState)
        {
            string key = data.Key.ToString();
            if (key.Contains(C.KEY_PLAYER_STATUS))
            {
                int status = Convert.ToInt32(data.Value);
                // The second underscore-separated segment of the key is parsed as the player id.
                int pid = Convert.ToInt32(data.Key.Split('_')[1].ToString());
                playerStatus[pid] = status;
            }
        }
        _Delegate.StartAudioChat(mmid, _PlayerIDMapping, playerStatus, true);
        // Treats the reconnection payload as a turn switch, so the current turn is applied and the
        // roll timer can be reset.
        SwitchPlayerTurn(payload);
    }
    /// <summary>
    /// Expects each entry followed by a comma, as SetPlayerIDMapping writes them. For example,
    /// "A,B," splits into "A", "B" and an empty tail, and removing the last element leaves A and B.
    /// </summary>
    private List<string> GetListfromString(string ComaSeperatedString)
    {
        List<string> returnList = ComaSeperatedString.Split(',').ToList();
        // For an empty stored string, Split returns one empty element, so the result is an empty
        // list.
        returnList.RemoveAt(returnList.Count-1);
        return returnList;
    }

    /// <summary>
    /// Rebuilds the board from persisted profiles before showing the result, because a client that
    /// reconnects after the game ended has no profiles in memory.
    /// </summary>
    private void OnReconnectGameWonResult (Dictionary<string, object> payload)
    {
        ImageUrl = GetListfromString(TeldaLio.PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL, String.Empty));
        List<string> imageUrlSequence = GetListfromString(TeldaLio.PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL_SEQUNCE, String.Empty));
        ImageURlSequence = imageUrlSequence.Select(int.Parse).ToList();
        PlayersName = GetListfromString(TeldaLio.PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_NAME, String.Empty));
        SetupOnlineGame(_mypst);
        _Delegate.SetPlayerProfiles(ImageUrl, ImageURlSequence, PlayersName);
        GameWon(payload);
    }
    /// <summary>
    /// Uses _MMID and _myName, which are only set once the MMID callback registered in CreateGame
    /// has run.
    /// </summary>
    public void StartPrivateGame()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add(C.KEY_MMID, _MMID);
        data.Add(C.KEY_PLAYER_NAME, _myName);
        data.Add(WebsocketMessageDispatcher.MessageConstant.PAYLOAD_KEY.GAME_MODE, GameMode.SIMPLE_LUDO_v1.ToString());
        _Dispatcher.SendStartPrivatePayload(C.TYPE_START_PRIVATE, data);
    }

    public void CreateGameFromFile(string filePath, PlayerSetupType pst, Action<bool, string> onCreate)
    {
        LudoLogger.ImplementationMissingException("SimpleLudoPrivateGameService", "CreateGameFromFile");
    }

    public void RestoreLoadedGame(string restoreFilePath)
    {
        LudoLogger.ImplementationMissingException("SimpleLudoPrivateGameService", "RestoreLoadedGame");
    }

    private void RollDiceForResult(Dictionary<string, object> payload)
    {
        // Hands the payload to the shared helper together with the local seat, the mapping and the
        // delegate.
        SimpleLudoOnlineGameServiceUtils.RollDiceForResult(
          payload,
          _myPlayerID,
          _PlayerIDMapping,
          _Delegate
          );
    }

    private void SwitchPlayerTurn(Dictionary<string, object> payload)
    {
        // Passes ResetRollStartTime as the callback the helper can use to restart the roll window
        // on a turn change.
        SimpleLudoOnlineGameServiceUtils.SwitchPlayerTurn(
          payload,
          _myPlayerID,
          _PlayerIDMapping,
          _Delegate,
          () =>
          {
              ResetRollStartTime();
          }
        );
    }

    private void SetCurrentMoves(Dictionary<string, object> payload)
    {
        // The time left is computed when the message arrives, from the last roll-window reset.
        SimpleLudoOnlineGameServiceUtils.SetCurrentMoves(
          payload,
          _myPlayerID,
          GetTimeLeft(),
          _PlayerIDMapping,
          _Delegate
        );
    }

    private void UnlockPeg(Dictionary<string, object> payload)
    {
        // Like SwitchPlayerTurn, this hands the roll-timer reset to the helper as its callback.
        SimpleLudoOnlineGameServiceUtils.UnlockPeg(
          payload,
          _myPlayerID,
          _PlayerIDMapping,
          _Delegate,
          () =>
          {
              ResetRollStartTime();
          }
        );
    }

    private void MovePeg(Dictionary<string, object> payload)
    {
        SimpleLudoOnlineGameServiceUtils.MovePeg(
          payload,
          _myPlayerID,
          _PlayerIDMapping,
          _Delegate,
          () =>
          {
              ResetRollStartTime();
          }
        );
    }

    private void ApplyBotMove(Dictionary<string, object> payload)
    {
        // Bot moves, emoji and audio status are handled without the local seat, so only the
        // mapping and the delegate are passed.
        SimpleLudoOnlineGameServiceUtils.ApplyBotMove(
          payload,
          _PlayerIDMapping,
          _Delegate
        );
    }

    private void GameWon(Dictionary<string, object> payload)
    {
        // The dispatcher is passed as well, so the helper can talk to the server when the game
        // ends.
        SimpleLudoOnlineGameServiceUtils.GameWon(
          payload,
          _PlayerIDMapping,
          _Delegate,
          _Dispatcher
        );
    }

    private void OnReceivedEmoji(Dictionary<string, object> payload)
    {
        SimpleLudoOnlineGameServiceUtils.OnReceivedEmoji(
          payload,
          _PlayerIDMapping,
          _Delegate
        );
    }
    private void OnReceivedAudioStatus(Dictionary<string, object> payload)
    {
        SimpleLudoOnlineGameServiceUtils.OnReceivedAudioStatus(
          payload,
          _PlayerIDMapping,
          _Delegate
        );
    }

    private void OnSessionTimedOut(Dictionary<string, object> payload)
    {
        // A timeout needs neither the mapping nor the local seat.
        SimpleLudoOnlineGameServiceUtils.OnSessionTimedOut(
          payload,
          _Delegate
        );

    }

    public void SetDelegate(ISimpleLudoGameServiceDelegate d)
    {
        // Must be set before any server message arrives, since every handler and SetupOnlineGame
        // dereference _Delegate.
        _Delegate = d;
    }

    private void SetupOnlineGame(PlayerSetupType pst)
    {
        _Delegate.StartGame(pst, GetPlayerProfiles(), activeCorners.ToArray(), ImageUrl, ImageURlSequence, PlayersName, 0);
    }

    public void CreateGame(PlayerSetupType pst, Action<bool, string> onCreate, string roomCode, bool fromFile = false)
    {
		// The MMID arrives asynchronously. SetPlayerIDMapping compares profiles against it, so it
		// has to be loaded before the begin message.
		_MMAadharClient = TeldaLio.MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance());
		_MMAadharClient.PostMMIDAndSecretLoaded((mmid,_)=>{
			_MMID = mmid;
			_myName+=_MMID;
		});
        // Kept for the resume path. OnBeginGame overwrites it with the server's value.
        _mypst = pst;
        // Handlers are subscribed before the create, join or replace request is sent.
        RegisterHandlers();
        // Resume path: the mapping and corners come from storage instead of from a begin message,
        // and the server is asked to replace the player.
        if (LPStore.State.GameResumeAndAutoPlayState.ShouldOnlineResume)
        {
            _PlayerIDMapping = new PlayerIDMapping();
            _PlayerIDMapping.GetMapping();
            activeCorners = new List<int>();
            string cornerList = TeldaLio.PersistentDB.getInstance().Get<string>(C.Persistence.KEY_LAST_ACTIVE_CORNERS, String.Empty);
            // Decodes the JSON array written at the end of SetPlayerIDMapping. Each element comes
            // back as an object, hence Convert.ToInt32.
            List<object> cornerListDecoded = BestHTTP.JSON.Json.Decode(cornerList) as List<object>;
            foreach (object o in cornerListDecoded)
            {
                activeCorners.Add(Convert.ToInt32(o));
            }
            ReplacePlayer();
        }
        else
        {
            GameMode myGameMode;
            // The SHORT mode selects the short game mode, and any other mode selects the simple
            // one.
            if (LPState.Mode.CurrentMode == ModesState.Modes.SHORT)
            {   myGameMode = GameMode.SHORT_LUDO_v1;    }
            else
            {   myGameMode = GameMode.SIMPLE_LUDO_v1;   }

            // The player id and name sent to the server come from the Facebook login info.
            string playerID = FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().fbId;
            string playerName = FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().Name;

            if (pst.Equals(PlayerSetupType.PRIVATE_TABLE_CREATE))
            {
                _Dispatcher.CreatePrivate(
                  myGameMode,
                  pst,
                  playerID,
                  playerName,
                  (bool didCreate, string reasonForFailure) =>
                  {
                      // onCreate gets an empty reason on success and the server's reason on
                      // failure.
                      if (didCreate)
                      {
                          onCreate(didCreate, String.Empty);
                      }
                      else
                      {
                          onCreate(didCreate, reasonForFailure);
                      }
                  },
                  (string disconnectionError) =>
                  {
                      Debug.LogError("SimpleLudoOnlineGameService disconnected from server!");
                  }
                );
            }
            else if (pst.Equals(PlayerSetupType.PRIVATE_TABLE_JOIN) && !roomCode.Equals(string.Empty))
            {
                _Dispatcher.JoinPrivate(
                  roomCode,
                  myGameMode,
                  pst,
                  playerID,
                  playerName,
                  (bool didCreate, string reasonForFailure) =>
                  {
                      if (didCreate)
                      {
                          onCreate(didCreate, String.Empty);
                      }
                      else
                      {
                          onCreate(didCreate, reasonForFailure);
                      }
                  },
                  (string disconnectionError) =>
                  {
                      Debug.LogError("SimpleLudoOnlineGameService disconnected from server!");
                  }
                );
            }
        }
    }

    public void BeginGame(Action onBegin)
    {
        // Only stores the callback, which OnBeginGame runs once the server's begin message has
        // been handled.
        _onBegin = onBegin;
    }

    public void CloseConnection()
    {
        _Dispatcher.CloseConnection();
    }
    public void RequestDiceRoll(int playerID)
    {
        SimpleLudoOnlineGameServiceUtils.RequestDiceRoll(
          playerID,
          _myPlayerID,
          _PlayerIDMapping,
          _Dispatcher
        );
    }
    public void GetCurrentMoves(int playerID)
    {
        SimpleLudoOnlineGameServiceUtils.GetCurrentMoves(
          playerID,
          _myPlayerID,
          _PlayerIDMapping,
          _Dispatcher
        );
    }
    /// <summary>
    /// Like RequestDiceRoll and GetCurrentMoves, this sends through the helper with the local seat
    /// and the mapping.
    /// </summary>
    public void ApplyMove(int playerID, int pegNumber, int move)
    {
        SimpleLudoOnlineGameServiceUtils.ApplyMove(
          playerID,
          pegNumber,
          move,
          _myPlayerID,
          _PlayerIDMapping,
          _Dispatcher
        );
    }
    public void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves)
    {
        SimpleLudoOnlineGameServiceUtils.GetBotSelectedMove(
          playerID,
          moves,
          _PlayerIDMapping,
          _Dispatcher
        );
    }

    public void SendEmoji(int playerID, EmojiState emoji)
    {
        SimpleLudoOnlineGameServiceUtils.SendEmoji(
          playerID,
          emoji,
          _PlayerIDMapping,
          _Dispatcher
        );
    }

    public void SendAudioStatus(int playerID, CallStatus status)
    {
        SimpleLudoOnlineGameServiceUtils.SendAudioStatus(
          playerID,
          status,
          _PlayerIDMapping,
          _Dispatcher
        );
    }


    public void ReplacePlayer()
    {
        _Dispatcher.ReplacePlayer();
    }

    /// <summary>
    /// Builds the mapping from the begin payload in two passes. The first pass records each
    /// profile's lists, bot flag and own server id. The second pass assigns seats and corners
    /// relative to this client, then persists everything for reconnects.
    /// </summary>
    private PlayerIDMapping SetPlayerIDMapping(Dictionary<string, object> playerProfiles)
    {              
        string imageUrl = String.Empty;
        string imageUrlSequence = String.Empty;
        string playerName = String.Empty;
        AnalyticsState.getInstance().ResetGameplayData();
        _PlayerIDMapping = new PlayerIDMapping();
        List<bool> computerStatus = new List<bool>();
        // The smart-bot and dice-bias flags are copied into analytics state.
        AnalyticsState.getInstance()._isSmartBot = Convert.ToBoolean(playerProfiles[C.KEY_IS_SMART_BOT]);
        AnalyticsState.getInstance()._isDiceBias = Convert.ToBoolean(playerProfiles[C.KEY_IS_DICE_BIAS]);        
        List<object> playerProfileList = playerProfiles[C.KEY_PLAYER_PROFILES] as List<object>;
        int maxPlayers = 4;
        int numPlayers = playerProfileList.Count;
        AnalyticsState.getInstance().ResetGameplayData();
        AnalyticsState.getInstance()._totalPlayersCount = numPlayers;
        // Keeps only the first numPlayers entries of the analytics score list.
        AnalyticsState.getInstance()._scores = AnalyticsState.getInstance()._scores.GetRange(0, numPlayers); //shorten the list - we don't want this nonsense

        Dictionary<int, object> pidToServerProfile = new Dictionary<int, object>();
        foreach (object o in playerProfileList)
        {
            Dictionary<string, object> profile = o as Dictionary<string, object>;
            int serverPlayerID = Convert.ToInt32(profile[C.KEY_SERVER_PLAYER_ID]);


			_ALLMMID.Add(Convert.ToString(profile[C.KEY_MMID]));
            PlayersName.Add(Convert.ToString(profile[C.KEY_PLAYER_NAME]));
           // Builds a picture URL only when the image value is present and non-empty. Otherwise an
           // empty string keeps ImageUrl aligned with the other lists.
           if (profile.ContainsKey(C.KEY_IMAGE_URL)&&!string.IsNullOrEmpty(Convert.ToString(profile[C.KEY_IMAGE_URL])))
            {
                string startURLPart = "https://graph.facebook.com/v2.6/";
                string fbImageUrlPart = Convert.ToString(profile[C.KEY_IMAGE_URL])+"/picture?height=128&width=128";
                string connectedURL = startURLPart + fbImageUrlPart;
                Debug.LogError("url in serice"+ connectedURL);
                ImageUrl.Add(connectedURL);
            }
            else
            {
                ImageUrl.Add(string.Empty);
            }

         
           
            ImageURlSequence.Add(serverPlayerID);
            bool isBot = Convert.ToBoolean(profile[C.KEY_IS_BOT]);
            computerStatus.Add(isBot);
            _PlayerIDMapping.SetPlayerInBotList(serverPlayerID, isBot);

            // Keyed by server id so the second pass can visit profiles in server-id order.
            pidToServerProfile[serverPlayerID] = o; // this is just cloning the dict reference
            // The profile whose MMID equals this client's becomes the local seat.
            if (profile[C.KEY_MMID].ToString().Equals(_MMID))
            {
                _PlayerIDMapping.SetClientToServerPlayerId(_myPlayerID, serverPlayerID);
                myServerPlayerID = serverPlayerID;
                Debug.Log("my server id:"+myServerPlayerID);
            }
        }

		// Joins each list with a trailing comma, for example names A and B become "A,B,", which
		// GetListfromString undoes.
		foreach(string s in ImageUrl)
        {
            imageUrl += s + ",";
        }
		foreach(int i in ImageURlSequence)
        {
            imageUrlSequence += i.ToString() + ",";
        }
		foreach(string s in PlayersName)
        {
            playerName+= s + ",";
        }
        TeldaLio.PersistentDB.getInstance().Set<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL, imageUrl);
        TeldaLio.PersistentDB.getInstance().Set<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL_SEQUNCE, imageUrlSequence);
        TeldaLio.PersistentDB.getInstance().Set<string>(C.Persistence.KEY_ALLPLAYER_NAME, playerName);

        // Corner 0 is reserved for the local seat, and other seats are added in the loop below.
        activeCorners = new List<int>();
        activeCorners.Add(0);
        // Looks up pidToServerProfile by the loop counter, so server ids are expected to run from
        // 0 to count-1.
        for (int currentPlayerID = 0; currentPlayerID < pidToServerProfile.Count; currentPlayerID++)
        {
            Dictionary<string, object> currentProfile = pidToServerProfile[currentPlayerID] as Dictionary<string, object>;
            // Offset of a player from this client in server order. With four players and my server
            // id 2, id 3 gives 1, id 0 gives -2 and id 1 gives -1.
            int offeringCornerID = currentPlayerID - myServerPlayerID;

            int defaultCorner = offeringCornerID;
            _PlayerIDMapping.SetCornerIdForServerID(myServerPlayerID, 0);

            if (currentPlayerID != myServerPlayerID)
            {
                if (offeringCornerID < 0)
                {
                    // Change client player ID for where it will end up on the set of machines
                    defaultCorner = numPlayers + offeringCornerID; // this is just addition, with a negative value, which really is subtraction
                    // Negative offsets wrap by numPlayers for the seat and by 4 for the corner.
                    // With three players and my id 1, id 0 gets offset -1, seat 2 and corner 3,
                    // while id 2 gets seat 1 and corner 1.
                    offeringCornerID = maxPlayers + offeringCornerID; // this is just addition, with a negative value, which really is subtraction
                }
                _PlayerIDMapping.SetCornerIdForServerID(currentPlayerID, offeringCornerID);
                _PlayerIDMapping.SetClientToServerPlayerId(defaultCorner, currentPlayerID);
                // With two players, the other player's corner in the mapping is set to 2, whatever
                // its offset.
                if (numPlayers == 2 && currentPlayerID != myServerPlayerID)
                {
                    _PlayerIDMapping.SetCornerIdForServerID(currentPlayerID, 2);
                }
                activeCorners.Add(offeringCornerID);
            }

            // The first-turn flag stores the local seat. For this client's own profile,
            // defaultCorner stays 0.
            bool isFirstTurn = Convert.ToBoolean(currentProfile[C.KEY_IS_FIRST_TURN]);
            if (isFirstTurn)
            {
                _firstTurnPlayerID = defaultCorner;
            }
        }
        AnalyticsState.getInstance()._totalPlayersCount = numPlayers;
        AnalyticsState.getInstance()._scores = AnalyticsState.getInstance()._scores.GetRange(0, numPlayers); //shorten the list - we don't want this nonsense
        // The server id and the corner list are persisted for the resume path in CreateGame.
        TeldaLio.PersistentDB.getInstance().Set<int>(C.Persistence.KEY_MY_SERVER_PLAYER_ID, myServerPlayerID);
        // SetMapping pairs with the GetMapping calls in CreateGame and OnReconnect that rebuild
        // the mapping later.
        _PlayerIDMapping.SetMapping();
        TeldaLio.PersistentDB.getInstance().Set<string>(C.Persistence.KEY_LAST_ACTIVE_CORNERS, BestHTTP.JSON.Json.Encode(activeCorners));
        _PlayerIDMapping.ShowMapping();
        return _PlayerIDMapping;
    }

    private EE.PlayerProfile[] GetPlayerProfiles()
    {
        // Four slots, one per board corner, with slot 0 for the local player and the rest marked
        // as networked. The avatar array is never filled, so each profile gets a null texture.
        Texture2D[] avatars = new Texture2D[4];
        EE.PlayerProfile[] profileData = new EE.PlayerProfile[4];

        for (int pid = 0; pid < profileData.Length; pid++)
        {
            if (pid == 0)
            {
                profileData[pid].name = "You";
                profileData[pid].isLocalPlayer = true;
                profileData[pid].isNetworkedPlayer = false;
            }
            else
            {
                profileData[pid].name = "Friend: " + pid;
                profileData[pid].isLocalPlayer = false;
                profileData[pid].isNetworkedPlayer = true;
            }

            profileData[pid].profileImage = avatars[pid];
            profileData[pid].countryCode = "IND";
            profileData[pid].isComputerPlayer = false;
            profileData[pid].lastDiceRoll = 0;
            profileData[pid].lastTurnDiceRolls = null;
        }

        return profileData;
    }
    private float GetTimeLeft()
    {
        // For example, with a total of 30 seconds and 12 seconds since the last reset, this gives
        // 18. After 40 seconds the result is clamped to 0.
        float timeLeft = C.GamePlay._TIMER_TOTAL_TIME - (float)((DateTime.Now) - _diceRollStartTime).TotalSeconds;
        return timeLeft > 0 ? timeLeft : 0;
    }

}
