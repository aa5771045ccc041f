/*
 * Connects a turn-based treasure-hunt ludo game flow to the injected ExperienceEngineTreasureHunt,
 * which draws the board, tokens, dice, chests, timers and emojis. Most request methods start an
 * engine animation and then store a one-shot callback in one of the delegate fields. The engine's
 * Did* events, wired in SetupGame, pass through small forwarding methods into those fields. When
 * the reported player (and, where checked, token and steps) match, the field is reset to a logging
 * placeholder before the caller's onComplete runs. SetupGame must run before any turn request,
 * because it builds the profiles and assigns the engine callbacks. Timers use UniRx subscriptions,
 * and Awake shows or hides the game object from store state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using EE;
using LudoPlayer;
using LudoPlayer.Card;
using LudoPlayer.Extra;
using LudoPlayer.Screens;
using LudoPlayer.Screens.ChatPannel;
using LPLibrary;
using static LPUnidux;
using Service;
using UniRx;
using UniRx.Diagnostics;
using UnityEngine;
using Zenject;
using Unity8bitCoreSDK;

public class TreasureExperienceEngineActuator : MonoBehaviour, ITreasureLudoActuator
{
    /// <summary>
    /// Every visual change goes through this engine, so all public methods depend on injection
    /// having run first.
    /// </summary>
    [Inject] private ExperienceEngineTreasureHunt _experienceEngine;
    public Texture2D[] ProfileImage = new Texture2D[4];

    /// <summary>
    /// SetupGame indexes this array by profile position, so it needs at least as many entries as
    /// profiles.
    /// </summary>
    public Texture2D[] ScoreDotColor = new Texture2D[4];
    /// <summary>
    /// Pool of avatars for human players. SetupGame draws indices from it without repeating one
    /// within a game, so its retry loop only ends if the pool has more unused images than players
    /// taking from it.
    /// </summary>
    public Texture2D[] MaleProfiles = new Texture2D[24];
    public Texture2D[] FemaleProfiles = new Texture2D[17];

    /// <summary>
    /// SetupGame replaces this with the caller's array, so avatar and name writes go into that same
    /// array.
    /// </summary>
    private PlayerProfile[] playerProfiles = new PlayerProfile[4];
    public Texture2D[] BotProfileImage = new Texture2D[4];


    /// <summary>
    /// Player index passed to SetAutoPlayActive when the store reports auto play on at setup.
    /// </summary>
    private int _MyPlayerId;

    // Testable
    private static Action<int> _defaultSingleArgAction = (_) => { Debug.Log("Delegate not assigned"); };
    /// <summary>
    /// Shared placeholder instance; the single-argument callback fields are reset to it once their
    /// pending request is answered.
    /// </summary>
    private Action<int> _diceRollCompleted = _defaultSingleArgAction;

    private Action<int> _diceRollForResultCompleted = (playerNumber) => { Debug.Log("Dice roll for result delegate not assigned"); };
    
    private Action<int, int, int> _requestTokenSelection = (playerNumber, tokenNumber, selectedMove) =>
    {
        Debug.Log("Request Token Delegate not assigned");
    };
    private Action<int> _didRequestToPickChest = (playerNumber) =>
    {
        Debug.Log("Request pick chest Delegate not assigned");
    };

    private Action<int, int, int, int> _cutTokenComplete = (playerNumber, tokenNumber, otherPlayerNumber, otherTokenNumber) =>
    {
        Debug.Log("Cut Token Delegate not assigned");
    };
    
    private Action<int, int, int> _moveTokenComplete = (playerNumber, tokenNumber, stepsWalked) =>
    {
        Debug.Log("Move Token Delegate not assigned");
    };

    private Action<int, int> _unlockTokenComplete = (playerNumber, tokenNumber) =>
    {
        Debug.Log("Unlock Token Delegate Not Assigned");
    };

    private Action<int> _didPickChestForResult = (playerNumber) => { Debug.Log("Pick Chest result Delegate not assigned"); };
    
    private Action<int, EmojiState> _didSelectEmoji = (playerNumber, emojiState) =>
    {
        Debug.Log("Emoji Delegate not assigned. Called with playerID:" + playerNumber + " emojiState:" + emojiState);
    };
    
    /// <summary>
    /// Starts as Disposable.Empty so DisposeTimer and ShowGameWon can call Dispose before any timer
    /// was started. It holds only the latest ShowTimer subscription.
    /// </summary>
    private IDisposable TimerSubscription = Disposable.Empty;
    
#region PrivateMethods

    /// <summary>
    /// Clears both highlight states of one peg; used after a selection is answered or cancelled.
    /// </summary>
    void ResetActiveTokens(int playerID, int pegNumber)
    {
        _experienceEngine.ResetTokenUnlockable(playerID, pegNumber);
        _experienceEngine.ResetTokenMovable(playerID, pegNumber);
    }

    void ResetActiveVfxs(int playerId)
    {
        _experienceEngine.ResetPlayerTimer(playerId);
    }
    
    /// <summary>
    /// Avatar indices already given out in the current game; SetupGame clears both lists so repeats
    /// are only avoided within one game.
    /// </summary>
    private List<int> usedMaleAvatarIDs = new List<int>();
    private List<int> usedFemaleAvatarIDs = new List<int>();


    /// <summary>
    /// Random.Range with int arguments excludes the maximum, so the draw is 1 to 10. Position 0 is
    /// male for draws 1 to 8 (80%); other positions for 6 to 10 (50%).
    /// </summary>
    private bool IsMaleProfile(int i)
    {
        var randomNumber = UnityEngine.Random.Range(1, 11);
        if (i == 0)
        {
            if (randomNumber < 9)
            {
                return true;
            }
            return false;
        }
        else
        {
            if (randomNumber > 5)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Assigned to the engine's DidStopAutoPlay in SetupGame; it also clears the resume flag so a
    /// resumed game does not restart auto play.
    /// </summary>
    private void SetAutoPlayInActive(int playerId)
    {
        _experienceEngine.SetAutoPlayInactive(playerId);
        NewGameResume.SetIsAutoPlayOn(false);
    }

#endregion
    public void StartAudioChat(List<string> AllMMID, PlayerIDMapping playerIDMapping)
    {
    }
    
    /// <summary>
    /// A null handler falls back to a logging delegate. The engine is given the forwarding method,
    /// not the handler, so later changes to _didSelectEmoji take effect without rewiring the
    /// engine.
    /// </summary>
    void SetDidSelectEmojiTrigger(Action<int, EmojiState> onEmojiSelect)
    {
        Debug.Log("setting callback");
        _didSelectEmoji = onEmojiSelect ?? ((playerNumber, emojiState) =>
        {
            Debug.Log("Emoji Delegate not assigned. Called with playerID:" + playerNumber + " emojiState:" + emojiState);
        });
        _experienceEngine.DidSelectEmoji = DidSelectionOfEmoji;
    }

    /// <summary>
    /// Cancels a pending selection by replacing the callback, so a late engine report no longer
    /// reaches the old onComplete. Here moves is indexed by peg number, so it needs an entry for
    /// every peg number passed.
    /// </summary>
    public void ResetTokenSelectionCallback(int playerID, List<int> pegNumbers, List<List<int>> moves)
    {
        _requestTokenSelection = (playerNumber, tokenNumber, selectedMove) =>
        {
            Debug.Log("Request Token Selection Callback Delegate not assigned");
        };
        for (var i = 0; i < pegNumbers.Count; i++)
        {
            if (moves[pegNumbers[i]].Count > 0)
            {
                ResetActiveTokens(playerID, pegNumbers[i]);
            }
        }
    }

    public void DisplayTimer()
    {
        _experienceEngine.DisplayPlayerTimer();
    }

    public void SetDiceIntractable()
    {
        _experienceEngine.SetDiceIntractableCallBack();
    }
    
    public void SetImageURL(List<string> url, List<int> ImageURlSequence, List<string>PlayersName ){
        _experienceEngine.SetImageURL(url, ImageURlSequence, PlayersName);
    }
        
    #region LudoDelegateMethods
    /// <summary>
    /// Order matters: board init, profile images, optional online avatars, SetPlayers, corner and
    /// gem reset, auto play, then callback wiring. Engine events arriving before the wiring go to
    /// whatever handlers the engine already had.
    /// </summary>
    public void SetupGame(int numberOfPlayers, PlayerProfile[] profiles, bool isHotSeatMode = false, int[] activeCorners = null, int[] gemPositions = null, int[] chestPositions = null, Action<int, EmojiState> onEmojiTriggered = null, bool isResumeGame =false, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName= null)
    {
        usedMaleAvatarIDs = new List<int>();
        usedFemaleAvatarIDs = new List<int>();
        Debug.Log(@"Started game with player count : " + numberOfPlayers);
        playerProfiles = profiles;
        // The board is always initialised from starting position 0.
        var _randomPlayerPosition = 0;
        
        _experienceEngine.InitEmptyGameBoard(_randomPlayerPosition, chestPositions, gemPositions, isHotSeatMode);

        for (var i = 0; i < playerProfiles.Length; i++)
        {
            playerProfiles[i].profileScoreDot = ScoreDotColor[i];
            if (playerProfiles[i].isComputerPlayer)
            {
                // With four profiles, each bot gets BotProfileImage by its own index. Otherwise
                // profile 1 receives BotProfileImage[2] whichever index is the bot, for example a
                // two-player game with a bot in slot 1.
                if(playerProfiles.Length == 4)
                    playerProfiles[i].profileImage = BotProfileImage[i % BotProfileImage.Length];
                else
                    playerProfiles[1].profileImage = BotProfileImage[2];
            }
            else
            {
                var isMaleProfile = IsMaleProfile(i);
                playerProfiles[i].isMaleProfile = isMaleProfile;
                if (isMaleProfile)
                {
                    // Redraws until an index not yet used this game appears, so two human players
                    // never share an avatar.
                    var id = UnityEngine.Random.Range(0, MaleProfiles.Length);
                    while (usedMaleAvatarIDs.Contains(id))
                    {
                        id = UnityEngine.Random.Range(0, MaleProfiles.Length);
                    }
                    playerProfiles[i].profileImage = MaleProfiles[id];
                    usedMaleAvatarIDs.Add(id);
                }
                else
                {
                    var id = (UnityEngine.Random.Range(0, FemaleProfiles.Length));
                    while (usedFemaleAvatarIDs.Contains(id))
                    {
                        id = (UnityEngine.Random.Range(0, FemaleProfiles.Length));
                    }

                    playerProfiles[i].profileImage = FemaleProfiles[id];
                    usedFemaleAvatarIDs.Add(id);
                }
            }
        }
        

        // Only online and private-table games use downloaded avatars. There ImageUrl,
        // ImageURlSequence and PlayersName must be non-null and parallel by index.
        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER || LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
        {
        
            PlayerIDMapping playerIDMapping = new PlayerIDMapping();
            playerIDMapping.GetMapping();

            for (int i = 0; i < ImageUrl.Count; i++)
            {
                // Server player ids are converted to local slots, so entry i of the lists can land
                // on any profile.
                int index_player = playerIDMapping.GetClientFromServerPlayerID(ImageURlSequence[i]);
                if (!string.IsNullOrEmpty(ImageUrl[i]))
                {
                    // The download completes after this method returns, so the texture replaces
                    // the random avatar later. A null response keeps the random avatar.
                    new HTTPRequest(new Uri(ImageUrl[i]), (request, response)=>{
                        if (response == null)
                            return;
                        // LoadImage resizes the texture to the decoded image, so the 128 by 128
                        // size only matters until then.
                        Texture2D texture = new Texture2D(128, 128);
                        texture.LoadImage(response.Data);
                        playerProfiles[index_player].profileImage = texture;
                    }).Send();
                    // Slot 0 keeps its existing name; other slots take the server-provided one.
                    if(index_player != 0)
                        playerProfiles[index_player].name = PlayersName[i];
                }
            }
        }

        _experienceEngine.SetPlayers(numberOfPlayers, playerProfiles, activeCorners);

        // Every player starts with four tokens in the corner and zero gems.
        for (var i = 0; i < numberOfPlayers; i++)
        {
            _experienceEngine.SetTokensInCorner(i, 4);
            _experienceEngine.UpdatePlayerGems(i, 0);
        }

        if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
        {
            SetAutoPlayActive(_MyPlayerId);
        }
        
        // Each engine event goes through a forwarding method that reads the matching field at call
        // time, so request methods can swap handlers freely.
        _experienceEngine.DidRequestDiceRoll = DiceRollCompleteOnAsked;
        _experienceEngine.DidRollDiceForResult = DiceRollCompletedOnResultGiven;
        _experienceEngine.DidRequestTokenSelection = DidRequestTokenSelection;
        _experienceEngine.DidCutToken = DidCutTokenComplete;
        _experienceEngine.DidMoveToken = DidMoveTokenComplete;
        _experienceEngine.DidUnlockToken = DidUnlockTokenComplete;
        _experienceEngine.DidRequestToPickChest = DidRequestPickChest;
        _experienceEngine.DidShowChestResult = DidPickChestForResult;
        _experienceEngine.DidStopAutoPlay = SetAutoPlayInActive;

        SetDidSelectEmojiTrigger(onEmojiTriggered);
    }

    /// <summary>
    /// This and the following forwarders exist so the engine always calls the current value of a
    /// delegate field, not the value captured at wiring time.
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

    private void DidRequestPickChest(int playerNumber)
    {
        _didRequestToPickChest(playerNumber);
    }

    private void DidPickChestForResult(int playerNumber)
    {
        _didPickChestForResult(playerNumber);
    }

    private void DidRequestTokenSelection(int playerNumber, int tokenNumber, int selectedMove)
    {
        Debug.Log("player id : " + playerNumber + " token number : " + tokenNumber + " selected Move : " + selectedMove);
        _requestTokenSelection(playerNumber, tokenNumber, selectedMove);
    }
    

    /// <summary>
    /// The callback ignores reports for other players. It resets itself before calling onComplete,
    /// so onComplete can start a new dice request without having its handler overwritten.
    /// </summary>
    public void RequestDiceRoll(int playerID, Action onComplete)
    {
        _experienceEngine.RequestDiceRoll(playerID);
        _diceRollCompleted = (value) =>
        {
            if(value == playerID)
            {
                _diceRollCompleted = _defaultSingleArgAction;
                onComplete();
            }
        };
    }

    /// <summary>
    /// Same one-shot pattern as RequestDiceRoll, keyed on player only.
    /// </summary>
    public void RequestPickChest(int playerID, Action onComplete)
    {
        _experienceEngine.RequestToPickChest(playerID);
        _didRequestToPickChest = (playerNumber) =>
        {
            if (playerNumber == playerID)
            {
                _didRequestToPickChest = (_playerNumber) =>
                {
                    Debug.Log("Request pick chest Delegate not assigned");
                };
                onComplete();
            }
        };
    }
    
    /// <summary>
    /// Only a six passes 1 as the engine's third argument; every other result passes 0.
    /// </summary>
    public void RollDiceResult(int playerID, int result, Action onComplete)
    {
        if (result == 6)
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
                // Observable.Timer emits once and completes after one second, so onComplete runs
                // one second after the roll animation reports done.
                Observable.Timer(TimeSpan.FromSeconds(1d))
                    .DoOnCompleted(onComplete)
                    .Subscribe();
            }
        };
    }

    /// <summary>
    /// After the matching chest report, it waits one second, restores the normal dice, then calls
    /// onComplete.
    /// </summary>
    public void RollPickChestResult(int playerID, int result, Action onComplete)
    {
        _experienceEngine.ShowChestResult(playerID, result);
        _didPickChestForResult = (playerNumber) =>
        {
            if (playerNumber == playerID)
            {
                _didPickChestForResult = _defaultSingleArgAction;
                Observable.Timer(TimeSpan.FromSeconds(1d))
                    .DoOnCompleted(()=>
                    {
                        _experienceEngine.ResetToNormalDice();
                        onComplete();
                    })
                    .Subscribe();
            }
        };
    }

    /// <summary>
    /// Pushes the player's gem count to the engine's display.
    /// </summary>
    public void UpdateGems(int playerID, int gems, List<int> winnersSoFar)
    {
        _experienceEngine.UpdatePlayerGems(playerID, gems);
    }

    public void SetDiceHistory(int playerID, List<int> history)
    {
    }
    
    /// <summary>
    /// While the game scene is still loading, the first turn is set to position 0 and the loading
    /// and active flags are dispatched. After that dispatch, later turns skip this block if the
    /// store reflects it.
    /// </summary>
    public void StartPlayerTurn(int playerID)
    {
        if (LPStore.State.Network.IsGameSceneLoading)
        {
            _experienceEngine.SetFirstTurn(0);
            GameNetworkActions.DispatchGameLoadingAction(false);
            GameNetworkActions.DispatchGameSceneActiveAction(true);
        }

        // Positions 1 to 3 are always cleared. Position 0 is never set inactive here, only by
        // EndPlayerTurn.
        for (int playerId = 1; playerId < 4; playerId++)
        {
            _experienceEngine.SetPlayerInactive(playerId);
        }
        _experienceEngine.SetPlayerActive(playerID);
    }

    public void EndPlayerTurn(int playerID)
    {
        _experienceEngine.SetPlayerInactive(playerID);
    }

    /// <summary>
    /// The peg is moved to its doorstep and marked safe at once. Completion requires both the
    /// player and the token to match the engine's report.
    /// </summary>
    public void UnlockPeg(int playerID, int pegNumber, Action onComplete)
    {
        _experienceEngine.UnlockTokenToDoorstep(playerID, pegNumber,false);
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

    #region movePeg

        /// <summary>
        /// Home moves only animate into the home lane. Other moves first update safe and chest
        /// zones, then animate forward, and update gem zones when the engine reports a move.
        /// </summary>
        public void MovePeg(int playerID, int pegNumber, int forwardSteps, bool isGemPosition, bool leftGemPosition,
            bool isChestPosition, bool enteredHomeOffset, bool enteredSafeCell, bool leftSafeCell, Action onComplete)
        {
            if (enteredHomeOffset)
            {
                _experienceEngine.MoveTokenToHome(playerID, pegNumber, forwardSteps);
                _moveTokenComplete = (playerNumber, tokenNumber, steps) =>
                {
                    // Steps must also equal forwardSteps, so a report of a different move by the
                    // same peg does not complete this one.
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
                if (leftSafeCell)
                {
                    _experienceEngine.TokenLeftSafeZone(playerID, pegNumber);
                }

                if (enteredSafeCell)
                {
                    _experienceEngine.TokenEnteredSafeZone(playerID, pegNumber);
                }

                if (isChestPosition)
                {
                    _experienceEngine.TokenEnteredChestZone(playerID, pegNumber);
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

                    // This runs on every move report while this handler is installed, matching or
                    // not, and it sets the gem zone from isGemPosition.
                    if (isGemPosition)
                    {
                        _experienceEngine.TokenEnteredGemZone(playerID, pegNumber);
                    }
                    else
                    {
                        _experienceEngine.TokenLeftGemZone(playerID, pegNumber);
                    }
                };
            }
        }

    #endregion

    /// <summary>
    /// Unlike the other callbacks, this one checks no ids, so the first cut report after the call
    /// completes it.
    /// </summary>
    public void CutPeg(int playerID, int pegNumber, int otherPlayerID, int otherPlayerPeg, Action onComplete)
    {
        _experienceEngine.SendCutTokenToCorner(playerID, pegNumber, otherPlayerID, otherPlayerPeg);
        _cutTokenComplete = (playerNumber, tokenNumber, otherPlayerNumber, otherTokenNumber) =>
        {
            _cutTokenComplete = (player, token, otherPlayer, otherToken) =>
            {
                Debug.LogError("Cut Token Delegate not assigned");
            };
            onComplete();
        };        
    }

    /// <summary>
    /// Keys are each non-empty move list's index in moves. IndexOf compares List instances by
    /// reference and returns the first occurrence. Example: moves [[], [3], [], [3, 6]] gives keys
    /// 1 and 3.
    /// </summary>
    public void RequestPegSelection(int playerID, List<int> pegNumbers, List<List<int>> moves, bool sameOffsetForUnlockedPegs, bool allPegsLocked, Action<int, int> onComplete)
    {
        
        var movablePegs = new Dictionary<int, List<int>>();
        foreach (var move in moves)
        {
            if (move.Count > 0)
            {
                movablePegs[moves.IndexOf(move)] = move;
            }
        }

        // At least one non-empty move list is required, or indexing the empty key array throws. In
        // the example above this reads 3, the first move of peg key 1.
        var stepsTokenCanMove = movablePegs[movablePegs.Keys.ToArray()[0]][0];
        // Picks automatically with no engine prompt when all pegs are locked, or when unlocked
        // pegs share one offset and the roll is neither 6 nor 1. In the example, with
        // sameOffsetForUnlockedPegs set, onComplete gets (1, 3).
        if (allPegsLocked || (sameOffsetForUnlockedPegs && (stepsTokenCanMove != 6 && stepsTokenCanMove != 1)))
        {
            onComplete(movablePegs.Keys.ToArray()[0], stepsTokenCanMove);
            return;
        }
        
        // Highlights use the loop position in moves, paired with pegNumbers[i], so both lists must
        // line up by index.
        for (var i = 0; i < pegNumbers.Count; i++)
        {
            if (moves[i].Count > 0)
            {
                _experienceEngine.SetTokenUnlockable(playerID, pegNumbers[i]);
                _experienceEngine.SetTokenMovable(playerID, pegNumbers[i]);
            }
        }
        _experienceEngine.RequestTokenSelection(playerID, moves.Select((List<int> l) =>
        {
            return l.ToArray();
        }).ToArray());

        // Clears the highlights set above before reporting the chosen token and move, so the board
        // is idle when onComplete starts the next step.
        _requestTokenSelection = (playerNumber, tokenNumber, selectedMove) =>
        {
            if (playerNumber == playerID)
            {
                _requestTokenSelection = (player, token, move) =>
                {
                    Debug.LogError("Request Token Selection Delegate not assigned");
                };

                for (var i = 0; i < pegNumbers.Count; i++)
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

    public void ShowGameWon(int playerID, Dictionary<int, int> playerGemMap)
    {
        // The engine calls back once its summary is shown. The timer is disposed and the winner's
        // timer display reset before navigating, so no tick updates a left game.
        _experienceEngine.ShowGameSummary(playerID, () =>
        {
            TimerSubscription.Dispose();
            ResetActiveVfxs(playerID);

            NavigateFromGame.NavigateToGameSummary(
                new Dictionary<string, object>()
                {
                    {GameSummaryUtils.SummaryStrings.KEY_PROFILE_DATA, playerProfiles},
                    {GameSummaryUtils.SummaryStrings.KEY_WINNER_ID, playerID},
                    {GameSummaryUtils.SummaryStrings.KEY_PLAYER_GEMS, playerGemMap}
                });
        });
    }

    public void ShowEmoji(int playerID, EmojiState emoji)
    {
        // Analytics record the last emoji and a running count before the engine displays it.
        AnalyticsState.getInstance()._lastEmojiSent = emoji.ToString();
        AnalyticsState.getInstance()._totalEmojisSent++;
        _experienceEngine.SetPlayerEmoji(playerID, emoji);
    }

    public void DestroyActivePlayerVFX()
    {
        _experienceEngine.DestroyActivePlayerVFX();
    }
    #region ResumeGame

    /// <summary>
    /// Resume helpers place tokens and gems without animation and without callbacks.
    /// </summary>
    public void setPegOffsetImmediately(int playerId, int pegNumber, int offset)
    {
        _experienceEngine.MoveTokenImmediate(playerId, pegNumber, offset);
    }

    public void SetPlayerGemsImmediately(int playerId, int gems)
    {
        _experienceEngine.UpdatePlayerGems(playerId, gems);
    }
    #endregion

    #endregion

    #region TimerMethods

    /// <summary>
    /// The interval keeps ticking until disposed, and each tick decrements the captured secondsLeft
    /// before showing it. Example: secondsLeft 3 shows 2, 1, 0, then -1; later ticks return early.
    /// </summary>
    public void ShowTimer(int playerNumber, int totalSeconds, int secondsLeft )
    {
        TimerSubscription = Observable
            .Interval(TimeSpan.FromSeconds(1d))
            .DoOnCompleted( () =>
            {
                _experienceEngine.ResetPlayerTimer(playerNumber);
            })
            .Subscribe(duration =>
            {
                if (secondsLeft < 0)
                    return;
                _experienceEngine.SetPlayerTimer(playerNumber, totalSeconds, secondsLeft -= 1);
            });
    }

    /// <summary>
    /// Clears the display first, then stops the ticks so no later tick redraws it.
    /// </summary>
    public void DisposeTimer(int playerId)
    {
        _experienceEngine.ResetPlayerTimer(playerId);
        TimerSubscription.Dispose();
    }

    #endregion

    /// <summary>
    /// Only store updates flagged IsStateChanged toggle visibility. AddTo(this) ends the
    /// subscription when this object is destroyed.
    /// </summary>
    public void Awake()
    {
        LPStore.Subject.Where(state => state.TreasureExperienceEngineDisplayState.IsStateChanged).Subscribe(state =>
        {
            if (LPStore.State.TreasureExperienceEngineDisplayState.show)
            {
                gameObject.SetActive(true);
            }
            else if (!LPStore.State.TreasureExperienceEngineDisplayState.show)
            {
                gameObject.SetActive(false);
            }
        }).AddTo(this);
    }


    /// <summary>
    /// Also called from SetupGame when the store already has auto play on.
    /// </summary>
    public void SetAutoPlayActive(int playerId)
    {
        _experienceEngine.SetAutoPlayActive(playerId);
    }

}
