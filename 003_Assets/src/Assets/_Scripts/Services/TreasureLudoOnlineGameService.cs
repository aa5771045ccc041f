/*
 * Connects an online treasure ludo match over a websocket: it subscribes handlers for server game
 * messages and passes each payload, with the local player id, the id mapping and the delegate, to
 * TreasureLudoOnlineGameServiceUtils. Calls must run in order: SetDelegate, then CreateGame
 * (registers handlers and either finds a match or resumes), then BeginGame (sends the ready
 * message). The server's begin message then builds the mapping from server player ids to seats
 * relative to the local player, stores the player lists in PersistentDB and starts the board. On
 * reconnect, the same lists and corners are read back from PersistentDB. A timestamp reset on each
 * turn change feeds the remaining time reported with move options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.JSON;
using EE;
using static LPUnidux;
using UnityEngine;
using UniRx;
using TeldaLio;

using Zenject;
public class TreasureLudoOnlineGameService : ITreasureLudoGameService
{
    /// <summary>
    /// Source of incoming game messages and the channel for every outgoing request; injected, so it
    /// is set before CreateGame runs.
    /// </summary>
    [Inject]
    private WebsocketMessageDispatcher _Dispatcher;
    /// <summary>
    /// Receives every game event; all message handlers use it, so SetDelegate must be called before
    /// any message arrives.
    /// </summary>
    private ITreasureLudoGameServiceDelegate _Delegate;
    /// <summary>
    /// Start of the current turn timer; GetTimeLeft measures elapsed time from this instant.
    /// </summary>
    private DateTime _diceRollStartTime;
    /// <summary>
    /// Called when the game begins and from the switch-turn, unlock-peg and move-peg callbacks, so
    /// each of those events restarts the countdown.
    /// </summary>
    private void ResetRollStartTime() {
        _diceRollStartTime = DateTime.Now;
        Debug.Log("*TIMER RESET*");
    }

    [Inject]
    private TreasureLudoGameState _GameState;

    /// <summary>
    /// Set in CreateGame; sent to the server in BeginGame and passed to StartGame when the board is
    /// built.
    /// </summary>
    private PlayerSetupType _mypst;
    private string _myName = "player_";

    /// <summary>
    /// Pairs client player ids (0 is the local seat) with server player ids; rebuilt in
    /// SetPlayerIDMapping, or restored with GetMapping when resuming.
    /// </summary>
    private PlayerIDMapping _PlayerIDMapping;
    /// <summary>
    /// Client id of the player who moves first, taken from the profile flagged as first turn.
    /// </summary>
    private int _firstTurnPlayerID;

    List<int> activeCorners;
    int[] _GemsPositions;
    int[] _ChestPositions;

    /// <summary>
    /// Stays -1 until a profile's MMID matches this client's MMID; it is then persisted for later
    /// sessions.
    /// </summary>
    private int myServerPlayerID = -1;

    /// <summary>
    /// Each subscription forwards the payload to the matching private handler; called once per
    /// CreateGame.
    /// </summary>
    private void RegisterHandlers()
    {
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_BEGIN_GAME, (payload) => {
            OnBeginGame(payload);
        });

        _Dispatcher.AddGameMessageSubscriber(C.TYPE_ROLL_DICE_RESULT, (payload) => {
            RollDiceForResult(payload);
        });

        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SWITCH_TURN, (payload) => {
            SwitchPlayerTurn(payload);
        });

        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SET_CURRENT, (payload) => {
            SetCurrentMoves(payload);
        });


        _Dispatcher.AddGameMessageSubscriber(C.TYPE_UNLOCK_PEG, (payload) => {
            UnlockPeg(payload);
        });

        _Dispatcher.AddGameMessageSubscriber(C.TYPE_MOVE_PEG, (payload) => {
            MovePeg(payload);
        });

        _Dispatcher.AddGameMessageSubscriber(C.TYPE_ROLL_PICK_CHEST_RESULT, (payload) => {
            RollPickChestResult(payload);
        });

        _Dispatcher.AddGameMessageSubscriber(C.TYPE_GAME_WON, (payload) => {
            GameWon(payload);
        });

        _Dispatcher.AddGameMessageSubscriber(C.TYPE_APPLY_BOT_MOVE, (payload) => {
            ApplyBotMove(payload);
        });

        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECEIVED_EMOJI, (payload) => {
            OnReceivedEmoji(payload);
        });

        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SESSION_TIMED_OUT, (payload) => {
            OnSessionTimedOut(payload);
        });

        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECONNECTION, (payload) => {
            OnReconnect(payload);
        });
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_GAME_WON_RESULT, (payload) => {
            OnReconnectGameWonResult(payload);
        });
    }

    //server sendes this message when all players are ready to start the game
    private string _MMID;
    /// <summary>
    /// Local client id; nothing in this class assigns it, so it holds its default of zero, which
    /// matches the seat the mapping loop gives the local server id.
    /// </summary>
    private int _myPlayerID;
    private System.Action _onBegin; // Invoked when we receive begin_game message from server.
    /// <summary>
    /// The mapping must be built first, because it fills activeCorners, the image, order and name
    /// lists and _firstTurnPlayerID, and SetupOnlineGame and the turn start below read them.
    /// </summary>
    private void OnBeginGame(Dictionary<string, object> payload) {
        PlayerIDMapping playerIDMapping = SetPlayerIDMapping(payload);

        SetupOnlineGame(payload);

        _Delegate.SetPlayerProfiles(ImageUrl, ImageURlSequence, PlayersName);

        // These values are stored so that a later session can restore the same choice, player
        // setup and mode.
        PersistentDB.getInstance().Set(C.Persistence.KEY_MY_LAST_CHOICE, State.Choice.CurrentChoice.ToString(), true, "DEFAULT");
        PersistentDB.getInstance().Set(C.Persistence.KEY_MY_LAST_PLAYER_CHOICE, State.PlayerSetupType.CurrentPlayerSetupType.ToString(), true, "DEFAULT");
        PersistentDB.getInstance().Set(C.Persistence.KEY_MY_LAST_MODE, State.Mode.CurrentMode.ToString(), true, "DEFAULT");
        PersistentDB.getInstance().Set(C.Persistence.KEY_LAST_SESSION_TS, Utilities.LocalCurrentEpochInSeconds(), true, "DEFAULT");

        _Delegate.StartAudioChat(_ALLMMID, playerIDMapping);
        // When the local player moves first, a zero manual delay and auto move set to true are
        // passed; otherwise the configured manual delay and auto-move setting are used.
        if (_firstTurnPlayerID == _myPlayerID)
        {
            _Delegate.StartFirstPlayerTurn(_firstTurnPlayerID, true, C.GamePlay._TIMER_TOTAL_TIME,0,C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }
        else
            _Delegate.StartFirstPlayerTurn(_firstTurnPlayerID, false,C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY,C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        // _onBegin is stored by BeginGame, so BeginGame must run before the server's begin message
        // arrives or this call throws.
        _onBegin();
        ResetRollStartTime();
    }

    /// <summary>
    /// Resume path: builds the board from the game_state snapshot, reloads the player lists saved
    /// in SetPlayerIDMapping, restores state, then reuses the same payload as a turn switch.
    /// </summary>
    private void OnReconnect(Dictionary<string,object> payload){
        SetupOnlineResumeGame(payload);

        // Each stored list has a comma after every entry, so Split yields one trailing empty
        // element that RemoveAt drops. For example, "a,b," becomes a, b, "" and then a, b. An
        // empty stored string becomes an empty list. Entries must not contain commas for this to
        // round-trip.
        ComaSeperatedImageUrl =PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL, string.Empty, true, "DEFAULT");
        ImageUrl = ComaSeperatedImageUrl.Split(',').ToList();
        ImageUrl.RemoveAt(ImageUrl.Count - 1);
        ComaSeperatedImageURlSequence = PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL_SEQUNCE, string.Empty, true, "DEFAULT");
        List<string> temp = ComaSeperatedImageURlSequence.Split(',').ToList();
        temp.RemoveAt(temp.Count - 1);
        // Every remaining entry must parse as an int; these are the server player ids in the order
        // their profiles arrived.
        ImageURlSequence = temp.Select(int.Parse).ToList();

        ComaSeperatedName = PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_NAME, string.Empty, true, "DEFAULT");
        PlayersName = ComaSeperatedName.Split(',').ToList();
        PlayersName.RemoveAt(PlayersName.Count - 1);

        _Delegate.SetPlayerProfiles(ImageUrl, ImageURlSequence, PlayersName);

        // The delegate restores the game from the nested game_state object, the same object
        // SetupOnlineResumeGame reads gem and chest positions from.
        Dictionary<string, object> gameState = payload["game_state"] as Dictionary<string, object>;
        _Delegate.RestoreGameState(gameState);

        // The reconnect payload must also carry the fields the turn switch reads; this call also
        // resets the turn timer.
        SwitchPlayerTurn(payload);
    }
    /// <summary>
    /// Same restore as OnReconnect, but the game has already ended. The profile lists are reloaded
    /// without calling SetPlayerProfiles or RestoreGameState, and the payload goes straight to
    /// GameWon.
    /// </summary>
    private void OnReconnectGameWonResult(Dictionary<string, object> payload)
    {
        SetupOnlineResumeGame(payload);
        ComaSeperatedImageUrl =PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL, string.Empty, true, "DEFAULT");
        ImageUrl = ComaSeperatedImageUrl.Split(',').ToList();
        ImageUrl.RemoveAt(ImageUrl.Count - 1);
        ComaSeperatedImageURlSequence = PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL_SEQUNCE, string.Empty, true, "DEFAULT");
        List<string> temp = ComaSeperatedImageURlSequence.Split(',').ToList();
        temp.RemoveAt(temp.Count - 1);
        ImageURlSequence = temp.Select(int.Parse).ToList();
                                                                                                                            
        ComaSeperatedName = PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_NAME, string.Empty, true, "DEFAULT");
        PlayersName = ComaSeperatedName.Split(',').ToList();
        PlayersName.RemoveAt(PlayersName.Count - 1);
        GameWon(payload);

    }

    //server sends move to all clients
    //playerID has been masked already (server shares will all clients)
    private void RollDiceForResult(Dictionary<string, object> payload)
    {
        TreasureLudoOnlineGameServiceUtils.RollDiceForResult(payload, _myPlayerID, _PlayerIDMapping, _Delegate);
    }

    private void SwitchPlayerTurn(Dictionary<string, object> payload)
    {
        TreasureLudoOnlineGameServiceUtils.SwitchPlayerTurn(payload, _myPlayerID, _PlayerIDMapping, _Delegate, () => { ResetRollStartTime(); });
    }

    //server sends masked move options to all clients
    private void SetCurrentMoves(Dictionary<string, object> payload)
    {
        // The remaining turn time is computed at the moment the options arrive, so it reflects how
        // long the player has already spent on this turn.
        TreasureLudoOnlineGameServiceUtils.SetCurrentMoves(payload, _myPlayerID, GetTimeLeft(), _PlayerIDMapping, _Delegate);
    }

    //server sends unmasking to all clients
    private void RollPickChestResult(Dictionary<string, object> payload)
    {
        TreasureLudoOnlineGameServiceUtils.RollPickChestResult(payload, _myPlayerID, _PlayerIDMapping, _Delegate);
    }

    //server sends unmasking to all clients
    private void UnlockPeg(Dictionary<string, object> payload)
    {
        TreasureLudoOnlineGameServiceUtils.UnlockPeg(payload, _myPlayerID, _PlayerIDMapping, _Delegate, () => { ResetRollStartTime(); });
    }

    //server sends unmasking to all clients
    private void MovePeg(Dictionary<string, object> payload)
    {
        TreasureLudoOnlineGameServiceUtils.MovePeg(payload, _myPlayerID, _PlayerIDMapping, _Delegate, () => { ResetRollStartTime(); });
    }

    //server sends unmasking to all clients
    private void ApplyBotMove(Dictionary<string, object> payload)
    {
        TreasureLudoOnlineGameServiceUtils.ApplyBotMove(payload, _PlayerIDMapping, _Delegate);
    }

    //server sends game over-win to all clients
    //playerID has been masked already (server shares will all clients)
    private void GameWon(Dictionary<string, object> payload)
    {
        // The dispatcher is passed along with the mapping and delegate, unlike the other handlers.
        TreasureLudoOnlineGameServiceUtils.GameWon(payload, _PlayerIDMapping, _Delegate, _Dispatcher);
    }

    private void OnReceivedEmoji(Dictionary<string, object> payload) {
        TreasureLudoOnlineGameServiceUtils.OnReceivedEmoji(payload, _PlayerIDMapping, _Delegate);
    }

    private void OnSessionTimedOut(Dictionary<string, object> payload) {
        TreasureLudoOnlineGameServiceUtils.OnSessionTimedOut(payload, _Delegate);
    }

    /// <summary>
    /// MMIDs of all players in profile arrival order; handed to the delegate to start audio chat.
    /// </summary>
    private List<string> _ALLMMID = new List<string>();
    /// <summary>
    /// These lists are filled in the same loop, so index i in each list refers to the same player;
    /// the comma-joined strings are the form saved in PersistentDB.
    /// </summary>
    private List<string> ImageUrl = new List<string>();
    private List<int> ImageURlSequence = new List<int>();
    private List<string> PlayersName = new List<string>();
    private string ComaSeperatedImageUrl = string.Empty;
    private string ComaSeperatedImageURlSequence = string.Empty;
    private string ComaSeperatedName = string.Empty;

    //Server messages End--------------------

    public void SetDelegate(ITreasureLudoGameServiceDelegate d)
    {
        // Must be called before CreateGame, since every handler and setup call goes through this
        // delegate.
        _Delegate = d;
    }


    /// <summary>
    /// Reads gem and chest positions from the nested game_state and passes true to StartGame to
    /// mark a resumed game. activeCorners must already hold the corners loaded by CreateGame's
    /// resume branch.
    /// </summary>
    void SetupOnlineResumeGame(Dictionary<string, object> payload)
    {
        Dictionary<string, object> gameState = payload["game_state"] as Dictionary<string, object>;

        _GemsPositions = GetArrayFromObjects(gameState[C.KEY_GEMS_POSITIONS] as List<object>);
        _ChestPositions = GetArrayFromObjects(gameState[C.KEY_PICK_CHEST_POSITIONS] as List<object>);

        _Delegate.StartGame(_mypst, GetPlayerProfiles(), activeCorners.ToArray(), _GemsPositions, _ChestPositions, true, ImageUrl, ImageURlSequence, PlayersName);
        
    }

    /// <summary>
    /// New-game path: positions sit at the top level of the begin payload, and false marks a fresh
    /// start.
    /// </summary>
    void SetupOnlineGame(Dictionary<string, object> payload)
    {
        _GemsPositions = GetArrayFromObjects(payload[C.KEY_GEMS_POSITIONS] as List<object>);
        _ChestPositions = GetArrayFromObjects(payload[C.KEY_PICK_CHEST_POSITIONS] as List<object>);

        _Delegate.StartGame(_mypst, GetPlayerProfiles(), activeCorners.ToArray(), _GemsPositions, _ChestPositions, false, ImageUrl, ImageURlSequence, PlayersName);
    }

    /// <summary>
    /// Converts each decoded JSON number with Convert.ToInt32; a missing key or a non-list value
    /// gives null, and the foreach then throws.
    /// </summary>
    int[] GetArrayFromObjects(List<object> objects)
    {
        List<int> ls = new List<int>();
        foreach (object o in objects)
            ls.Add(Convert.ToInt32(o));
        return ls.ToArray();
    }

    //Public Methods

    public void ReplacePlayer()
    {
        _Dispatcher.ReplacePlayer();
    }

    private MMAadharClient _MMAadharClient;
    /// <summary>
    /// roomCode and fromFile are not read here. The MMID arrives through a callback and must be set
    /// before BeginGame sends it and before SetPlayerIDMapping compares profiles against it.
    /// </summary>
    public void CreateGame(PlayerSetupType pst, Action<bool, string> onCreate, string roomCode = "", bool fromFile = false)
    {
        _MMAadharClient = MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance());
        _MMAadharClient.PostMMIDAndSecretLoaded((mmid, _) =>
        {
            _MMID = mmid;
        });
        _mypst = pst;
        RegisterHandlers();

        //Check if this game is super-open to resume logic.
        bool shouldOnlineResume = State.GameResumeAndAutoPlayState.ShouldOnlineResume;
        // On resume, the mapping and the corners saved as JSON by SetPlayerIDMapping are reloaded
        // and ReplacePlayer is requested; onCreate is not invoked on this branch.
        if (shouldOnlineResume)
        {
            _PlayerIDMapping = new PlayerIDMapping();
            _PlayerIDMapping.GetMapping();
            activeCorners = new List<int>();
            string temp = PersistentDB.getInstance().Get<string>(C.Persistence.KEY_LAST_ACTIVE_CORNERS, string.Empty, true, "DEFAULT");
            List<object> cornersList = Json.Decode(temp) as List<object>;
            foreach (object corner in cornersList)
            {
                activeCorners.Add(Convert.ToInt32(corner));
            }
            ReplacePlayer();
        } else
        {
            // On a new match, only the outcome of FindMatch reaches onCreate: true with an empty
            // reason, or false with the server's reason. A disconnection is only logged.
            _Dispatcher.FindMatch(GameMode.TREASURE_LUDO_v1, pst,
                (didCreate, reasonForFailure) =>
                {
                    if (didCreate)
                    {
                        onCreate.Invoke(true, string.Empty);
                    }
                    else {
                        onCreate.Invoke(false, reasonForFailure);
                    }
                },
                (disconnectionError) =>
                {
                    Debug.LogError("TreasureLudoOnlineGameService disconnected from server!");
                }
            );
        }
    }

    /// <summary>
    /// Stores the begin callback for OnBeginGame, updates the wallet with the bet and sends the
    /// ready payload.
    /// </summary>
    public void BeginGame(System.Action onBegin)
    {
        this._onBegin = onBegin;
        PersistentWalletManager.getInstance().UpdateWallet(WalletManager.currencyType,State.BetState.betAmount);

        //send my details to server for game start
        Dictionary<string, object> payload = new Dictionary<string, object>();
        
        PersistentDB.getInstance().Set("last_player_setup",State.PlayerSetupType.CurrentPlayerSetupType.ToString(),true,"DEFAULT");

        payload.Add(C.KEY_MMID, _MMID);
        payload.Add(C.KEY_PLAYER_NAME, FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().Name);
        payload.Add(C.KEY_PST, _mypst.ToString());
        payload.Add(C.BET_AMOUNT, State.BetState.betAmount);

        payload.Add(C.BET_CURRENCY_TYPE, WalletManager.currencyType);
        // The image field carries the bare Facebook id; each client turns it into a 128 by 128
        // Graph API picture address when it reads the player profiles.
        payload.Add(C.KEY_IMAGE_URL, FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().fbId);
        payload.Add(C.REWARD_RATIO, WalletManager.getInstance().GetRewardRatio(State.PlayerSetupType.CurrentPlayerSetupType, State.Mode.CurrentMode));
        _Dispatcher.SendGamePayload(C.TYPE_READY, payload);

    }

    public void CloseConnection()
    {
        _Dispatcher.CloseConnection();
    }

    public void CreateGameFromFile(string filePath, PlayerSetupType pst, Action<bool, string> onCreate)
    {
        LudoLogger.ImplementationMissingException("TreasureLudoOnlineGameService", "CreateGameFromFile");
    }

    public void StartPrivateGame()
    {
        LudoLogger.ImplementationMissingException("TreasureLudoOnlineGameService", "StartPrivateGame");
    }

    public void RestoreLoadedGame(string restoreFilePath)
    {
        LudoLogger.ImplementationMissingException("TreasureLudoOnlineGameService", "RestoreLoadedGame");
    }

    //client sends messages to server
    public void RequestDiceRoll(int playerID)
    {
        TreasureLudoOnlineGameServiceUtils.RequestDiceRoll(playerID, _myPlayerID, _PlayerIDMapping, _Dispatcher);
    }

    public void GetCurrentMoves(int playerID)
    {
        TreasureLudoOnlineGameServiceUtils.GetCurrentMoves(playerID, _myPlayerID, _PlayerIDMapping, _Dispatcher);
    }

    public void ApplyMove(int playerID, int pegNumber, int move)
    {
        TreasureLudoOnlineGameServiceUtils.ApplyMove(playerID, pegNumber, move, _myPlayerID, _PlayerIDMapping, _Dispatcher);
    }

    public void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves)
    {
        TreasureLudoOnlineGameServiceUtils.GetBotSelectedMove(playerID, moves, _PlayerIDMapping, _Dispatcher);
    }

    public void SendEmoji(int playerID, EmojiState emoji)
    {
        TreasureLudoOnlineGameServiceUtils.SendEmoji(playerID, emoji, _PlayerIDMapping, _Dispatcher);
    }

    public void RequestPickChest(int playerID, bool rollDiceAgain, int result)
    {
        TreasureLudoOnlineGameServiceUtils.RequestPickChest(playerID, rollDiceAgain, _myPlayerID, _PlayerIDMapping, _Dispatcher, result);
    }

    //Game Ends--------------------------------------
    PlayerIDMapping SetPlayerIDMapping(Dictionary<string, object> playerProfiles)
    {
        // Builds the client-to-server id mapping from the begin payload. The local server id
        // becomes client 0, and the other players are placed by their offset from it. Example with
        // 3 players and local server id 1: server 0 gives offset -1, so it becomes client 2 (3 -
        // 1) at corner 3 (4 - 1). Server 2 gives offset 1, so it becomes client 1 at corner 1.
        // activeCorners ends as 0, 3, 1.
        _PlayerIDMapping = new PlayerIDMapping();

        

        List<bool> botInfoArray = new List<bool>();

        // Also copies the smart bot and dice bias flags into the analytics state.
        List<object> playerProfilesArray = playerProfiles[C.KEY_PLAYER_PROFILES] as List<object>;

        AnalyticsState.getInstance()._isSmartBot = Convert.ToBoolean(playerProfiles[C.KEY_IS_SMART_BOT]);
        AnalyticsState.getInstance()._isDiceBias = Convert.ToBoolean(playerProfiles[C.KEY_IS_DICE_BIAS]);

        int MAX_PLAYERS = 4;
        int numOfPlayers = playerProfilesArray.Count;
        // Profiles are keyed by server id so the second loop can visit them in server order
        // whatever order they arrived in; a repeated id overwrites the earlier profile.
        Dictionary<int, object> serverSortedById = new Dictionary<int, object>();
        foreach (object playerObj in playerProfilesArray)
        {
            Dictionary<string, object> playerProfileObj = playerObj as Dictionary<string, object>;
            int serverPlayerId = Convert.ToInt32(playerProfileObj[C.KEY_SERVER_PLAYER_ID]);
            bool isBot = Convert.ToBoolean(playerProfileObj[C.KEY_IS_BOT]);
            botInfoArray.Add(isBot);
            serverSortedById[serverPlayerId] = playerObj;

            _ALLMMID.Add(Convert.ToString(playerProfileObj[C.KEY_MMID]));

            // A missing or empty image id still adds an empty entry, so the image list stays the
            // same length as the name and order lists.
            if (playerProfileObj.ContainsKey(C.KEY_IMAGE_URL) && !string.IsNullOrEmpty(Convert.ToString(playerProfileObj[C.KEY_IMAGE_URL])))
            {
                string url = "https://graph.facebook.com/v2.6/";
                string _id = Convert.ToString(playerProfileObj[C.KEY_IMAGE_URL]) + "/picture?height=128&width=128";
                string url1 = url + _id;
                ImageUrl.Add(url1);
            }
            else
                ImageUrl.Add(string.Empty);
            ImageURlSequence.Add(serverPlayerId);

            PlayersName.Add(Convert.ToString(playerProfileObj[C.KEY_PLAYER_NAME]));
            // The profile whose MMID equals this client's MMID is the local player; its server id
            // is the base for every offset below.
            if (playerProfileObj[C.KEY_MMID].ToString().Equals(_MMID))
            {
                _PlayerIDMapping.SetClientToServerPlayerId(_myPlayerID, serverPlayerId);
                myServerPlayerID = serverPlayerId;
                Debug.Log("my server id:" + myServerPlayerID);
            }
        }
        // Each entry gets a trailing comma, which the reconnect handlers strip after splitting.
        foreach (string url in ImageUrl)
        {
            ComaSeperatedImageUrl += url + ",";
        }
        foreach (int i in ImageURlSequence)
        {
            ComaSeperatedImageURlSequence += i.ToString() + ",";
        }
        foreach (string name in PlayersName)
        {
            ComaSeperatedName += name + ",";
        }
        PersistentDB.getInstance().Set(C.Persistence.KEY_ALLPLAYER_IMAGE_URL, ComaSeperatedImageUrl, true, "DEFAULT");
        PersistentDB.getInstance().Set(C.Persistence.KEY_ALLPLAYER_IMAGE_URL_SEQUNCE, ComaSeperatedImageURlSequence, true, "DEFAULT");
        PersistentDB.getInstance().Set(C.Persistence.KEY_ALLPLAYER_NAME, ComaSeperatedName, true, "DEFAULT");



        // Corner 0 is the local player; each other player adds its offset on a four-seat board.
        activeCorners = new List<int>();
        activeCorners.Add(0);

        // Looks up server ids 0 up to Count - 1, so the server ids must run from 0 without gaps,
        // or the dictionary lookup throws.
        for (int serverPlayerId = 0; serverPlayerId < serverSortedById.Count; serverPlayerId++)
        {
            Dictionary<string, object> profileSortedById = serverSortedById[serverPlayerId] as Dictionary<string, object>;
            int clientPlayerIdRelativeToMe = serverPlayerId - myServerPlayerID;
            int currClientPlayerId = clientPlayerIdRelativeToMe;

            if (serverPlayerId != myServerPlayerID)
            {
                // A negative offset wraps twice: the client id wraps by the real player count and
                // the corner wraps by four seats, so with fewer than four players these two values
                // differ.
                if (clientPlayerIdRelativeToMe < 0)
                {
                    currClientPlayerId = numOfPlayers + clientPlayerIdRelativeToMe;
                    clientPlayerIdRelativeToMe = MAX_PLAYERS + clientPlayerIdRelativeToMe;
                }

                _PlayerIDMapping.SetClientToServerPlayerId(currClientPlayerId, serverPlayerId);

                // botInfoArray holds profiles in arrival order but is indexed here by server id.
                if (botInfoArray[serverPlayerId])
                {
                    AnalyticsState.getInstance()._playerState[currClientPlayerId].MarkBot();
                }

                activeCorners.Add(clientPlayerIdRelativeToMe);
            }

            // For the local player currClientPlayerId is 0, so a local first turn sets
            // _firstTurnPlayerID to 0.
            bool isFirstTurn = Convert.ToBoolean(profileSortedById[C.KEY_IS_FIRST_TURN]);
            if (isFirstTurn){
                _firstTurnPlayerID = currClientPlayerId;
            }

            AnalyticsState.getInstance()._totalPlayersCount = numOfPlayers;
        }
        PersistentDB.getInstance().Set(C.Persistence.KEY_MY_SERVER_PLAYER_ID,myServerPlayerID,true,"DEFAULT");

        // The mapping and corners are saved here so that CreateGame's resume branch can restore
        // them with GetMapping and Json.Decode.
        _PlayerIDMapping.SetMapping();
        PersistentDB.getInstance().Set<string>(C.Persistence.KEY_LAST_ACTIVE_CORNERS, Json.Encode(activeCorners), true, "DEFAULT");
        _PlayerIDMapping.ShowMapping();

        return _PlayerIDMapping;
    }

    /// <summary>
    /// Always returns four default profiles. Slot 0 is the local player, and slots 1 to 3 are
    /// networked players with random labels. The real names and pictures are sent separately
    /// through SetPlayerProfiles.
    /// </summary>
    EE.PlayerProfile[] GetPlayerProfiles()
    {
        Texture2D[] uiProfilePictures = new Texture2D[4];
        // Fields are set directly on the array elements, which works only because PlayerProfile is
        // a value type; the profile images stay null because the texture array is never filled.
        PlayerProfile[] playerProfiles = new PlayerProfile[4];

        for (int i = 0; i < playerProfiles.Length; i++)
        {
            if (i == 0)
            {
                playerProfiles[i].name = ("You");

                playerProfiles[i].isLocalPlayer = true;
                playerProfiles[i].isNetworkedPlayer = false;
            }
            else
            {
                // Random.Range with int arguments excludes the upper bound, so labels run from
                // 1234 to 9875.
                playerProfiles[i].name = ("Player: " + UnityEngine.Random.Range(1234, 9876));
                playerProfiles[i].isLocalPlayer = false;
                playerProfiles[i].isNetworkedPlayer = true;
            }
            playerProfiles[i].profileImage = uiProfilePictures[i];
            playerProfiles[i].countryCode = ("IND");

            playerProfiles[i].isComputerPlayer = false;
            playerProfiles[i].lastDiceRoll = 0;
            playerProfiles[i].lastTurnDiceRolls = null;
     }

        return playerProfiles;
    }

    /// <summary>
    /// Returns the turn time minus the seconds since the last reset, never below zero. For example,
    /// with a 20 second total and 7.5 seconds elapsed it returns 12.5; after 25 seconds it returns
    /// 0.
    /// </summary>
    private float GetTimeLeft()
    {
        float timeLeft = C.GamePlay._TIMER_TOTAL_TIME - (float)((DateTime.Now - _diceRollStartTime).TotalSeconds);
        return timeLeft > 0 ? timeLeft : 0;
    }
}
