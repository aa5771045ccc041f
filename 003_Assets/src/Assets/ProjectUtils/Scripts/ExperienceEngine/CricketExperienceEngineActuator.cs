/*
 * Connects turn logic to the injected cricket board engine. Each public call starts an animation
 * or UI change on the engine, and the engine reports completion through its delegate properties.
 * SetupGame has to run first: it picks avatars and names, places tokens, and points each engine
 * delegate at a private forwarding method, which calls a mutable Action field. Request methods
 * then put a one-shot handler in that field. The handler checks the reported player (and token or
 * step count), restores a logging default and calls the caller's onComplete. The engine holds the
 * forwarders, not the handlers, so replacing a field never means rewiring the engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EE;
using BestHTTP;
using TeldaLio;
using UniRx;
using Zenject;

/// <summary>
/// Unity component implementing ICricketLudoActuator on top of the engine. It keeps the profiles
/// from SetupGame so that later leaderboard, name, image and summary calls write into and read from
/// the same entries.
/// </summary>
public class CricketExperienceEngineActuator : MonoBehaviour, ICricketLudoActuator
{
    public const int DEFAULT_NO_OF_BALLS = 18;

    /// <summary>
    /// Filled by Zenject; almost every method dereferences it, so the binding has to exist before
    /// SetupGame or any request runs.
    /// </summary>
    [Inject]
    ExperienceEngineCricket _experienceEngine;

    ExperienceEnginePlayerScore[] playerScoreUIs;

    int _MyPlayerId;

    /// <summary>
    /// Shared logging fallback for the single-int handlers. One-shot handlers reset to it after
    /// firing, so a late or repeated completion from the engine only logs.
    /// </summary>
    private static Action<int> _defaultSingleArgAction = (_) =>
    {
        Debug.Log("Delegate not assigned");
    };

    /// <summary>
    /// Public fields are serialized by Unity, so inspector values replace these initial sizes.
    /// SetupGame reads ScoreDotColor by player slot.
    /// </summary>
    public Texture2D[] ProfileImage = new Texture2D[4];
    public Texture2D[] ScoreDotColor = new Texture2D[4];
    /// <summary>
    /// Avatar pools for human players; SetupGame draws random indices within each pool's current
    /// length.
    /// </summary>
    public Texture2D[] MaleProfiles = new Texture2D[24];
    public Texture2D[] FemaleProfiles = new Texture2D[17];

    /// <summary>
    /// Replaced by the array passed to SetupGame. Downloads, bot pictures, names and leaderboard
    /// data are later written into these entries, indexed by client player slot.
    /// </summary>
    PlayerProfile[] playerProfiles = new PlayerProfile[4];
    public Texture2D[] BotProfileImage = new Texture2D[4];
    /// <summary>
    /// Indices already drawn from the male and female pools. SetupGame recreates both lists, so two
    /// human players never share an avatar within one setup.
    /// </summary>
    private List<int> usedMaleAvatarIds = new List<int>();
    private List<int> usedFemaleAvatarIds = new List<int>();

    /// <summary>
    /// Each handler field below starts as a logging placeholder, so the forwarding methods can
    /// invoke it before any request has installed a real handler.
    /// </summary>
    Action<int> _diceRollCompleted = _defaultSingleArgAction;
    Action<int> _diceRollForResultCompleted = (playerNumber) =>
    {
        Debug.Log("Dice roll for result delegate not assigned");
    };

    Action<int, int, int> _requestTokenSelection = (playerNumber, tokenNumber, selectedMove) =>
    {
        Debug.Log("Request Token Delegate not assigned");
    };

    Action<int, int, int, int> _cutTokenComplete = (playerNumber, tokenNumber, otherPlayerNumber, otherTokenNumber) =>
    {
        Debug.Log("Cut Token Delegate not assigned");
    };

    Action<int, int, int> _moveTokenComplete = (playerNumber, tokenNumber, steps) =>
    {
        Debug.Log("Move Token Delegate not assigned");
    };

    Action<int, int> _unlockTokenComplete = (playerNumber, tokenNumber) =>
    {
        Debug.Log("Unlock Token Delegate Not Assigned");
    };

    Action<int, int> _didRequestToFreeHitSpin = (playerNumber, result) =>
    {
        Debug.Log("Request free hit Delegate not assigned");
    };

    Action<int> _didSpinWheelForResult = (playerNumber) =>
    {
        Debug.Log("Roll free hit result Delegate not assigned");
    };

    Action<int, EmojiState> _didSelectEmoji = (playerNumber, emojiState) =>
    {
        Debug.Log("Emoji Delegate not assigned. Called with playerID:" + playerNumber + " emojiState:" + emojiState.ToString());
    };

    Action<int, CallStatus> _didAudioStateChanged = (playerNumber, status) =>
    {
        Debug.Log("Audio Status Delegate not assigned. Called with playerID:" + playerNumber + " Audio State:" + status.ToString());
    };

    Action _didOpenBatsmen = () =>
    {
        Debug.Log("Open Batsman delegate is not assigned");
    };
    
    Action _didGameVFX = () =>
    {
        Debug.Log("Game tie delegate is not assigned");
    };

    /// <summary>
    /// Starts as Disposable.Empty so ShowGameWon and DisposeTimer can call Dispose even if
    /// ShowTimer has never run.
    /// </summary>
    IDisposable TimerSubscription = Disposable.Empty;

    public CricketExperienceEngineActuator()
    {

    }

    /// <summary>
    /// Undoes both highlight states that RequestPegSelection sets on a token.
    /// </summary>
    void ResetActiveTokens(int playerID, int pegNumber)
    {
        _experienceEngine.ResetTokenUnlockable(playerID, pegNumber);
        _experienceEngine.ResetTokenMovable(playerID, pegNumber);
    }

    /// <summary>
    /// Used when the game ends, to clear the timer display of the winning player.
    /// </summary>
    void ResetActiveVfxs(int playerId)
    {
        _experienceEngine.ResetPlayerTimer(playerId);
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so rand is 1 to 10. Slot 0 is male when
    /// rand is 1 to 8 (80 percent). Every other slot is male when rand is 6 to 10 (50 percent).
    /// </summary>
    bool IsMaleProfile(int i)
    {
        var rand = UnityEngine.Random.Range(1, 11);

        if (i == 0)
        {
            if (rand < 9)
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
            if (rand > 5)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }


    /// <summary>
    /// Installed as the engine's DidStopAutoPlay callback. It also clears the persisted auto-play
    /// flag and logs the stop to analytics, so resume logic does not restart auto-play.
    /// </summary>
    private void SetAutoPlayInActive(int playerId)
    {
        this._experienceEngine.SetAutoPlayInactive(playerId);

        NewGameResume.SetIsAutoPlayOn(false);

        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AUTOPLAY_STOPPED);
    }

    /// <summary>
    /// The normal and rematch starters pass the same arguments straight through; only the engine
    /// method differs.
    /// </summary>
    public void StartAudioChat(List<string> ALLMMID, PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatusMap, bool isAnyRealPlayerExceptMe)
    {
        this._experienceEngine.StartChat(ALLMMID, playerIDMapping, PlayerStatusMap, isAnyRealPlayerExceptMe);
    }

    public void StartAudioChatForRematch(List<string> ALLMMID, PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatusMap, bool isAnyRealPlayerExceptMe)
    {
        this._experienceEngine.StartChatForRematch(ALLMMID, playerIDMapping, PlayerStatusMap, isAnyRealPlayerExceptMe);
    }

    /// <summary>
    /// A null handler is replaced by a logging one, so DidSelectionOfEmoji never has to check
    /// before invoking.
    /// </summary>
    void SetDidSelectEmojiTrigger(Action<int, EmojiState> onEmojiSelect)
    {
        _didSelectEmoji = onEmojiSelect ?? ((playerNumber, emojiState) =>
        {
            Debug.Log("Emoji Delegate not assigned. Called with playerID:" + playerNumber + " emojiState:" + emojiState.ToString());
        });
        _experienceEngine.DidSelectEmoji = DidSelectionOfEmoji;
    }

    /// <summary>
    /// Stores the caller's audio handler and points the engine at the forwarder, in the same way as
    /// the emoji setter.
    /// </summary>
    void SetDidAudioStateChanged(Action<int, CallStatus> onAudioStatusChanged)
    {
        Debug.Log("setting callback");
        _didAudioStateChanged = onAudioStatusChanged;
        _experienceEngine.DidAudioStateChanged = DidAudioStatusChanged;
    }

    public void DisplayTimer()
    {
        this._experienceEngine.DisplayPlayerTimer();
    }

    public void SetDiceIntractable()
    {
        this._experienceEngine.SetDiceIntractableCallBack();
    }

    /// <summary>
    /// Drops any pending selection handler, so a late selection from the engine only logs. It then
    /// clears highlights on tokens whose move list, looked up by peg number, is not empty.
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

    public void SetImageURL(List<string> url, List<int> ImageURlSequence, List<string> PlayersName)
    {
        this._experienceEngine.SetImageURL(url, ImageURlSequence, PlayersName);
    }

    /// <summary>
    /// Has to run before any turn call. It builds the board, assigns avatars, names and analytics
    /// values, places tokens and wires every engine callback. ImageUrl, ImageURlSequence and
    /// PlayersName are read in parallel by index, and only for online or private-table games.
    /// </summary>
    public void SetupGame(int ballsForMatch, int numberOfPlayers, PlayerProfile[] profiles, bool isHotSeatMode = false, int[] activeCorners = null, int[] runOutOffsets = null, int[] freeHitOffsets = null, Action<int, EmojiState> onEmojiTriggered = null, bool isResumeGame = false, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null, Action<int, CallStatus> onAudioStatusChanged = null)
    {
        Debug.Log("Started game with player count : " + numberOfPlayers);

        playerProfiles = profiles;
        bool isComputerPlayerPresent = false;
        usedMaleAvatarIds = new List<int>();
        usedFemaleAvatarIds = new List<int>();

        // Board offset rotates the layout so the local player sits in the first position. Example:
        // in a four-player online game where the local client 0 maps to server id 2, the offset is
        // -2. In any other mode it stays 0.
        int offsetIndex = 0;
        if (LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
        {
            offsetIndex = PlayerIDMapping.GetInstance().GetServerFromClientPlayerID(0);
        }

        int offset = 0;
        if (LPUnidux.LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
        {
            offset = -(1) * offsetIndex;
        }

        // Holds the avatar chosen for each human slot so it can be given to audio chat by server
        // id. Bot slots are left null in this array.
        Texture2D[] audioChatActorTexture = new Texture2D[4];
        _experienceEngine.InitEmptyGameBoard(offset, freeHitOffsets, runOutOffsets, isHotSeatMode);

        // Runs over the supplied profiles rather than numberOfPlayers, so every profile gets a
        // score dot colour and an image before SetPlayers.
        for (int i = 0; i < playerProfiles.Length; i++)
        {
            playerProfiles[i].profileScoreDot = ScoreDotColor[i];

            // Any computer player sets this flag, which later skips the gender analytics and hides
            // audio chat.
            if (playerProfiles[i].isComputerPlayer)
            {
                isComputerPlayerPresent = true;
                AnalyticsState.getInstance()._maleOppenentPercent = AnalyticsConstant.Values.MALE_PERCENT_COMP;
                AnalyticsState.getInstance()._femaleOppenentPercent = AnalyticsConstant.Values.MALE_PERCENT_COMP;

                // With four profiles, each bot takes the bot image at its own slot, wrapped by the
                // array length. With fewer profiles, the image at index 2 is written to profile 1.
                if (playerProfiles.Length == 4)
                {
                    playerProfiles[i].profileImage = BotProfileImage[i % BotProfileImage.Length];
                }
                else
                {
                    playerProfiles[1].profileImage = BotProfileImage[2];
                }
            }
            else
            {
                // Slot 0 is the local player, so only its gender is recorded as the user's own
                // avatar in analytics.
                var isMale = IsMaleProfile(i);
                playerProfiles[i].isMaleProfile = isMale;
                if (i == 0)
                {
                    AnalyticsState.getInstance()._meAvatarGender = playerProfiles[i].isMaleProfile ? AnalyticsConstant.Values.ME_AVATAR_GENDER_MALE : AnalyticsConstant.Values.ME_AVATAR_GENDER_FEMALE;
                }
                if (isMale)
                {
                    // Redraws until the index is unused, then records it so later human slots
                    // choose a different avatar from the same pool.
                    var random = UnityEngine.Random.Range(0, MaleProfiles.Length);
                    while (usedMaleAvatarIds.Contains(random))
                    {
                        random = UnityEngine.Random.Range(0, MaleProfiles.Length);
                    }

                    playerProfiles[i].profileImage = MaleProfiles[random];
                    audioChatActorTexture[i] = MaleProfiles[random];
                    usedMaleAvatarIds.Add(random);
                }
                else
                {
                    var random = UnityEngine.Random.Range(0, FemaleProfiles.Length);
                    while (usedFemaleAvatarIds.Contains(random))
                    {
                        random = UnityEngine.Random.Range(0, FemaleProfiles.Length);
                    }

                    playerProfiles[i].profileImage = FemaleProfiles[random];
                    audioChatActorTexture[i] = FemaleProfiles[random];
                    usedFemaleAvatarIds.Add(random);
                }
            }
        }

        // Only networked games (online or private table) use server ids, audio chat images and the
        // remote picture and name lists.
        if (LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER || LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
        {
            PlayerIDMapping playerIDMapping = new PlayerIDMapping();
            playerIDMapping.GetMapping();
            // Only client slots that have a server mapping get their locally chosen avatar sent to
            // audio chat. Unmapped slots are skipped.
            Dictionary<int, int> clientToServerMap = playerIDMapping.GetClientToServerMapping();
            for (int i = 0; i < audioChatActorTexture.Length; i++)
            {
                if (clientToServerMap.ContainsKey(i))
                {
                    AudioChatManager.SetPlayerImages(audioChatActorTexture[i], playerIDMapping.GetServerFromClientPlayerID(i));
                }
            }

            // ImageURlSequence[i] is the server player id for ImageUrl[i] and PlayersName[i]. It
            // is converted to the client slot that indexes playerProfiles.
            for (int i = 0; i < ImageUrl.Count; ++i)
            {
                int client_playerId = playerIDMapping.GetClientFromServerPlayerID(ImageURlSequence[i]);
                int server_playerId = ImageURlSequence[i];
                bool isComputer = playerIDMapping.GetPlayerIdentity(ImageURlSequence[i]);

                // In a rematch, client slot 1 reuses the opponent picture and name stored by
                // FacebookLoginHandler instead of the URL.
                if (LPUnidux.LPState.rematchState.isRematch && client_playerId == 1)
                {
                    playerProfiles[client_playerId].profileImage = FacebookLoginHandler.GetInstance().GetGlobalOnlineOpponentProfilePicHolder();
                    playerProfiles[client_playerId].name = Utilities.FormattedAudioChatName(FacebookLoginHandler.GetInstance().GetGlobalOnlineOpponentName(), false);
                }
                else
                {
                    // An empty URL leaves the avatar and name chosen earlier in this method
                    // unchanged.
                    if (!string.IsNullOrEmpty(ImageUrl[i]))
                    {
                        // Human players, and the local slot even if flagged as computer, load from
                        // the URL. Other computer players use the bot picture branch.
                        if (!isComputer || client_playerId == 0)
                        {
                            // A URL that fails the validity check gets the placeholder sprite
                            // immediately, both in the profile and in audio chat. On this path the
                            // name is not updated.
                            if (!Utilities.CheckValidUrl(ImageUrl[i]))
                            {
                                Texture2D placeHolderImage = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty).texture;
                                playerProfiles[client_playerId].profileImage = placeHolderImage;
                                AudioChatManager.SetPlayerImages(placeHolderImage, server_playerId);
                            }

                            else
                            {
                                // The download is asynchronous, so the profile image and audio
                                // chat image change after setup returns. client_playerId and
                                // server_playerId are declared inside the loop, so each callback
                                // captures its own pair.
                                new HTTPRequest(new Uri(ImageUrl[i]), (request, response) =>
                                {
                                    if (response != null)
                                    {
                                        try
                                        {
                                            // LoadImage resizes the texture to the decoded image,
                                            // so 128 by 128 is only the initial allocation.
                                            Texture2D tMap = new Texture2D(128, 128, TextureFormat.RGB565, true, false);
                                            tMap.LoadImage(response.Data);
                                            playerProfiles[client_playerId].profileImage = tMap;
                                            AudioChatManager.SetPlayerImages(tMap, server_playerId);
                                        }
                                        catch (Exception)
                                        {
                                            // A decode or assignment error falls back to the same
                                            // placeholder as a missing response. Every started
                                            // download therefore ends with some image.
                                            Texture2D placeHolderImage = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty).texture;
                                            playerProfiles[client_playerId].profileImage = placeHolderImage;
                                            AudioChatManager.SetPlayerImages(placeHolderImage, server_playerId);
                                        }
                                    }
                                    else
                                    {
                                        Texture2D placeHolderImage = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty).texture;
                                        playerProfiles[client_playerId].profileImage = placeHolderImage;
                                        AudioChatManager.SetPlayerImages(placeHolderImage, server_playerId);
                                    }

                                }).Send();

                                // Names are set right after sending, without waiting for the
                                // image. The local slot 0 keeps its own name, while other slots
                                // also update the abuse-report name and the stored opponent name.
                                if (client_playerId != 0)
                                {
                                    playerProfiles[client_playerId].name = Utilities.FormattedAudioChatName(PlayersName[i], false);
                                    PlayerAbuseClickHandler.SetPlayerName(server_playerId, Utilities.FormattedAudioChatName(PlayersName[i], false));
                                    FacebookLoginHandler.GetInstance().SetGlobalOnlineOpponentName(PlayersName[i]);
                                }
                            }
                        }
                        else
                        {
                            // Remote bots get their name immediately. Their picture comes from
                            // BotProfileHandler, keyed by the URL string.
                            if (client_playerId != 0)
                            {
                                playerProfiles[client_playerId].name = Utilities.FormattedAudioChatName(PlayersName[i], false);
                                PlayerAbuseClickHandler.SetPlayerName(server_playerId, Utilities.FormattedAudioChatName(PlayersName[i], false));
                                FacebookLoginHandler.GetInstance().SetGlobalOnlineOpponentName(PlayersName[i]);

                                BotProfileHandler.GetInstance().GetPicForBotProfile(ImageUrl[i], (botProfilePic) =>
                                {
                                    // The callback can arrive after setup, so the slot is checked
                                    // against the current profiles array before writing.
                                    if (playerProfiles.Length > client_playerId)
                                    {
                                        playerProfiles[client_playerId].profileImage = botProfilePic;
                                        AudioChatManager.SetPlayerImages(botProfilePic, server_playerId);

                                    }
                                });
                            }
                        }
                    }
                }
            }
        }

        if (!isComputerPlayerPresent)
        {
            // Gender shares are worked out only among opponents, skipping slot 0, and only when no
            // computer player is present.
            int malePlayers = 0;
            for (int i = 0; i < numberOfPlayers; i++)
            {
                if (i == 0)
                {
                    continue;
                }
                else
                {
                    if (playerProfiles[i].isMaleProfile)
                    {
                        malePlayers++;
                    }
                }
            }
            // The division is done in integers before conversion to float. Example: 4 players with
            // 2 male opponents gives 200 / 3 = 66, so the values are 66 and 34.
            float malePercent = malePlayers * 100 / (numberOfPlayers - 1);
            float femalePercent = 100f - malePercent;
            AnalyticsState.getInstance()._maleOppenentPercent = malePercent.ToString();
            AnalyticsState.getInstance()._femaleOppenentPercent = femalePercent.ToString();
        }

        // Profiles go to the engine after the local avatars are set. Downloaded and bot pictures
        // arrive later and are written into the same profile entries.
        _experienceEngine.SetPlayers(numberOfPlayers, profiles, activeCorners);

        // Audio chat is hidden for pass-and-play and for any game with a computer player.
        if (isHotSeatMode || isComputerPlayerPresent)
        {
            _experienceEngine.HideAudioChatItems();
        }
        // Each player starts with SetTokensInCorner(i, 4), a 0/0 score and an empty score history.
        for (int i = 0; i < numberOfPlayers; i++)
        {
            _experienceEngine.SetTokensInCorner(i, 4);

            _experienceEngine.UpdatePlayerScore(i, 0, 0, false);
            _experienceEngine.SetScoreHistory(new int[] { }, i);
        }

        // Resumed games skip the opening batsmen animation.
        if(!isResumeGame)
        _experienceEngine.OpenBatsmen();

        // Restores auto-play from the store when a game starts with it already on.
        if (LPUnidux.LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
        {
            SetAutoPlayActive(_MyPlayerId);
        }

        _experienceEngine.ShowRemainingBalls(ballsForMatch);

        // Forwarders are installed once here. Later requests only swap the private handler fields.
        _experienceEngine.DidRequestDiceRoll = DiceRollCompleteOnAsked;
        _experienceEngine.DidRollDiceForResult = DiceRollCompletedOnResultGiven;
        _experienceEngine.DidRequestTokenSelection = DidRequestTokenSelection;
        _experienceEngine.DidCutToken = DidCutTokenComplete;
        _experienceEngine.DidMoveToken = DidMoveTokenComplete;
        _experienceEngine.DidUnlockToken = DidUnlockTokenComplete;
        _experienceEngine.DidRequestToFreeHitSpin = DidRequestFreeHitSpin;
        _experienceEngine.DidSpinWheelForResult = DidSpinWheelForResult;
        _experienceEngine.DidDisplayGameTieVFX = DidDisplayGameTieVFX;
        _experienceEngine.DidStopAutoPlay = SetAutoPlayInActive;

        // These two go through setters because their handlers come from the caller, not from a
        // request.
        SetDidSelectEmojiTrigger(onEmojiTriggered);
        SetDidAudioStateChanged(onAudioStatusChanged);

        // The game number user property is set to 1 only for online multiplayer setups.
        if(LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
        {
            AnalyticsProxy.AddUserProperty(AnalyticsConstant.Keys.GAME_NUMBER, 1);
        }
    }

    /// <summary>
    /// Brings tokens 0 and 1 of the player straight to the doorstep.
    /// </summary>
    void InitPegs(int playerID)
    {
        _experienceEngine.UnlockTokenToDoorstep(playerID, 0, false);
        _experienceEngine.UnlockTokenToDoorstep(playerID, 1, false);
    }

    /// <summary>
    /// Engine tie callback. It runs whatever handler GameTie has installed, in order.
    /// </summary>
    void DidDisplayGameTieVFX()
    {
        _didGameVFX();
    }

    /// <summary>
    /// The tie variant brings back only token 0.
    /// </summary>
    void InitGameTiePegs(int playerID)
    {
        _experienceEngine.UnlockTokenToDoorstep(playerID, 0, false);
    }

    void DidSpinWheelForResult(int playerNumber)
    {
        _didSpinWheelForResult(playerNumber);
    }

    void DidRequestFreeHitSpin(int playerNumber, int result)
    {
        _didRequestToFreeHitSpin(playerNumber, result);
    }

    void DidSelectionOfEmoji(int playerID, EmojiState emojiState)
    {
        _didSelectEmoji(playerID, emojiState);
    }

    void DidAudioStatusChanged(int playerID, CallStatus status)
    {
        _didAudioStateChanged(playerID, status);
    }

    /// <summary>
    /// Each forwarder reads its field at call time, so a handler replaced after SetupGame still
    /// receives the engine's events.
    /// </summary>
    void DidMoveTokenComplete(int playerNumber, int tokenNumber, int steps)
    {
        _moveTokenComplete(playerNumber, tokenNumber, steps);
    }

    void DidCutTokenComplete(int playerNumber, int tokenNumber, int otherPlayerNumber, int otherTokenNumber)
    {
        _cutTokenComplete(playerNumber, tokenNumber, otherPlayerNumber, otherTokenNumber);
    }

    void DidUnlockTokenComplete(int playerNumber, int tokenNumber)
    {
        _unlockTokenComplete(playerNumber, tokenNumber);
    }

    void DidOpenBatsmanComplete()
    {
        _didOpenBatsmen();
    }

    void DiceRollCompleteOnAsked(int playerNumber)
    {
        _diceRollCompleted(playerNumber);
    }

    void DiceRollCompletedOnResultGiven(int playerNumber)
    {
        _diceRollForResultCompleted(playerNumber);
    }

    /// <summary>
    /// Logs the player's choice, then forwards it to the pending selection handler.
    /// </summary>
    void DidRequestTokenSelection(int playerNumber, int tokenNumber, int selectedMove)
    {
        Debug.Log("player id : " + playerNumber + " token number : " + tokenNumber + " selected Move : " + selectedMove);
        _requestTokenSelection(playerNumber, tokenNumber, selectedMove);
    }

    /// <summary>
    /// Starts the roll animation. The handler ignores completions for other players and resets
    /// itself before calling onComplete, so it fires at most once.
    /// </summary>
    public void RequestDiceRoll(int playerID, Action onComplete)
    {
        _experienceEngine.RequestDiceRoll(playerID);

        _diceRollCompleted = (value) =>
        {
            if (value == playerID)
            {
                _diceRollCompleted = _defaultSingleArgAction;

                onComplete();
            }
        };
    }

    /// <summary>
    /// The spin result reported by the engine is passed through to onComplete. As with the dice,
    /// only the requesting player's completion counts.
    /// </summary>
    public void RequestFreeHit(int playerID, Action<int> onComplete)
    {
        _experienceEngine.RequestToFreeHitSpin(playerID);

        _didRequestToFreeHitSpin = (playerNumber, result) =>
        {
            if (playerNumber == playerID)
            {
                _didRequestToFreeHitSpin = (_playerNumber, _result) =>
                {
                    Debug.Log("Request free hit Delegate not assigned");
                };

                onComplete(result);
            }
        };
    }
    /// <summary>
    /// Faces 6 and 1 are sent with a third argument of 1; every other face is sent with 0.
    /// </summary>
    public void RollDiceResult(int playerID, int result, Action onComplete)
    {
        if (result == 6 || result == 1)
        {
            _experienceEngine.RollDiceForResult(playerID, result, 1);
        }
        else
        {
            _experienceEngine.RollDiceForResult(playerID, result, 0);
        }

        _diceRollForResultCompleted = (value) =>
        {
            if (value == playerID)
            {
                _diceRollForResultCompleted = _defaultSingleArgAction;

                // onComplete runs one second after the engine reports the roll, through a timer
                // that completes after its single tick.
                Observable.Timer(TimeSpan.FromSeconds(1d)).DoOnCompleted(onComplete).Subscribe();
            }
        };
    }

    /// <summary>
    /// After the matching player's spin, the wheel waits two seconds, switches back to the normal
    /// dice and only then calls onComplete.
    /// </summary>
    public void RollFreeHitResult(int playerID, int result, Action onComplete)
    {
        _experienceEngine.ShowSpinResult(playerID, result, 1);

        _didSpinWheelForResult = (playerNumber) =>
        {
            if (playerNumber == playerID)
            {
                _didSpinWheelForResult = _defaultSingleArgAction;

                Observable.Timer(TimeSpan.FromSeconds(2d)).DoOnCompleted(() => { _experienceEngine.ResetToNormalDice(); onComplete(); }).Subscribe();
            }
        };
    }

    /// <summary>
    /// Writes the score first, so both leaderboard refreshes below read the new value back from the
    /// engine. A null history leaves the shown history unchanged.
    /// </summary>
    public void UpdateScore(int playerID, int score, int wickets, List<int> winnersSoFar, List<int> scoreHistory = null, bool isFreeHit = false)
    {
        _experienceEngine.UpdatePlayerScore(playerID, score, wickets, isFreeHit);


        if (scoreHistory != null)
        {
            _experienceEngine.SetScoreHistory(scoreHistory.ToArray(), playerID);
        }

        // LeaderBoard Logic
        SetTopPlayerInfoForOverUps(winnersSoFar);
        // The full list is refreshed as well, so both views show the score just written.
        SetAllAvailablePlayerInfo();
    }

    // LeaderBoard Related Functionality

    public void SetTopPlayerInfoForOverUps(List<int> winnersSoFar)
    {

        // winnersSoFar holds client slots in finishing order. Each profile gets its colour and
        // current score from the engine before the list is sent.
        var winnerProfiles = new List<PlayerProfile>();

        foreach (var K in winnersSoFar)
        {
            PlayerProfile player = playerProfiles[K];
            Color playerColor = _experienceEngine.GetPlayerColor(K);
            player.playerColor = playerColor;
            player.playerScore = _experienceEngine.GetPlayerScore(K);
            winnerProfiles.Add(player);
        }

        _experienceEngine.SetWinnnerPlayerInfo(winnerProfiles);
    }

    public void SetAllAvailablePlayerInfo()
    {
        // Same filling as the winners list, but for every profile slot in index order.
        var winnerProfiles = new List<PlayerProfile>();

        for (int i = 0; i < playerProfiles.Count(); i++)
        {
            PlayerProfile player = playerProfiles[i];
            Color playerColor = _experienceEngine.GetPlayerColor(i);
            player.playerColor = playerColor;
            player.playerScore = _experienceEngine.GetPlayerScore(i);
            winnerProfiles.Add(player);
        }

        _experienceEngine.SetAllAvailablePlayerinfo(winnerProfiles);
    }


    /// <summary>
    /// Shows the new count, in the same way SetupGame shows the starting count.
    /// </summary>
    public void UpdateBallsLeft(int ballsLeft)
    {
        _experienceEngine.ShowRemainingBalls(ballsLeft);
    }

    public void SetDiceHistory(int playerID, List<int> history)
    {
    }

    /// <summary>
    /// Networked games are ready only while the web socket is active. Local games are always ready.
    /// </summary>
    bool IsReadyToReceiveMessage()
    {
        if (LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER || LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
        {
            if (LPUnidux.LPStore.State.InternetCheckByWebSocket.IsWebSocketActive)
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

    /// <summary>
    /// The opening batsmen handler is installed before the player is activated, so the engine's
    /// callback reaches this turn's caller.
    /// </summary>
    public void StartPlayerTurn(int playerID, Action onOpeningBatsmanCompleted)
    {
        _didOpenBatsmen = onOpeningBatsmanCompleted;
        _experienceEngine.DidOpenBatsmen = DidOpenBatsmanComplete;

        // The first turn after the scene loads also finishes loading: it marks the scene active,
        // then shows the disconnection screen or clears the loading state.
        if (LPUnidux.LPStore.State.Network.IsGameSceneLoading)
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

            if (LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
            {
                // Joined people plus the local player. Example: 2 joined gives 3, which selects
                // THREE_PLAYER. A count outside 2 to 4 dispatches the action without setting a
                // type.
                int realPlayersCount = LPUnidux.LPStore.State.Choice.JoinedPeopleCount + 1;

                var setPlayerAction = new NewSetPlayerSetupType.Action();

                if (realPlayersCount == 2)
                {
                    setPlayerAction.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER;
                }

                if (realPlayersCount == 3)
                {
                    setPlayerAction.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.THREE_PLAYER;
                }

                if (realPlayersCount == 4)
                {
                    setPlayerAction.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER;
                }

                LPUnidux.LPStore.Dispatch(setPlayerAction);
            }
        }

        // Marks slots 1 to 3 inactive before activating the current player. Slot 0 is not reset in
        // this loop.
        for (int i = 1; i < 4; i++)
        {
            _experienceEngine.SetPlayerInactive(i);
        }

        _experienceEngine.SetPlayerActive(playerID);
    }

    /// <summary>
    /// Only deactivates the player; timers and highlights are cleared by other calls.
    /// </summary>
    public void EndPlayerTurn(int playerID)
    {
        _experienceEngine.SetPlayerInactive(playerID);
    }

    /// <summary>
    /// Moves the token to its doorstep and marks it as in a safe zone. The handler waits for that
    /// exact player and token.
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
                    Debug.Log("Unlock Token Delegate Not Assigned");
                };

                onComplete();
            }
        };
    }

    /// <summary>
    /// A left-safe-cell change is applied before an entered-safe-cell change, so a token can do
    /// both in one move.
    /// </summary>
    public void MovePeg(int playerID, int pegNumber, int forwardSteps, bool isRunout, bool isFreeHit, bool enteredSafeCell, bool leftSafeCell, Action onComplete)
    {
        if (leftSafeCell)
        {
            _experienceEngine.TokenLeftSafeZone(playerID, pegNumber);
        }

        if (enteredSafeCell)
        {
            _experienceEngine.TokenEnteredSafeZone(playerID, pegNumber);
        }

        _experienceEngine.MoveTokenForward(playerID, pegNumber, forwardSteps);

        // Completion has to match player, token and step count. A completion for a different move
        // of the same token only logs, and the handler stays in place.
        _moveTokenComplete = (playerNumber, tokenNumber, steps) =>
        {
            if (playerNumber == playerID && tokenNumber == pegNumber && steps == forwardSteps)
            {
                _moveTokenComplete = (player, token, move) =>
                {
                    Debug.Log("Move Token Delegate not assigned");
                };

                // Run-out and free-hit effects start only after the move animation, and before
                // onComplete.
                if (isRunout)
                {
                    _experienceEngine.RemoveRunOutTokenFromBoard(playerID, pegNumber);
                    _experienceEngine.TriggerAllOutVfx(playerID, 3);
                }

                if (isFreeHit)
                {
                    _experienceEngine.TokenEnteredFreeHitZone(playerID, pegNumber);
                }

                onComplete();
            }
        };
    }

    /// <summary>
    /// Removes the cut token and plays the all-out effect with 4 (run-outs use 3). The handler does
    /// not check ids, so the next cut completion of any kind fires it.
    /// </summary>
    public void CutPeg(int playerID, int pegNumber, int otherPlayerID, int otherPlayerPeg, Action onComplete)
    {
        _experienceEngine.RemoveCutTokenFromBoard(playerID, pegNumber, otherPlayerID, otherPlayerPeg);
        _experienceEngine.TriggerAllOutVfx(playerID, 4);

        _cutTokenComplete = (playerNumber, tokenNumber, otherPlayerNumber, otherTokenNumber) =>
        {
            _cutTokenComplete = (player, token, otherPlayer, otherToken) =>
            {
                Debug.LogError("Cut Token Delegate not assigned");
            };

            onComplete();
        };
    }

    public void RequestPegSelection(int playerID, List<int> pegNumbers, List<List<int>> moves, bool sameOffsetForUnlockedPegs, bool allPegsLocked, Action<int, int> onComplete)
    {
        // Maps each non-empty move list to its position. IndexOf finds lists by reference, so each
        // list keeps its own index.
        Dictionary<int, List<int>> movingTokensMap = new Dictionary<int, List<int>>();
        foreach (var K in moves)
        {
            if (K.Count > 0)
            {
                movingTokensMap[moves.IndexOf(K)] = K;
            }
        }

        // Needs at least one token with a non-empty move list; with none, the empty key array has
        // no first element and the access throws.
        int _initialPlayerIndex = movingTokensMap[movingTokensMap.Keys.ToArray()[0]][0];

        // Highlights only tokens that have moves. moves[i] lines up with pegNumbers[i], and the
        // engine receives every list as a jagged array, empty lists included.
        for (int i = 0; i < pegNumbers.Count; i++)
        {
            if (moves[i].Count > 0)
            {
                _experienceEngine.SetTokenUnlockable(playerID, pegNumbers[i]);
                _experienceEngine.SetTokenMovable(playerID, pegNumbers[i]);
            }
        }
        _experienceEngine.RequestTokenSelection(playerID, moves.Select(l => l.ToArray()).ToArray());

        // Accepts the first selection from this player, clears the highlights it set and reports
        // the token and chosen move.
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
    /// The handler is installed only once the engine's tie callback runs. It runs when
    /// DidDisplayGameTieVFX later fires.
    /// </summary>
    public void GameTie(List<int> winnerPlayerIDs, List<int> loserPlayerIDs, bool TieViaAllOut, Action onVFXCompleted)
    {
        _experienceEngine.GameTie(TieViaAllOut, () =>
        {
            _didGameVFX = () =>
            {
                // Winners keep one token in the corner and get token 0 back. Losers are emptied
                // and removed from the game.
                foreach (var winner in winnerPlayerIDs)
                {
                    _experienceEngine.SetTokensInCorner(winner, 1);
                    InitGameTiePegs(winner); 
                }

                foreach (var loser in loserPlayerIDs)
                {
                    _experienceEngine.SetTokensInCorner(loser, 0);
                    _experienceEngine.RemovePlayerFromGame(loser);
                }
            };
            // Multicast delegates run in the order they were added, so the board changes happen
            // before onVFXCompleted. Reassigning the field inside does not affect the call already
            // in progress.
            _didGameVFX += () => {  
                _didGameVFX = () => {
                    Debug.LogError("Game tie delegate is not assigned");
                };

                onVFXCompleted();
            };
        });
    }

    /// <summary>
    /// Stops the turn timer and clears the winner's timer before navigating, so the timer does not
    /// tick over the summary scene.
    /// </summary>
    public void ShowGameWon(int playerID, Dictionary<int, Tuple<int, int>> scoreMap)
    {
        _experienceEngine.ShowGameSummary(playerID, () =>
        {
            TimerSubscription.Dispose();
            ResetActiveVfxs(playerID);

            // Profiles are stored as object under profileData because the navigation dictionary
            // holds object values.
            var profiles = playerProfiles; object profileData = profiles;

            NavigateFromCricketGame.NavigateToGameSummary(
                new Dictionary<string, object>() {
                    {"profileData", profileData},
                    {"playerScores", scoreMap},
                    {
                        "winnerID", playerID
                    }
                }
            );
        });
    }

    /// <summary>
    /// Counts every emoji shown here in analytics, whoever sent it, before displaying it.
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

    /// <summary>
    /// Jumps a token to an offset without animation or completion callback.
    /// </summary>
    public void setPegOffsetImmediately(int playerId, int pegNumber, int offset)
    {
        _experienceEngine.MoveTokenImmediate(playerId, pegNumber, offset);
    }

    /// <summary>
    /// Sets the score without the free-hit flag and without refreshing the leaderboard.
    /// </summary>
    public void SetPlayerScoreImmediately(int playerId, int score, int wickets)
    {
        _experienceEngine.UpdatePlayerScore(playerId, score, wickets, false);
    }

    /// <summary>
    /// Ticks every second and sends the decremented count to the engine. Each call replaces
    /// TimerSubscription, so DisposeTimer stops only the latest timer.
    /// </summary>
    public void ShowTimer(int playerNumber, int totalSeconds, int secondsLeft)
    {
        TimerSubscription = Observable.Interval(TimeSpan.FromSeconds(1d)).DoOnCompleted(() =>
        {
            _experienceEngine.ResetPlayerTimer(playerNumber);
        }).Subscribe((duration) =>
        {
            // Example: secondsLeft 3 sends 2, 1, 0 and -1 on the first four ticks. After that the
            // check ignores ticks until the subscription is disposed.
            if (secondsLeft < 0)
                return;
            _experienceEngine.SetPlayerTimer(playerNumber, totalSeconds, secondsLeft = secondsLeft - 1);
        });
    }

    /// <summary>
    /// Resets the display, then stops the tick subscription.
    /// </summary>
    public void DisposeTimer(int playerId)
    {
        _experienceEngine.ResetPlayerTimer(playerId);
        TimerSubscription.Dispose();
    }

    /// <summary>
    /// Shows or hides this object whenever the store marks the display state changed. AddTo ties
    /// the subscription's lifetime to this component.
    /// </summary>
    void Awake()
    {
        LPUnidux.LPStore.Subject.Where(state => state.CricketExperienceEngineDisplayState.IsStateChanged).Subscribe(state =>
        {
            if (LPUnidux.LPStore.State.CricketExperienceEngineDisplayState.show)
            {
                gameObject.SetActive(true);
            }
            else if (!LPUnidux.LPStore.State.CricketExperienceEngineDisplayState.show)
            {
                gameObject.SetActive(false);
            }
        }).AddTo(this);
    }

    /// <summary>
    /// Counterpart of SetAutoPlayInActive, used by SetupGame when the store says auto-play is on.
    /// </summary>
    public void SetAutoPlayActive(int playerId)
    {
        _experienceEngine.SetAutoPlayActive(playerId);
        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AUTOPLAY_STARTED);
    }
}
