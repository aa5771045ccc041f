/*
 * Connects a Ludo turn flow to an injected board engine that draws and animates the game. Each
 * public turn call (dice roll, unlock, move, cut, token selection) starts an engine action and
 * stores a one-shot delegate in a field. The engine reports completion through the private Did*
 * forwarders that SetupGame registers, and these invoke whatever delegate the latest request
 * stored. A matching delegate swaps itself back to a logging default and then runs the caller's
 * onComplete. SetupGame has to run before any turn call, since it builds the board, assigns
 * avatars and names, and registers those engine callbacks. One shared timer subscription serves
 * the turn timer, and Awake shows or hides the object from store state.
 */
using EE;
using static LPUnidux;
using System;
using System.Collections.Generic;
using System.Linq;
using ExtensionMethods;
using UnityEngine;
using UniRx;
using BestHTTP;
using Zenject;

public class ExperienceEngineActuator : MonoBehaviour, ISimpleLudoActuator
{
	[Inject]
	ExperienceEngineClassic _experienceEngine;
	private int _MyPlayerId;
	/// <summary>
	/// Logging placeholder that the dice-roll delegates reset to after they fire, so a late or
	/// repeated report only logs.
	/// </summary>
	private static Action<int> _defaultSingleArgAction = _ => { Debug.Log("Delegate not assigned"); };

	public Texture2D[] ProfileImage = new Texture2D[4];

	public Texture2D[] ScoreDotColor = new Texture2D[4];

	/// <summary>
	/// Avatar pools for human players; SetupGame draws a distinct index per gender, so each pool
	/// must hold more textures than there are human players of that gender or the retry loop keeps
	/// drawing.
	/// </summary>
	public Texture2D[] MaleProfiles = new Texture2D[24];
	public Texture2D[] FemaleProfiles = new Texture2D[17];

	/// <summary>
	/// SetupGame replaces this with the caller's array, so later writes such as downloaded images
	/// land in that same array.
	/// </summary>
	private PlayerProfile[] playerProfiles = new PlayerProfile[4];

	public Texture2D[] BotProfileImage = new Texture2D[4];

	/// <summary>
	/// Avatar indices already handed out this game, one list per gender; SetupGame starts both
	/// empty.
	/// </summary>
	List<int> usedMaleAvatarIDs = new List<int>();
	List<int> usedFemaleAvatarIDs = new List<int>();

	/// <summary>
	/// Pending-completion delegates, one per engine action kind; a new request overwrites any older
	/// pending one of the same kind.
	/// </summary>
	private Action<int> _diceRollCompleted = _defaultSingleArgAction;
	private Action<int> _diceRollForResultCompleted = playerNumber => { Debug.Log("Dice roll for result delegate not assigned"); };
	private Action<int, int, int> _requestTokenSelection = (playerNumber, tokenNumber, selectedMove) => { Debug.Log("Request Token Delegate not assigned"); };
	private Action<int, int, int, int> _cutTokenComplete = (playerNumber, tokenNumber, otherPlayerNumber, otherTokenNumber) => { Debug.Log("Cut Token Delegate not assigned"); };
	private Action<int, int, int> _moveTokenComplete = (playerNumber, tokenNumber, steps) => { Debug.Log("Move Token Delegate not assigned"); };
	private Action<int, int> _unlockTokenComplete = (playerNumber, tokenNumber) => { Debug.Log("Unlock Token Delegate Not Assigned"); };
	private Action<int, EmojiState> _didSelectEmoji = (playerNumber, emojiState) => { Debug.Log("Emoji Delegate not assigned. Called with playerID:" + playerNumber + " emojiState:" + emojiState); };

	private Action<int, CallStatus>_didAudioStateChanged = (playerNumber, status) => { Debug.Log("Audio Status Delegate not assigned. Called with playerID:" + playerNumber + " Audio State:" + status); };

	/// <summary>
	/// Starts as Disposable.Empty so DisposeTimer and ShowGameWon can dispose before any timer has
	/// been shown.
	/// </summary>
	IDisposable TimerSubscription = Disposable.Empty;

	/// <summary>
	/// Clears both the unlockable and movable highlights that RequestPegSelection sets on a peg.
	/// </summary>
	private void ResetActiveTokens(int playerID, int pegNumber)
	{
		_experienceEngine.ResetTokenUnlockable(playerID, pegNumber);
		_experienceEngine.ResetTokenMovable(playerID, pegNumber);

	}

	private void ResetActiveVfxs(int playerId)
	{
		_experienceEngine.ResetPlayerTimer(playerId);
	}
	/// <summary>
	/// Range(1, 11) yields 1 to 10, so seat 0 is male for rolls 1 to 8 (8 in 10) and other seats
	/// for rolls 6 to 10 (5 in 10).
	/// </summary>
	private bool IsMaleProfile(int i)
	{
		int randomGenderNum = UnityEngine.Random.Range(1, 11);
		if (i == 0)
		{
			if (randomGenderNum < 9)
			{
				return true;
			}
			return false;
		}
		if (randomGenderNum > 5)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// A null callback becomes a logging fallback; the engine is pointed at the forwarder, so the
	/// field can be replaced later without re-registering.
	/// </summary>
	private void SetDidSelectEmojiTrigger(Action<int, EmojiState> onEmojiSelect)
	{
		Debug.Log("setting callback");
		_didSelectEmoji = onEmojiSelect ?? ((playerNumber, emojiState) => { Debug.Log("Emoji Delegate not assigned. Called with playerID:" + playerNumber + " emojiState:" + emojiState); });
		_experienceEngine.DidSelectEmoji = DidSelectionOfEmoji;
	}
	/// <summary>
	/// Stores the argument as given, with no fallback substituted for null.
	/// </summary>
	private void SetDidAudioStateChanged(Action<int, CallStatus> onAudioStatusChanged)
	{
		Debug.Log("setting callback");
		_didAudioStateChanged = onAudioStatusChanged;
		_experienceEngine.DidAudioStateChanged = DidAudioStatusChanged;
	}

	/// <summary>
	/// Registered as the engine's stop-autoplay callback: clears the stored autoplay flag and logs
	/// the stop event.
	/// </summary>
	private void SetAutoPlayInActive(int playerId)
	{
		_experienceEngine.SetAutoPlayInactive(playerId);
		NewGameResume.SetIsAutoPlayOn(false);
		AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AUTOPLAY_STOPPED);
	}

	public void DisplayTimer()
	{
		_experienceEngine.DisplayPlayerTimer();
	}

	/// <summary>
	/// Drops any pending token-selection delegate and clears highlights; here moves is indexed by
	/// each peg number, and pegs with no moves keep their state.
	/// </summary>
	public void ResetTokenSelectionCallback(int playerID, List<int> pegNumbers, List<List<int>> moves)
	{
		_requestTokenSelection = (playerNumber, tokenNumber, selectedMove) =>
		{
			Debug.Log("Request Token Selection Callback Delegate not assigned");
		};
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
		_experienceEngine.SetDiceIntractableCallBack();
	}

    public void StartAudioChat(List<string> ALLMMID, PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatus,bool isAnyRealPlayerExceptMe)
    {
        _experienceEngine.StartChat(ALLMMID, playerIDMapping, PlayerStatus, isAnyRealPlayerExceptMe);
	}

	public void StartAudioChatForRematch(List<string> ALLMMID, PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatusMap, bool isAnyRealPlayerExceptMe)
	{
		_experienceEngine.StartChatForRematch(ALLMMID, playerIDMapping, PlayerStatusMap, isAnyRealPlayerExceptMe);
	}

	public void SetImageURL(List<string> url, List<int> ImageURlSequence, List<string> PlayersName)
	{
		_experienceEngine.SetImageURL(url, ImageURlSequence, PlayersName);
	}

	/// <summary>
	/// Resets avatar tracking, builds the board, fills each profile's dot, image and name, pushes
	/// images to audio chat in online modes, records analytics, places tokens, sets mode and
	/// autoplay, then wires every engine callback.
	/// </summary>
	public void SetupGame(int numberOfPlayers, PlayerProfile[] profiles, bool isHotSeatMode = false, int[] activeCorners = null, Action<int, EmojiState> onEmojiTriggered = null, Action<int, CallStatus> onAudioStatusChanged = null, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null,int myServerPlayerId = 0)
	{
		usedMaleAvatarIDs = new List<int>();
		usedFemaleAvatarIDs = new List<int>();
		bool shouldPlayersbeGheetasOnly = false;
		bool resumeGame = false;
		Debug.Log("Started game with player count : " + numberOfPlayers);
		playerProfiles = profiles;
		Texture2D[] ImageProfilesForPlayers = new Texture2D[4];
		int playerIdRotationOffset = 0;
		// In four-player setup the board is rotated by the negated server id, e.g. server id 2
		// gives offset -2; other setups use 0.
		if (LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
		{
			playerIdRotationOffset = (-1 * myServerPlayerId);
		}
		_experienceEngine.InitEmptyGameBoard(playerIdRotationOffset,isHotSeatMode);
		for (int i = 0; i < playerProfiles.Length; i++)
		{
			playerProfiles[i].profileScoreDot = ScoreDotColor[i];

			// Any computer player marks the game as bots-only, which sets both opponent-percent
			// analytics to the computer constant and skips the later percentage calculation.
			if (playerProfiles[i].isComputerPlayer)
			{
				shouldPlayersbeGheetasOnly = true;
				AnalyticsState.getInstance()._maleOppenentPercent = AnalyticsConstant.Values.MALE_PERCENT_COMP;
				AnalyticsState.getInstance()._femaleOppenentPercent = AnalyticsConstant.Values.MALE_PERCENT_COMP;

				// With four profiles, bot i gets BotProfileImage[i % length]; with any other
				// count, slot 1 is always given BotProfileImage[2], whatever i is.
				if (playerProfiles.Length == 4)
					playerProfiles[i].profileImage = BotProfileImage[i%BotProfileImage.Length];
				else
					playerProfiles[1].profileImage = BotProfileImage[2];
			}
			else
			{
				// Human seats get a random gender and then a distinct random avatar of that
				// gender; seat 0's gender is also recorded for analytics.
				bool isMaleProfile = IsMaleProfile(i);
				playerProfiles[i].isMaleProfile = isMaleProfile;
				if (i == 0)
				{
					AnalyticsState.getInstance()._meAvatarGender = playerProfiles[i].isMaleProfile ? AnalyticsConstant.Values.ME_AVATAR_GENDER_MALE : AnalyticsConstant.Values.ME_AVATAR_GENDER_FEMALE;
				}
				if (isMaleProfile)
				{
					int randomNum = UnityEngine.Random.Range(0, MaleProfiles.Length);
					while (usedMaleAvatarIDs.Contains(randomNum))
					{
						randomNum = UnityEngine.Random.Range(0, MaleProfiles.Length);
					}

					playerProfiles[i].profileImage = MaleProfiles[randomNum];
					ImageProfilesForPlayers[i] = MaleProfiles[randomNum];
					usedMaleAvatarIDs.Add(randomNum);
				}
				else
				{
					int randomNum = UnityEngine.Random.Range(0, FemaleProfiles.Length);
					while (usedFemaleAvatarIDs.Contains(randomNum))
					{
						randomNum = UnityEngine.Random.Range(0, FemaleProfiles.Length);
					}

					playerProfiles[i].profileImage = FemaleProfiles[randomNum];
					ImageProfilesForPlayers[i] = FemaleProfiles[randomNum];
					usedFemaleAvatarIDs.Add(randomNum);
				}
				// Registers a placeholder name of the form Player-<seat> for this seat.
				string password = "Player-" + i;
				PlayerAbuseClickHandler.SetPlayerName(i, password);
			}
		}
		// Online and private tables first send the local avatars to audio chat under server ids,
		// and only for clients present in the mapping.
		if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER || LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
		{
			PlayerIDMapping playerIDMapping = new PlayerIDMapping();
			playerIDMapping.GetMapping();
			Dictionary<int,int> toServerMap = playerIDMapping.GetClientToServerMapping();
			for (int n = 0; n < ImageProfilesForPlayers.Length; n++)
			{				
				if (toServerMap.ContainsKey(n))
					AudioChatManager.SetPlayerImages(ImageProfilesForPlayers[n],playerIDMapping.GetServerFromClientPlayerID(n));
			}
			// ImageUrl, ImageURlSequence and PlayersName are parallel lists walked by the same
			// index, and each entry is mapped from a server id to a client seat; these lists must
			// be non-null in these modes.
			for (int URL = 0; URL < ImageUrl.Count; URL++)
			{
				int index_player = playerIDMapping.GetClientFromServerPlayerID(ImageURlSequence[URL]);
				int server_index = ImageURlSequence[URL];
				bool isRobot = playerIDMapping.GetPlayerIdentity(ImageURlSequence[URL]);

				// In a rematch, client seat 1 reuses the cached opponent picture and name instead
				// of its URL.
				if (LPState.rematchState.isRematch && index_player == 1)
				{
					playerProfiles[index_player].profileImage = FacebookLoginHandler.GetInstance().GetGlobalOnlineOpponentProfilePicHolder();
					playerProfiles[index_player].name = Utilities.FormattedAudioChatName(FacebookLoginHandler.GetInstance().GetGlobalOnlineOpponentName(), false);
				}
				else if (!string.IsNullOrEmpty(ImageUrl[URL]))
				{
					// Real players and the local seat load their picture from the URL; an
					// unparseable URL gets the provider's fallback texture at once.
					if (!isRobot || index_player == 0)
					{
						if (!Utilities.CheckValidUrl(ImageUrl[URL]))
						{
                            Texture2D defaultTexture = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty).texture;
							playerProfiles[index_player].profileImage = defaultTexture;
							AudioChatManager.SetPlayerImages(defaultTexture, server_index);
						}
						else
						{
							// The download is asynchronous, so the image lands after SetPlayers
							// has already run; a null response leaves the avatar as it is, and a
							// decode exception falls back to the provider texture.
							new HTTPRequest(new Uri(ImageUrl[URL]), (request, response) =>
							{
								if (response != null)
								{
									try
									{
										Texture2D resultImage = new Texture2D(128, 128, TextureFormat.RGB565, true);
										resultImage.LoadImage(response.Data);
										playerProfiles[index_player].profileImage = resultImage;
										AudioChatManager.SetPlayerImages(resultImage, server_index);
									}
									catch
									{
                                        Texture2D defImage = (UISpriteProvider.GetInstance().GetSpriteForName(string.Empty).texture);
										playerProfiles[index_player].profileImage = defImage;
										AudioChatManager.SetPlayerImages(defImage, server_index);
									}
								}
							}).Send();
							// Names are applied right away without waiting for the download, and
							// the local seat's name is never overwritten here.
							if (index_player != 0)
							{
								playerProfiles[index_player].name = Utilities.FormattedAudioChatName(PlayersName[URL], false);
								PlayerAbuseClickHandler.SetPlayerName(server_index,Utilities.FormattedAudioChatName(PlayersName[URL], false));
								FacebookLoginHandler.GetInstance().SetGlobalOnlineOpponentName(PlayersName[URL]);
							}
						}
					}
					else if (index_player != 0)
					{
						playerProfiles[index_player].name = Utilities.FormattedAudioChatName(PlayersName[URL], false);
						PlayerAbuseClickHandler.SetPlayerName(server_index,Utilities.FormattedAudioChatName(PlayersName[URL], false));
						FacebookLoginHandler.GetInstance().SetGlobalOnlineOpponentName(PlayersName[URL]);
						BotProfileHandler.GetInstance().GetPicForBotProfile(ImageUrl[URL], (botProfilePic) =>
						{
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

		// Uses integer maths before converting to float. For example, 4 players with 2 male
		// opponents gives 200 / 3 = 66, so analytics records "66" male and "34" female.
		if (!shouldPlayersbeGheetasOnly)
		{
			int profileCount = 0;
			for (int j = 0; j < numberOfPlayers; j++)
			{
				if (j != 0)
				{
					if (playerProfiles[j].isMaleProfile)
					{
						profileCount++;
					}
				}
			}
			float malePercent = (profileCount * 100) / (numberOfPlayers - 1);
			float fePercent = 100f - malePercent;

			AnalyticsState.getInstance()._maleOppenentPercent = malePercent.ToString();
			AnalyticsState.getInstance()._femaleOppenentPercent = (fePercent).ToString();
		}

		// Every seat starts with four tokens in its corner.
		_experienceEngine.SetPlayers(numberOfPlayers, playerProfiles, activeCorners);
		for (int i = 0; i < numberOfPlayers; i++)
		{
			_experienceEngine.SetTokensInCorner(i, 4);
		}

		// A local or online resume tells SetGameMode to resume rather than start fresh.
		if (LPStore.State.GameResumeAndAutoPlayState.ShouldResume || LPStore.State.GameResumeAndAutoPlayState.ShouldOnlineResume)
		{
			resumeGame = true;
		}
		if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
		{
			SetAutoPlayActive(_MyPlayerId);
		}

		if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
		{
			_experienceEngine.SetGameMode(ExperienceEngineClassic.Modes.Quick, resumeGame);
		}
		else
		{
			_experienceEngine.SetGameMode(ExperienceEngineClassic.Modes.Normal, resumeGame);
		}
		// Hot seat and bot games have no voice peers, so the audio chat UI is hidden.
		if (isHotSeatMode || shouldPlayersbeGheetasOnly)
		{
			_experienceEngine.HideAudioChatItems();
		}
		// The engine is given the fixed forwarders; per-request behaviour is changed by replacing
		// the fields they call.
		_experienceEngine.DidRequestDiceRoll = DiceRollCompleteOnAsked;
		_experienceEngine.DidRollDiceForResult = DiceRollCompletedOnResultGiven;
		_experienceEngine.DidRequestTokenSelection = DidRequestTokenSelection;
		_experienceEngine.DidCutToken = DidCutTokenComplete;
		_experienceEngine.DidMoveToken = DidMoveTokenComplete;
		_experienceEngine.DidUnlockToken = DidUnlockTokenComplete;
		_experienceEngine.DidStopAutoPlay = SetAutoPlayInActive;
		SetDidSelectEmojiTrigger(onEmojiTriggered);
		SetDidAudioStateChanged(onAudioStatusChanged);
		// In online multiplayer, the game-number user property is set to 1.
		if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
		{
			TeldaLio.AnalyticsProxy.AddUserProperty(AnalyticsConstant.Keys.GAME_NUMBER, 1);
		}
	}

	/// <summary>
	/// Like the other Did* forwarders, this calls the field's current value, so the most recent
	/// request decides what happens.
	/// </summary>
	private void DidMoveTokenComplete(int playerNumber, int tokenNumber, int steps)
	{
		_moveTokenComplete(playerNumber, tokenNumber, steps);
	}

	private void DidCutTokenComplete(int playerNumber, int tokenNumber, int otherPlayerNumber, int otherTokenNumber)
	{
		_cutTokenComplete(playerNumber, tokenNumber, otherPlayerNumber, otherTokenNumber);
	}

	private void DidSelectionOfEmoji(int playerID, EmojiState emojiState)
	{
		_didSelectEmoji(playerID, emojiState);
	}

	private void DidAudioStatusChanged(int playerID, CallStatus status)
	{
		_didAudioStateChanged(playerID, status);
	}

	private void DidUnlockTokenComplete(int playerNumber, int tokenNumber)
	{
		_unlockTokenComplete(playerNumber, tokenNumber);
	}

	private void DiceRollCompleteOnAsked(int playerNumber)
	{
		_diceRollCompleted(playerNumber);
	}

	private void DiceRollCompletedOnResultGiven(int playerNumber)
	{
		_diceRollForResultCompleted(playerNumber);
	}

	private void DidRequestTokenSelection(int playerNumber, int tokenNumber, int selectedMove)
	{
		Debug.Log("player id : " + playerNumber + " token number : " + tokenNumber + " selected Move : " + selectedMove);
		_requestTokenSelection(playerNumber, tokenNumber, selectedMove);
	}

	/// <summary>
	/// The stored delegate ignores rolls reported for other players, and it resets to the default
	/// before calling onComplete so a repeated report can't run it twice.
	/// </summary>
	public void RequestDiceRoll(int playerID, Action onComplete)
	{
		_experienceEngine.RequestDiceRoll(playerID);
		_diceRollCompleted = value =>
		{
			if (value == playerID)
			{
				_diceRollCompleted = _defaultSingleArgAction;
				onComplete();
			}
		};
	}

	public void RollDiceResult(int playerID, int result, Action onComplete)
	{
		// A result of 6 or 1 passes 1 as the engine's third argument; every other result passes 0.
		if (result == 6 || result == 1)
		{
			_experienceEngine.RollDiceForResult(playerID, result, 1);
		}
		else
		{
			_experienceEngine.RollDiceForResult(playerID, result, 0);
		}

		_diceRollForResultCompleted = value =>
		{
			if (value == playerID)
			{
				_diceRollForResultCompleted = _defaultSingleArgAction;
				// The timer emits once after one second and then completes, which is when
				// DoOnCompleted runs onComplete.
				Observable.Timer(TimeSpan.FromSeconds(1)).DoOnCompleted(onComplete).Subscribe();
			}
		};
	}

	public void SetDiceHistory(int playerID, List<int> history)
	{
	}

	/// <summary>
	/// Offline modes are always ready; online and private tables are ready only while the websocket
	/// is active.
	/// </summary>
	private bool IsReadyToReceiveMessage()
	{
		if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER || LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
		{
			if (LPStore.State.InternetCheckByWebSocket.IsWebSocketActive)
			{
				return true;
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// While the game scene is still loading, the first turn also sets the engine's first turn to
	/// 0, marks the scene active, and either shows the disconnection display or ends loading.
	/// </summary>
	public void StartPlayerTurn(int playerID)
	{
		if (LPStore.State.Network.IsGameSceneLoading)
		{
			_experienceEngine.SetFirstTurn(0);
			GameNetworkActions.DispatchGameSceneActiveAction(true);
			if (!IsReadyToReceiveMessage())
			{
				DisconnectionDisplayActions.DispatchShowDisconnectionAction();
			}
			else
			{
				GameNetworkActions.DispatchGameLoadingAction(false);
			}
			if(LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
			{
				// The player count is joined people plus the local player, e.g. 2 joined gives 3
				// and THREE_PLAYER; a count of 2 gives TWO_PLAYER, and any other count dispatches
				// the action with its default setup type.
				int finalPlayerCount = LPStore.State.Choice.JoinedPeopleCount + 1;				
				NewSetPlayerSetupType.Action action = new NewSetPlayerSetupType.Action();
				if(finalPlayerCount == 2)
				{
					action.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER;
				}
				if (finalPlayerCount == 3)
				{
					action.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.THREE_PLAYER;
				}
				else if (finalPlayerCount == 4)
				{
					action.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER;
				}
			    LPStore.Dispatch(action);
			}
		}

		// Seats 1 to 3 are set inactive and then the given player is set active; seat 0 is not
		// deactivated by this loop.
		for (int i = 1; i < 4; ++i)
		{
			_experienceEngine.SetPlayerInactive(i);
		}
		_experienceEngine.SetPlayerActive(playerID);
	}

	public void EndPlayerTurn(int playerID)
	{
		_experienceEngine.SetPlayerInactive(playerID);
	}

	/// <summary>
	/// The token is placed on its doorstep and marked as in the safe zone; completion needs both
	/// player and token to match.
	/// </summary>
	public void UnlockPeg(int playerID, int pegNumber, Action onComplete)
	{
		_experienceEngine.UnlockTokenToDoorstep(playerID, pegNumber, false);
		_experienceEngine.TokenEnteredSafeZone(playerID, pegNumber);
		_unlockTokenComplete = (playerNumber, tokenNumber) =>
		{
			if (playerNumber == playerID && tokenNumber == pegNumber)
			{
				_unlockTokenComplete = (player, token) =>
				{
					Debug.LogError("Unlock Token Delegate Not Assigned");
				};
				onComplete();
			}
		};
	}

	/// <summary>
	/// Tokens entering the home offset take the home-move animation; other moves update safe-zone
	/// state and then move forward. Either way, completion needs player, token and step count to
	/// match.
	/// </summary>
	public void MovePeg(int playerID, int pegNumber, int forwardSteps, bool enteredHomeOffset, bool enteredSafeCell, bool leftSafeCell, Action onComplete)
	{
		if (enteredHomeOffset)
		{
			_experienceEngine.MoveTokenToHome(playerID, pegNumber, forwardSteps);
			_moveTokenComplete = (playerNumber, tokenNumber, steps) =>
			{
				if (playerNumber == playerID && tokenNumber == pegNumber && steps == forwardSteps)
				{
					_moveTokenComplete = (player, token, move) =>
					{
						Debug.LogError("Move Token Delegate not assigned");
					};
					onComplete();
				}
			};
		}
		else
		{
			// Leaving a safe cell is applied before entering one, and both are applied before the
			// forward move starts.
			if (leftSafeCell)
			{
				_experienceEngine.TokenLeftSafeZone(playerID, pegNumber);
			}

			if (enteredSafeCell)
			{
				_experienceEngine.TokenEnteredSafeZone(playerID, pegNumber);
			}

			_experienceEngine.MoveTokenForward(playerID, pegNumber, forwardSteps);

			_moveTokenComplete = (playerNumber, tokenNumber, steps) =>
			{
				if (playerNumber == playerID && tokenNumber == pegNumber && steps == forwardSteps)
				{
					_moveTokenComplete = (player, token, move) =>
					{
						Debug.LogError("Move Token Delegate not assigned");
					};
					onComplete();
				}
			};
		}

	}

	public void CutPeg(int playerID, int pegNumber, int otherPlayerID, int otherPlayerPeg, Action onComplete)
	{
		_experienceEngine.SendCutTokenToCorner(playerID, pegNumber, otherPlayerID, otherPlayerPeg);

		// This delegate does not compare its arguments, so the next cut report of any kind
		// completes it.
		_cutTokenComplete = (playerNumber, tokenNumber, otherPlayerNumber, otherTokenNumber) =>
		{
				_cutTokenComplete = (player, token, otherPlayer, otherToken) =>
				{
					Debug.LogError("Cut Token Delegate not assigned");
				};
				onComplete();
		};
		// In short mode, the home stretch of otherPlayerID is unlocked after the cut.
		if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
		{
			_experienceEngine.UnlockHomeStretch(otherPlayerID);
		}
	}

	/// <summary>
	/// Maps each non-empty move list's index to its moves; at least one list must be non-empty, or
	/// reading the first key fails.
	/// </summary>
	public void RequestPegSelection(int playerID, List<int> pegNumbers, List<List<int>> moves, bool sameOffsetForUnlockedPegs, bool allPegsLocked, Action<int, int> onComplete)
	{
		var selectablePegs = new Dictionary<int, List<int>>();
		foreach (var move in moves)
		{
			if (move.Count > 0)
			{
				selectablePegs[moves.IndexOf(move)] = move;
			}
		}

		// The first value of the first selectable move list decides the shortcut. For example,
		// moves [[],[3],[3],[]] with sameOffsetForUnlockedPegs picks peg 3 and calls onComplete(1,
		// 3) with no prompt.
		int peg = selectablePegs[selectablePegs.Keys.ToArray()[0]][0];
		if (allPegsLocked || (sameOffsetForUnlockedPegs && peg != 6 && peg != 1))
		{
			onComplete(selectablePegs.Keys.ToArray()[0], peg);
			return;
		}

		// Pegs that can move are highlighted both as unlockable and as movable, and are matched by
		// position i in moves.
		for (int i = 0; i < pegNumbers.Count; i++)
		{
			if (moves[i].Count > 0)
			{
				_experienceEngine.SetTokenUnlockable(playerID, pegNumbers[i]);
				_experienceEngine.SetTokenMovable(playerID, pegNumbers[i]);
			}
		}

		// The engine receives the moves as a jagged array in the same order as the list.
		_experienceEngine.RequestTokenSelection(playerID, moves.Select(l => l.ToArray()).ToArray());

		// When the given player picks, the delegate clears itself and the highlights, then returns
		// the chosen token and move.
		_requestTokenSelection = (playerNumber, tokenNumber, selectedMove) =>
		{
			if (playerNumber == playerID)
			{
				_requestTokenSelection = (player, token, move) =>
				{
					Debug.LogError("Request Token Selection Delegate not assigned");
				};

				for (int i = 0; i < pegNumbers.Count; i++)
				{
					if (moves[i].Count > 0)
					{
						ResetActiveTokens(playerID, pegNumbers[i]);
					}
				}

				onComplete(tokenNumber, selectedMove);
			}
		};
	}

	/// <summary>
	/// The engine summary callback is empty, so navigation follows straight away with the profiles
	/// and the winner id.
	/// </summary>
	public void ShowGameWon(int playerID)
	{
		_experienceEngine.ShowGameSummary(playerID,()=> {
			
		});
		TimerSubscription.Dispose();
		ResetActiveVfxs(playerID);

		// The summary screen gets the profile array under "profileData" and the winner's id under
		// "winnerID".
		var navigationDic = new Dictionary<string, object> { { "profileData", playerProfiles }, { "winnerID", playerID } };
		InGameHeaderDisplayActions.DispatchHideAbuseReportAction();
		InGameHeaderDisplayActions.DispatchHideAbuseReportConfirmAction();
		NavigateFromGame.NavigateToGameSummary(navigationDic);
	}

	/// <summary>
	/// Each shown emoji updates the last-sent emoji and the total-sent count in analytics before it
	/// is displayed.
	/// </summary>
	public void ShowEmoji(int playerID, EmojiState emoji)
	{
		AnalyticsState.getInstance()._lastEmojiSent = emoji.ToString();
		AnalyticsState.getInstance()._totalEmojisSent++;
		_experienceEngine.SetPlayerEmoji(playerID, emoji);
	}

	public void UpdateAudioState(int playerId, CallStatus status)
	{
		_experienceEngine.UpdateAudioState(playerId, status);
	}

	public void DestroyActivePlayerVFX()
	{
		_experienceEngine.DestroyActivePlayerVFX();
	}

	public void setPegOffsetImmediately(int playerId, int pegNumber, int offset)
	{
		_experienceEngine.MoveTokenImmediate(playerId, pegNumber, offset);
	}

	/// <summary>
	/// A value of 0 leaves the home stretch locked.
	/// </summary>
	public void setHasCutPegImmediately(int playerId, int value)
	{
		if (value != 0)
			_experienceEngine.UnlockHomeStretchImmediately(playerId, value);
	}

	public void ShowTimer(int playerNumber, int totalSeconds, int secondsLeft)
	{
		// The captured secondsLeft drops by one each second before it is sent, e.g. 10 shows 9 on
		// the first tick. A tick at 0 sends -1, and after that ticks return early. Each call
		// replaces TimerSubscription.
		TimerSubscription = Observable.Interval(TimeSpan.FromSeconds(1)).DoOnCompleted(() => _experienceEngine.ResetPlayerTimer(playerNumber)).Subscribe((long duration) =>
		{
			if (secondsLeft < 0)
			{
				return;
			}

			_experienceEngine.SetPlayerTimer(playerNumber, totalSeconds, --secondsLeft);
		});
	}

	/// <summary>
	/// Resets the engine's timer display and then ends the timer subscription.
	/// </summary>
	public void DisposeTimer(int playerId)
	{
		_experienceEngine.ResetPlayerTimer(playerId);
		TimerSubscription.Dispose();
	}

    /// <summary>
    /// Also called from SetupGame when the store reports autoplay on.
    /// </summary>
    public void SetAutoPlayActive(int playerId)
    {
        _experienceEngine.SetAutoPlayActive(playerId);
        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AUTOPLAY_STARTED);
    }

    public void Awake()
	{
        // Only state changes flagged by IsStateChanged toggle the object. AddTo ties the
        // subscription to this component, so it stays live while the object is inactive and can
        // show it again.
        LPStore.Subject
			.Where(state => state.ClassicExperienceEngineDisplayState.IsStateChanged)
			.Subscribe(state =>
			{
				if (LPStore.State.ClassicExperienceEngineDisplayState.show)
				{
					gameObject.SetActive(true);
				}
				else if (!LPStore.State.ClassicExperienceEngineDisplayState.show)
				{
					gameObject.SetActive(false);
				}
			}).AddTo(this);
	}
}
