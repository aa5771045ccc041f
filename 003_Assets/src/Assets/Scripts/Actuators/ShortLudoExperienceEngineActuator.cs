/*
 * Connects the game's turn logic to an injected ExperienceEngineShortLudo that draws and animates
 * the board. Each animated request (dice roll, roll result, unlock, move, cut, token selection)
 * sends a command to the engine and stores a one-shot handler in a delegate field. SetupGame
 * points the engine's callbacks at small forwarding methods that call those fields. So SetupGame
 * must run before any request can complete, and a matching callback resets its handler to a
 * logging default before calling onComplete. SetupGame also picks avatars, loads remote profile
 * pictures and names for online games, and records analytics. Awake shows or hides the GameObject
 * from store state.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using static LPUnidux;
using UniRx;
using Zenject;
using LPUDomain;
using LeanCloud.Core.Internal;
using LeanCloud;
using TeldaLio;
using EE;

public class ShortLudoExperienceEngineActuator : MonoBehaviour, IShortLudoActuator
{
	/// <summary>
	/// Every board, timer, emoji and audio operation in this class goes through this injected
	/// engine.
	/// </summary>
	[Inject] private ExperienceEngineShortLudo _shortLudoExperienceEngine;
	/// <summary>
	/// Stays 0 in the shown code. SetupGame uses it to restore auto-play for the local seat, which
	/// is client index 0 throughout this class.
	/// </summary>
	private int _MyPlayerId = 0;

	public Texture2D[] ProfileImage = new Texture2D[4];
	/// <summary>
	/// Indexed by profile index in SetupGame, so it needs at least as many entries as the profiles
	/// array passed in.
	/// </summary>
	public Texture2D[] ScoreDotColor = new Texture2D[4];
    /// <summary>
    /// Avatar pools for human seats. SetupGame keeps drawing random indices until it finds one not
    /// yet used in this game, so each pool needs more entries than the human seats of that gender.
    /// </summary>
    public Texture2D[] MaleProfiles = new Texture2D[24];
    public Texture2D[] FemaleProfiles = new Texture2D[17];

    /// <summary>
    /// Replaced by the caller's array in SetupGame. Download and bot-picture callbacks write into
    /// it later, after SetupGame has returned.
    /// </summary>
    private PlayerProfile[] playerProfiles = new PlayerProfile[4];

	/// <summary>
	/// With four profiles, bots take entry i modulo the length. In any other profile count, seat 1
	/// gets entry 2.
	/// </summary>
	public Texture2D[] BotProfileImage = new Texture2D[4];

    /// <summary>
    /// Reset at the start of SetupGame, so avatars are unique within one game only.
    /// </summary>
    private List<int> usedMaleAvatarIDs = new List<int>();
    private List<int> usedFemaleAvatarIDs = new List<int>();

    /// <summary>
    /// Dice handlers start as the shared logging default and are reset back to it after a matching
    /// callback.
    /// </summary>
    private Action<int> _diceRollCompleted = _defaultSingleArgAction;
    private static Action<int> _defaultSingleArgAction = (_) => Debug.Log("Delegate not assigned");
    /// <summary>
    /// Placeholders that log when the engine reports an event and no request is pending. Each
    /// animation method replaces the matching one with its own one-shot handler.
    /// </summary>
    private Action<int> _diceRollForResultCompleted = (playerNumber) => {Debug.Log("Dice roll for result delegate not assigned"); };
    private Action<int, int, int> _requestTokenSelection = (playerNumber, tokenNumber, selectedMove) => Debug.Log("Request Token Delegate not assigned");
    private Action<int, int, int, int> _cutTokenComplete = (playerNumber, tokenNumber, otherPlayerNumber, otherTokenNumber) => Debug.Log("Cut Token Delegate not assigned");
    private Action<int, int, int> _moveTokenComplete = (playerNumber, tokenNumber, steps) => Debug.Log("Move Token Delegate not assigned");
    private Action<int, int> _unlockTokenComplete = (playerNumber, tokenNumber) => {Debug.Log("Unlock Token Delegate Not Assigned");};
    private Action<int, EmojiState> _didSelectEmoji = (playerNumber, emojiState) => Debug.Log("Emoji Delegate not assigned. Called with playerID:" + playerNumber + " emojiState:" + emojiState.ToString());
    private Action<int, CallStatus> _didAudioStateChanged = (playerNumber, status) => Debug.Log("Audio Status Delegate not assigned. Called with playerID:" + playerNumber + " Audio State:" + status.ToString());

    /// <summary>
    /// Clears both highlight flags that RequestPegSelection sets on a selectable peg.
    /// </summary>
    void ResetActiveTokens(int playerID, int pegNumber)
    {
        _shortLudoExperienceEngine.ResetTokenUnlockable(playerID, pegNumber);
        _shortLudoExperienceEngine.ResetTokenMovable(playerID, pegNumber);
    }

    void ResetActiveVfxs(int playerId)
    {
        _shortLudoExperienceEngine.ResetPlayerTimer (playerId);
    }

    /// <summary>
    /// Holds the interval started by ShowTimer. It starts as Disposable.Empty, so ShowGameWon or
    /// DisposeTimer can dispose it before any timer has run.
    /// </summary>
    private IDisposable TimerSubscription = Disposable.Empty;

	/// <summary>
	/// Range(1, 11) returns an integer from 1 to 10. Seat 0 is male on 1 to 8, about 80%. Other
	/// seats are male on 6 to 10, about 50%.
	/// </summary>
	private Boolean IsMaleProfile(int i)
	{
        int randomNumber = UnityEngine.Random.Range(1, 11);
        if (i == 0){
            if(randomNumber < 9){
                return true;
            }else
                return false;
        }else{
            if (randomNumber > 5)
            {
                return true;
            }else
                return false;
        }
	}

    /// <summary>
    /// A null callback is replaced with a logger. The engine is pointed at the forwarding method
    /// rather than the callback, so changing the field later needs no rewiring.
    /// </summary>
    void SetDidSelectEmojiTrigger(Action<int, EmojiState> onEmojiSelect)
    {
        Debug.Log("setting callback");
        _didSelectEmoji = onEmojiSelect ?? ((playerNumber, emojiState) => Debug.Log("Emoji Delegate not assigned. Called with playerID:" + playerNumber + " emojiState:" + emojiState.ToString()));
        _shortLudoExperienceEngine.DidSelectEmoji = DidSelectionOfEmoji;
    }

    /// <summary>
    /// The engine calls DidAudioStatusChanged, which forwards to whatever is stored in the field at
    /// that moment.
    /// </summary>
    void SetDidAudioStateChanged(Action<int, CallStatus> onAudioStatusChanged)
    {
        Debug.Log("setting callback");
        _didAudioStateChanged = onAudioStatusChanged;
        _shortLudoExperienceEngine.DidAudioStateChanged = DidAudioStatusChanged;
    }

    /// <summary>
    /// Wired to the engine's DidStopAutoPlay. It clears the engine flag and the resume flag and
    /// logs the stop event.
    /// </summary>
    private void SetAutoPlayInActive(int playerId){
        _shortLudoExperienceEngine.SetAutoPlayInactive(playerId);
        NewGameResume.SetIsAutoPlayOn(false);
        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AUTOPLAY_STOPPED);
    }

    public void DisplayTimer()
    {
        _shortLudoExperienceEngine.DisplayPlayerTimer();
    }

    /// <summary>
    /// Drops any pending selection handler, so a late engine selection only logs, and clears the
    /// highlights of pegs that have moves. Here moves is looked up by peg number.
    /// </summary>
    public void ResetTokenSelectionCallback(int playerID, List<int> pegNumbers, List<List<int>> moves)
    {
        _requestTokenSelection = (playerNumber, tokenNumber, selectedMove) => Debug.Log("Request Token Selection Callback Delegate not assigned");
        for (int i = 0; i < pegNumbers.Count; i++)
        {
            if (moves[pegNumbers[i]].Count > 0)
            {
                ResetActiveTokens(playerID, pegNumbers[i]);
            }
        }
    }

    public void SetDiceIntractable()
    {
        _shortLudoExperienceEngine.SetDiceIntractableCallBack();
        _shortLudoExperienceEngine.SetDiceIntractableCallBack();
    }

    public void StartAudioChat(List<string> ALLMMID,PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatus, bool isAnyRealPlayerExceptMe)
    {
        _shortLudoExperienceEngine.StartChat(ALLMMID, playerIDMapping, PlayerStatus, isAnyRealPlayerExceptMe);
    }

    public void StartAudioChatForRematch(List<string> ALLMMID,PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatusMap, bool isAnyRealPlayerExceptMe)
    {
        _shortLudoExperienceEngine.StartChatForRematch(ALLMMID, playerIDMapping, PlayerStatusMap, isAnyRealPlayerExceptMe);
    }

    public void SetImageURL(List<string> url, List<int> ImageURlSequence, List<string> PlayersName)
    {
        _shortLudoExperienceEngine.SetImageURL(url, ImageURlSequence, PlayersName);
    }

    /// <summary>
    /// Steps run in this order: initialise the board with a rotation, assign profile images and
    /// names, load online images and names, record gender analytics, hand the players to the
    /// engine, place tokens, set the mode, then wire the engine callbacks.
    /// </summary>
    public void SetupGame(int numberOfPlayers, PlayerProfile[] profiles, bool isHotSeatMode = false, int[] activeCorners = null, Action<int, EmojiState> onEmojiTriggered = null, Action<int, CallStatus> onAudioStatusChanged = null, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null)
	{
        usedMaleAvatarIDs = new List<int>();
        usedFemaleAvatarIDs = new List<int>();
        bool isBotGame = false;
		Boolean isRejoining = false;

        Debug.Log("Started game with player count : " + numberOfPlayers);
        playerProfiles = profiles;
        Texture2D[] tempProfilePics = new Texture2D[4];
        int gameBoardRotation = 0;
        int ServerID = 0;
        // Only online multiplayer looks up the local client's server seat. Otherwise ServerID
        // stays 0.
        if ((LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER))
        {
            ServerID = PlayerIDMapping.GetInstance().GetServerFromClientPlayerID(0);

        }
        // In four-player setups the board turns by minus the local server seat. For example,
        // server seat 2 gives rotation -2, so the local player is drawn in the same place on every
        // device.
        if (LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
        {
            gameBoardRotation = -1 * ServerID;
        }
        _shortLudoExperienceEngine.InitEmptyGameBoard(gameBoardRotation, isHotSeatMode);

        // Iterates over the profiles array length, which can differ from numberOfPlayers.
        for (int i = 0; i < playerProfiles.Length; i++)
        {
            playerProfiles[i].profileScoreDot = ScoreDotColor[i];

            // Any computer player marks the game as a bot game. This skips the opponent-gender
            // calculation below and hides audio chat.
            if (playerProfiles[i].isComputerPlayer)
            {
                isBotGame = true;
                AnalyticsState.getInstance()._maleOppenentPercent = AnalyticsConstant.Values.MALE_PERCENT_COMP;
                AnalyticsState.getInstance()._femaleOppenentPercent = AnalyticsConstant.Values.MALE_PERCENT_COMP;
                if (playerProfiles.Length == 4)
				{
                    playerProfiles[i].profileImage = BotProfileImage[i % BotProfileImage.Length];
                }
				else {
                    playerProfiles[1].profileImage = BotProfileImage[2];
                }
            }
            else
            {
                // Gender is random per human seat. Seat 0's result is also recorded as the local
                // avatar gender.
                bool isMale = IsMaleProfile(i);
                playerProfiles[i].isMaleProfile = isMale;
                if (i == 0)
                {
                    AnalyticsState.getInstance()._meAvatarGender = playerProfiles[i].isMaleProfile ? AnalyticsConstant.Values.ME_AVATAR_GENDER_MALE : AnalyticsConstant.Values.ME_AVATAR_GENDER_FEMALE;
                }
                if (isMale)
                {
                    // Rerolls until the index is unused in this game.
                    int avatarId = UnityEngine.Random.Range(0, MaleProfiles.Length);
                    while (usedMaleAvatarIDs.Contains(avatarId))
                    {
                        avatarId = UnityEngine.Random.Range(0, MaleProfiles.Length);
                    }

                    playerProfiles[i].profileImage = MaleProfiles[avatarId];
                    tempProfilePics[i] = MaleProfiles[avatarId];
                    usedMaleAvatarIDs.Add(avatarId);
                }
                else
                {
                    int avatarId = UnityEngine.Random.Range(0, FemaleProfiles.Length);
                    while (usedFemaleAvatarIDs.Contains(avatarId))
                    {
                        avatarId = UnityEngine.Random.Range(0, FemaleProfiles.Length);
                    }

                    playerProfiles[i].profileImage = FemaleProfiles[avatarId];
                    tempProfilePics[i] = FemaleProfiles[avatarId];
                    usedFemaleAvatarIDs.Add(avatarId);
                }


                // Placeholder name for abuse reporting, keyed by client index. The online branch
                // below overwrites remote names, keyed by server index.
                string name = "Player-" + i;
                PlayerAbuseClickHandler.SetPlayerName(i, name);
            }
        }

        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER || LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
        { 

            PlayerIDMapping playerIDMapping = new PlayerIDMapping();
            playerIDMapping.GetMapping();
            Dictionary<int, int> ClienttoServerId = playerIDMapping.GetClientToServerMapping();

            // Only human seats filled tempProfilePics, so bot slots pass null. Audio chat images
            // are keyed by server id.
            for (int i = 0; i < tempProfilePics.Length; i++)
            {
                if (ClienttoServerId.ContainsKey(i))
                {
                    AudioChatManager.SetPlayerImages(tempProfilePics[i], playerIDMapping.GetServerFromClientPlayerID(i));
                }
            }

            // ImageUrl, ImageURlSequence and PlayersName are parallel lists that must be non-null
            // in these modes. ImageURlSequence holds the server id for each entry.
            for (int i = 0; i < ImageUrl.Count; i++)
            {
                int index_player = playerIDMapping.GetClientFromServerPlayerID(ImageURlSequence[i]);
                int server_index = ImageURlSequence[i];
                // A true result sends the seat down the bot-picture branch, unless the seat is the
                // local player.
                Boolean bot_exists = playerIDMapping.GetPlayerIdentity(ImageURlSequence[i]);
                // With an empty URL the seat keeps its locally chosen avatar and placeholder name.
                if (!String.IsNullOrEmpty(ImageUrl[i]))
                {
                    if (!bot_exists || index_player == 0)
                    {

                        // An invalid URL uses a provider sprite immediately instead of
                        // downloading.
                        if (!Utilities.CheckValidUrl(ImageUrl[i]))
                        {
                            Texture2D tp = UISpriteProvider.GetInstance().GetSpriteForName("").texture;
                            playerProfiles[index_player].profileImage = tp;
                            AudioChatManager.SetPlayerImages(tp, server_index);
                        }
						else
						{
							// index_player and server_index are declared inside the loop body, so
							// each callback captures its own seat. A null response leaves the
							// local avatar in place. A failed decode falls back to the provider
							// sprite.
							var imageRequest = new BestHTTP.HTTPRequest(new Uri(ImageUrl[i]), (request, response) =>
							{
								if (response != null)
								{
									try
									{
										Texture2D img_t2d = new Texture2D(128, 128, TextureFormat.RGB565, true, false);
										img_t2d.LoadImage(response.Data);
										playerProfiles[index_player].profileImage = img_t2d;
										AudioChatManager.SetPlayerImages(img_t2d, server_index);
									}
									catch (Exception)
									{
										Texture2D tp = UISpriteProvider.GetInstance().GetSpriteForName("").texture;
										playerProfiles[index_player].profileImage = tp;
										AudioChatManager.SetPlayerImages(tp, server_index);
									}
								}
							});
							imageRequest.Send();

                            // Remote names are set right away rather than after the download. The
                            // local player's name is never replaced here.
                            if (index_player != 0)
                            {
                                playerProfiles[index_player].name = Utilities.FormattedAudioChatName(PlayersName[i]);
                                PlayerAbuseClickHandler.SetPlayerName(server_index, Utilities.FormattedAudioChatName(PlayersName[i]));
                            }
                        }

                    }
                    else
                    {
                        // Bot seats get their formatted name now and their picture whenever
                        // BotProfileHandler returns it.
                        if (index_player != 0)
                        {
                            playerProfiles[index_player].name = Utilities.FormattedAudioChatName(PlayersName[i]);
                            PlayerAbuseClickHandler.SetPlayerName(server_index, Utilities.FormattedAudioChatName(PlayersName[i]));
                            BotProfileHandler.GetInstance().GetPicForBotProfile(ImageUrl[i], (botProfilePic) =>
                            {
                                // Bounds check inside the late callback before writing into
                                // playerProfiles.
                                if (playerProfiles.Length > index_player)
                                {
                                    playerProfiles[index_player].profileImage = botProfilePic;
                                    AudioChatManager.SetPlayerImages(botProfilePic, server_index);
                                }
                            });
                        }

                    }
                }
            }
        }

        // Share of male opponents, excluding seat 0, computed in integer arithmetic. For example,
        // 4 players with 2 male opponents gives 2*100/3 = 66 and a female share of 34.
        if (!isBotGame)
        { 
            int numberOfOpponents = 0;
            for (int i = 0; i < numberOfPlayers; i++)
		    {
                if (i != 0 && playerProfiles[i].isMaleProfile)
                {
                    numberOfOpponents++;
                }
		    }
		    float malePercent = numberOfOpponents * 100 / (numberOfPlayers - 1);
            float femalePercent = (float)(100 - malePercent);
            AnalyticsState.getInstance()._maleOppenentPercent = malePercent.ToString();
            AnalyticsState.getInstance()._femaleOppenentPercent = femalePercent.ToString();
        }

        // The engine must know the players before each one's tokens are placed. Every seat up to
        // numberOfPlayers gets 2 tokens in its corner.
        _shortLudoExperienceEngine.SetPlayers(numberOfPlayers, playerProfiles, activeCorners);
        for (int i = 0; i < numberOfPlayers; i++)
        {
            _shortLudoExperienceEngine.SetTokensInCorner(i, 2);
        }


		// Either resume flag makes SetGameMode treat this as a rejoin.
		if (LPStore.State.GameResumeAndAutoPlayState.ShouldResume || LPStore.State.GameResumeAndAutoPlayState.ShouldOnlineResume)
		{
            isRejoining = true;
        }
        if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
        {
            SetAutoPlayActive(_MyPlayerId);
        }
        if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
        {
            _shortLudoExperienceEngine.SetGameMode(ExperienceEngineShortLudo.Modes.Short, isRejoining);
        }
        else
        {
            _shortLudoExperienceEngine.SetGameMode(ExperienceEngineShortLudo.Modes.Normal, isRejoining);
        }
        if (isHotSeatMode || isBotGame)
        {
            _shortLudoExperienceEngine.HideAudioChatItems();
        }

        // The engine calls these fixed forwarders. Each request method swaps the delegate field
        // behind them, so the engine is wired only once per setup.
        _shortLudoExperienceEngine.DidRequestDiceRoll = DiceRollCompleteOnAsked;
        _shortLudoExperienceEngine.DidRollDiceForResult = DiceRollCompletedOnResultGiven;
        _shortLudoExperienceEngine.DidRequestTokenSelection = DidRequestTokenSelection;
        _shortLudoExperienceEngine.DidCutToken = DidCutTokenComplete;
        _shortLudoExperienceEngine.DidMoveToken = DidMoveTokenComplete;
        _shortLudoExperienceEngine.DidUnlockToken = DidUnlockTokenComplete;
        _shortLudoExperienceEngine.DidStopAutoPlay = SetAutoPlayInActive;

        SetDidSelectEmojiTrigger(onEmojiTriggered);
        SetDidAudioStateChanged(onAudioStatusChanged);

        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
        {
            AnalyticsProxy.AddUserProperty(AnalyticsConstant.Keys.GAME_NUMBER, 1);
        }
    }

    /// <summary>
    /// Each forwarder passes engine events to the current handler field, which is either a
    /// placeholder logger or a pending one-shot handler.
    /// </summary>
    void DidMoveTokenComplete(int playerNumber, int tokenNumber, int steps)
    {
        _moveTokenComplete(playerNumber, tokenNumber, steps);
    }

    void DidCutTokenComplete(int playerNumber, int tokenNumber, int otherPlayerNumber, int otherTokenNumber)
    {
        _cutTokenComplete(playerNumber, tokenNumber, otherPlayerNumber, otherTokenNumber);
    }
    void DidSelectionOfEmoji(int playerID, EmojiState emojiState)
    {
        _didSelectEmoji(playerID, emojiState);
    }

    void DidAudioStatusChanged(int playerID, CallStatus status)
    {
        _didAudioStateChanged(playerID, status);
    }

    void DidUnlockTokenComplete(int playerNumber, int tokenNumber)
    {
        _unlockTokenComplete(playerNumber, tokenNumber);
    }

    void DiceRollCompleteOnAsked(int playerNumber)
    {
        _diceRollCompleted(playerNumber);
    }

    void DiceRollCompletedOnResultGiven(int playerNumber)
    {

        _diceRollForResultCompleted(playerNumber);
    }

    void DidRequestTokenSelection(int playerNumber, int tokenNumber, int selectedMove)
    {
        Debug.Log("player id : " + playerNumber + " token number : " + tokenNumber + " selected Move : " + selectedMove);
        _requestTokenSelection(playerNumber, tokenNumber, selectedMove);
    }

    /// <summary>
    /// The handler is stored after the request is sent. It ignores callbacks for other players, and
    /// on the first match it resets itself before calling onComplete, so a repeated callback does
    /// not complete twice.
    /// </summary>
    public void RequestDiceRoll(int playerID, Action onComplete)
    {
        _shortLudoExperienceEngine.RequestDiceRoll(playerID);

        _diceRollCompleted = (value =>
        {
            if (value == playerID)
            {
                _diceRollCompleted = _defaultSingleArgAction;
                onComplete();
            }
        });
    }

    /// <summary>
    /// The third engine argument is 1 for results 6 and 1 and 0 otherwise. After the matching
    /// callback, onComplete waits one second: Observable.Timer emits once and completes, which
    /// triggers DoOnCompleted.
    /// </summary>
    public void RollDiceResult(int playerID, int result, Action onComplete)
    {
        if (result == 6 || result == 1)
        {
            _shortLudoExperienceEngine.RollDiceForResult(playerID, result, 1);
        }
        else
        {
            _shortLudoExperienceEngine.RollDiceForResult(playerID, result, 0);
        }


        _diceRollForResultCompleted = value =>
        {
            if (value == playerID)
            {
                _diceRollForResultCompleted = _defaultSingleArgAction;

                Observable.Timer(TimeSpan.FromSeconds(1)).DoOnCompleted(() =>
                {
                    onComplete();
                }).Subscribe();
            }
        };
    }

    public void SetDiceHistory(int playerID, List<int> history)
    {
    }
    /// <summary>
    /// Online and private-table games are ready only while the web socket is active. Other modes
    /// are always ready.
    /// </summary>
    Boolean IsReadyToReceiveMessage()
    {
        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER || LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
        {
            if (LPStore.State.InternetCheckByWebSocket.IsWebSocketActive)
            {
                return true;
            }
            else
            {
                return false;
            }
		}
        else
        {
            return true;
        }
    }

    public void StartPlayerTurn(int playerID)
    {
        // Runs the first-turn setup only while the scene is still loading. It sets the first turn
        // to seat 0, marks the scene active, and either shows the disconnection display or ends
        // loading.
        if (LPStore.State.Network.IsGameSceneLoading)
        {
            _shortLudoExperienceEngine.SetFirstTurn(0);
            GameNetworkActions.DispatchGameSceneActiveAction(true);
            if (!IsReadyToReceiveMessage())
            {
                DisconnectionDisplayActions.DispatchShowDisconnectionAction();
            }
            else
            {
                GameNetworkActions.DispatchGameLoadingAction(false);
            }
            if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
            {
                // Joined count plus the local player picks the setup type. For example, 2 joined
                // gives 3, which maps to THREE_PLAYER.
                int selectedPeopleCount = LPStore.State.Choice.JoinedPeopleCount + 1;
                var PlayerSetupTypeAction = new NewSetPlayerSetupType.Action();
                if (selectedPeopleCount == 2)
                    PlayerSetupTypeAction.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER;
                if (selectedPeopleCount == 3)
                    PlayerSetupTypeAction.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.THREE_PLAYER;
                if (selectedPeopleCount == 4)
                    PlayerSetupTypeAction.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER;
                LPStore.Dispatch(PlayerSetupTypeAction);
            }
        }

        // Seats 1 to 3 are deactivated before playerID is activated. Seat 0 is not touched by this
        // loop.
        for (int i = 1; i < 4; i++)
        {
            _shortLudoExperienceEngine.SetPlayerInactive(i);
        }
        _shortLudoExperienceEngine.SetPlayerActive(playerID);
    }

    public void EndPlayerTurn(int playerID)
    {
        _shortLudoExperienceEngine.SetPlayerInactive(playerID);
    }

    /// <summary>
    /// The token is also marked as entering the safe zone. The handler completes only when both the
    /// player and the token number match.
    /// </summary>
    public void UnlockPeg(int playerID, int pegNumber, Action onComplete)
    {
        _shortLudoExperienceEngine.UnlockTokenToDoorstep(playerID, pegNumber, false);
        _shortLudoExperienceEngine.TokenEnteredSafeZone(playerID, pegNumber);
        _unlockTokenComplete = ((playerNumber, tokenNumber) =>
        {
            if (playerNumber == playerID)
            {
                if (tokenNumber == pegNumber)
                {
                    _unlockTokenComplete = (player, token) => Debug.LogError("Unlock Token Delegate Not Assigned");
                    onComplete();
                }
            }
        });
    }

    /// <summary>
    /// Tokens entering the home stretch take the home animation without safe-zone changes. Board
    /// moves leave the old safe zone before entering the new one, then move. Both handlers require
    /// the player, token and step count to match.
    /// </summary>
    public void MovePeg(int playerID, int pegNumber, int forwardSteps, Boolean enteredHomeOffset, Boolean enteredSafeCell, Boolean leftSafeCell, Action onComplete)
    {
        if (enteredHomeOffset)
        {
            _shortLudoExperienceEngine.MoveTokenToHome(playerID, pegNumber, forwardSteps);
            _moveTokenComplete = ((playerNumber, tokenNumber, steps) =>
            {
                if (playerNumber == playerID)
                {
                    if ((tokenNumber == pegNumber) && (steps == forwardSteps))
                    {
                        _moveTokenComplete = ((player, token, move) => Debug.LogError("Move Token Delegate not assigned"));
                        onComplete();
                    }
                }
            });

        }
        else
        {

            if (leftSafeCell)
            {
                _shortLudoExperienceEngine.TokenLeftSafeZone(playerID, pegNumber);
            }

            if (enteredSafeCell)
            {
                _shortLudoExperienceEngine.TokenEnteredSafeZone(playerID, pegNumber);
            }

            _shortLudoExperienceEngine.MoveTokenForward(playerID, pegNumber, forwardSteps);

            _moveTokenComplete = ((playerNumber, tokenNumber, steps) =>
            {
                if (playerNumber == playerID)
                {
                    if ((tokenNumber == pegNumber) && (steps == forwardSteps))
                    {
                        _moveTokenComplete = ((player, token, move) => Debug.LogError("Move Token Delegate not assigned"));
                        onComplete();
                    }
                }
            });
        }
    }

    /// <summary>
    /// Unlike the other handlers, this one completes on the first cut callback whatever ids it
    /// reports.
    /// </summary>
    public void CutPeg(int playerID, int pegNumber, int otherPlayerID, int otherPlayerPeg, Action onComplete)
    {
        _shortLudoExperienceEngine.SendCutTokenToCorner(playerID, pegNumber, otherPlayerID, otherPlayerPeg);
        _cutTokenComplete = ((playerNumber, tokenNumber, otherPlayerNumber, otherTokenNumber) =>
        {
            _cutTokenComplete = ((player, token, otherPlayer, otherToken) => Debug.LogError("Cut Token Delegate not assigned"));
            onComplete();
        });
    }

    /// <summary>
    /// movableAll maps an index in moves to that peg's non-empty move list. selectedMove is the
    /// first move of the lowest such index, so at least one list must be non-empty.
    /// </summary>
    public void RequestPegSelection(int playerID, List<int> pegNumbers, List<List<int>> moves, Boolean sameOffsetForUnlockedPegs, Boolean allPegsLocked, Action<int, int> onComplete)
    {
        var movableAll = new Dictionary<int, List<int>>();

        foreach (var _move in moves)
        {
            if (_move.Count > 0)
            { 
                movableAll[moves.IndexOf(_move)] = _move;
            }
        }
        var selectedMove = movableAll[movableAll.Keys.ToArray()[0]][0];
        // Auto-picks without asking the player when all pegs are locked, or when unlocked pegs
        // share an offset and the move is not 6 or 1. For example, with moves [[],[3],[3],[]] and
        // a shared offset, the result is onComplete(1, 3). The first argument is an index in
        // moves.
        if (allPegsLocked || (sameOffsetForUnlockedPegs && selectedMove != 6 && selectedMove != 1))
        {
            onComplete(movableAll.Keys.ToArray()[0], selectedMove);
            return;
        }

        // Highlights each selectable peg. ResetActiveTokens clears the same pair of flags when the
        // selection arrives.
        for (int i = 0; i < pegNumbers.Count; i++)
        {
            if (moves[i].Count > 0)
            {
                _shortLudoExperienceEngine.SetTokenUnlockable(playerID, pegNumbers[i]);
                _shortLudoExperienceEngine.SetTokenMovable(playerID, pegNumbers[i]);
            }
        }

        // The engine takes the moves as a jagged array. The handler returns the token and move
        // that the engine reports, after clearing the highlights.
        _shortLudoExperienceEngine.RequestTokenSelection(playerID, moves.Select((List<int> l) => l.ToArray()).ToArray());
        _requestTokenSelection = (playerNumber, tokenNumber, selectedMove1) =>
        {
            if(playerNumber==playerID)
            {
                _requestTokenSelection = (player, token, move) => Debug.LogError("Request Token Selection Delegate not assigned");
                for (int i = 0; i < pegNumbers.Count; i++)
                {
                    if (moves[i].Count > 0)
                    {
                        ResetActiveTokens(playerID, pegNumbers[i]);
                    }
                }
                onComplete(tokenNumber, selectedMove1);
            }
        };

    }

	/// <summary>
	/// Stops the turn timer and resets its display. Then it hides abuse-report UI and passes the
	/// profiles and winner id to the summary screen as a string-keyed dictionary.
	/// </summary>
	public void ShowGameWon(int playerID)
    {
        // Show game over state
        _shortLudoExperienceEngine.ShowGameSummary(playerID,()=> { });

        TimerSubscription.Dispose();
        ResetActiveVfxs(playerID);
        object profiledata = playerProfiles;
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["profileData"] = profiledata;
        dict["winnerID"] = playerID;
        InGameHeaderDisplayActions.DispatchHideAbuseReportAction();
        InGameHeaderDisplayActions.DispatchHideAbuseReportConfirmAction();
        NavigateFromShortLudoGame.NavigateToGameSummary(dict);
    }

    /// <summary>
    /// Updates emoji analytics before the engine displays the emoji.
    /// </summary>
    public void ShowEmoji(int playerID, EmojiState emoji)
    {
        AnalyticsState.getInstance()._lastEmojiSent = emoji.ToString();
        AnalyticsState.getInstance()._totalEmojisSent++;
        _shortLudoExperienceEngine.SetPlayerEmoji(playerID, emoji);
    }

    public void UpdateAudioState(int playerId, CallStatus status)
    {
        _shortLudoExperienceEngine.UpdateAudioState(playerId, status);
    }

   public void DestroyActivePlayerVFX()
    {
        _shortLudoExperienceEngine.DestroyActivePlayerVFX();
    }

    /// <summary>
    /// Places a token at an offset with no animation.
    /// </summary>
    public void setPegOffsetImmediately(int playerId, int pegNumber, int offset)
    {
        _shortLudoExperienceEngine.MoveTokenImmediate(playerId, pegNumber, offset);
    }

    /// <summary>
    /// A value of 0 leaves the home stretch locked. Any other value is passed to the engine.
    /// </summary>
    public void setHasCutPegImmediately(int playerId, int value)
    {
        if (value != 0)
        {
            _shortLudoExperienceEngine.UnlockHomeStretchImmediately(playerId, value);
        }
    }

    /// <summary>
    /// Each one-second tick decrements the captured secondsLeft and sends it to the engine.
    /// Starting from 3, the ticks send 2, 1, 0 and -1, and later ticks return early. The interval
    /// never completes, so the DoOnCompleted reset does not run on disposal, and DisposeTimer
    /// resets the display itself.
    /// </summary>
    public void ShowTimer(int playerNumber, int totalSeconds, int secondsLeft)
    {
        TimerSubscription = Observable.DoOnCompleted(Observable.Interval(TimeSpan.FromSeconds(1)), () =>
        {
            _shortLudoExperienceEngine.ResetPlayerTimer(playerNumber);
        }).Subscribe(duration =>
        {
            if (secondsLeft < 0)
            {
                return;
            }
            _shortLudoExperienceEngine.SetPlayerTimer(playerNumber, totalSeconds, --secondsLeft);
        });
    }
    /// <summary>
    /// Resets the engine's timer display before stopping the interval.
    /// </summary>
    public void DisposeTimer(int playerId)
    {
        _shortLudoExperienceEngine.ResetPlayerTimer(playerId);

        TimerSubscription.Dispose();
    }

    /// <summary>
    /// Counterpart of SetAutoPlayInActive. It sets the engine flag and logs the start event, but
    /// does not change the resume flag.
    /// </summary>
    public void SetAutoPlayActive(int playerId)
    {
        _shortLudoExperienceEngine.SetAutoPlayActive(playerId);
        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AUTOPLAY_STARTED);
    }

    /// <summary>
    /// Acts only on states whose change flag is set, and shows or hides this GameObject to match.
    /// AddTo ties the subscription to this component's lifetime.
    /// </summary>
    public void Awake()
    {
        LPStore.Subject
            .Where(state => state.ShortLudoExperienceEngineDisplayState.IsStateChanged)
           .Subscribe(state =>
           {
               if (LPStore.State.ShortLudoExperienceEngineDisplayState.show)
               {
                   gameObject.SetActive(true);
               }
               else if (!LPStore.State.ShortLudoExperienceEngineDisplayState.show)
               {
                   gameObject.SetActive(false);
               }
           })
        .AddTo(this);
    }
}
