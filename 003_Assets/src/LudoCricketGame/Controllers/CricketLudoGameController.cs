/*
 * Connects a cricket-themed ludo game service to the actuator that drives the on-screen board,
 * dice and timers. The service calls the delegate methods here with results, such as a rolled
 * value, the moves to choose from or a peg move. Each method plays the matching actuator animation
 * and, in its completion callback, asks the service for the next step: a roll, the current moves
 * or an applied move. UniRx timers race a player's tap against a countdown and hand the turn to
 * bot logic and auto-play when time runs out. InitializeEnginesAndPlayerControllers must run
 * before anything that calls _Service directly, and many AnalyticsState counters are kept only for
 * player 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using EE;
using UniRx;
using MMCore;
using static LPUnidux;
using UnityEngine;
using TeldaLio;
using Delight.PubSub;
using Delight.PubSub.Events;
using MiniSFS;

public class CricketLudoGameController : IGameController, ICricketLudoGameServiceDelegate
{
    [Inject]
    private ZenjectSceneLoader _SceneLoader;

    [Inject(Id = "CricketLudoExperienceEngine")]
    private string _SimpleLudoExperienceEngineSceneName;

    /// <summary>
    /// Compared with the rolling player to decide whether a manual roll turns auto-play off, and
    /// passed to the actuator whenever auto-play is marked active.
    /// </summary>
    int _MyPlayerId;

    /// <summary>
    /// First-stage turn timeout started by RollDice, disposed when the player rolls by hand or when
    /// a new timeout replaces it. It starts as Disposable.Empty so Dispose can be called before any
    /// timer exists.
    /// </summary>
    System.IDisposable _BotRollOnTimeout = Disposable.Empty;
    /// <summary>
    /// Timer after which the free hit is taken by BotFreeHitRoll; disposed when the player takes
    /// the free hit by hand.
    /// </summary>
    System.IDisposable _BotFreeHitRollOnTimeout = Disposable.Empty;
    /// <summary>
    /// Second-stage countdown of waitingTime seconds, started when the first stage expires while
    /// auto-play is off; when it fires, auto-play is switched on.
    /// </summary>
    System.IDisposable _BotRollOnTimeoutAutoPlayOff = Disposable.Empty;

    public const int DEFAULT_BALLS_FOR_MATCH = 18;

    [Inject]
    private CricketLudoGameServiceFactory _ServiceFactory;

    [Inject]
    private ICricketLudoActuator _Actuator;

    /// <summary>
    /// Created by the factory in InitializeEnginesAndPlayerControllers and null until then, so
    /// every method that forwards to the service depends on that call having run.
    /// </summary>
    private ICricketLudoGameService _Service;

    /// <summary>
    /// Chooses which service the factory creates; it is set through SetPlayerSetupType, which must
    /// come before InitializeEnginesAndPlayerControllers.
    /// </summary>
    PlayerSetupType _PlayerSetupType;

    /// <summary>
    /// Starts a roll for playerId. With interaction enabled the dice waits for a tap through
    /// ManualDiceRoll, and if auto timeout is on a countdown can take the roll over; without
    /// interaction a bot roll is scheduled after botDelay. totalTime is the length of the first
    /// stage and totalTimeConst the full allowance.
    /// </summary>
    void RollDice(int playerId, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
    {
        // Dice roll counters are kept only for player 0.
        if (playerId == 0)
        {
            AnalyticsState.getInstance()._diceRollCounter++;
            AnalyticsState.getInstance()._moveBy = AnalyticsConstant.Values.MOVE_BY_PLAYER;
        }
        
        // The visible timer is not shown while auto-play is on; DisposeTimer first drops any
        // countdown still displayed for this player.
        if (showTimer&&!LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
        {
            _Actuator.DisposeTimer(playerId);
            _Actuator.ShowTimer(playerId, (int)totalTime, (int)totalTime);
        }

        if (enableInteraction)
        {
            if (enableAutoTimeoutMove)
            {
                UnityEngine.Debug.Log("bot move in :" + totalTime);
                // The allowance left after the first stage. For example, totalTimeConst 15 and
                // totalTime 10 give 5 extra seconds, while 10 and 10 give 0, so expiry goes
                // straight to auto-play. It is a field, so the timer reads whatever value it holds
                // when it fires.
                waitingTime = totalTimeConst - totalTime;
                // Cancels any earlier first-stage timer so that only one timeout is pending per
                // turn.
                _BotRollOnTimeout.Dispose();
                _BotRollOnTimeout = Observable.Timer(TimeSpan.FromSeconds(totalTime))
                .Subscribe(_ =>
                {
                    // A grace period: the dice is made interactable again and a new countdown of
                    // waitingTime seconds is shown. A manual roll during this period disposes the
                    // second timer in ManualDiceRoll.
                    if (waitingTime > 0 && !LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
                    {
                        _Actuator.SetDiceIntractable();
                        _Actuator.DisposeTimer(playerId);
                        _Actuator.ShowTimer(playerId, (int)waitingTime, (int)waitingTime);
                        _Actuator.DisplayTimer();

                        _BotRollOnTimeoutAutoPlayOff.Dispose();
                        _BotRollOnTimeoutAutoPlayOff = Observable.Timer(TimeSpan.FromSeconds(waitingTime))
                        .Subscribe(_1 =>
                        {
                            NewGameResume.SetIsAutoPlayOn(true);
                            BotDiceRoll(playerId, manualDelay);
                            _Actuator.SetAutoPlayActive(playerId);
                        });


                    }
                    else
                    {
                        // No grace time left, or auto-play already on, so auto-play is switched on
                        // and the bot rolls after manualDelay.
                        NewGameResume.SetIsAutoPlayOn(true);
                        BotDiceRoll(playerId, manualDelay);
                        _Actuator.SetAutoPlayActive(playerId);

                    }

                });
            }
            // Called even when a timeout is armed, so the tap and the timer race; a tap disposes
            // the timeout.
            ManualDiceRoll(playerId);
        }
        else
        {
            // Turns without interaction roll after botDelay with no tap handler.
            BotDiceRoll(playerId, botDelay);
        }
    }
    /// <summary>
    /// Written by RollDice just before the first-stage timer starts and read when that timer fires.
    /// </summary>
    float waitingTime;

    /// <summary>
    /// Shows the dice request with a no-op callback, so no tap handler runs, then asks the service
    /// to roll after delay seconds. This delay timer is not kept in a field, so
    /// DisposeAutoMoveObservable does not cancel it.
    /// </summary>
    void BotDiceRoll(int playerId, float delay)
    {
        _Actuator.RequestDiceRoll(playerId, () => { });
        Observable
        .Timer(TimeSpan.FromSeconds(delay))
        .Subscribe(_ =>
        {
            _Service.RequestDiceRoll(playerId);
            
            if (playerId == 0)
            {
                AnalyticsState.getInstance()._rollBy = AnalyticsConstant.Values.AUTO_ROLL;
            }
        });
    }

    /// <summary>
    /// Registers the tap handler; the service is asked to roll only when the actuator invokes this
    /// callback.
    /// </summary>
    void ManualDiceRoll(int playerId)
    {
        _Actuator.RequestDiceRoll(playerId, () =>
        {
            // Only a manual roll by _MyPlayerId turns auto-play off; taps for other player ids
            // leave it unchanged.
            if(playerId== _MyPlayerId)
            NewGameResume.SetIsAutoPlayOn(false);
            // Stops the first-stage timeout so the bot does not roll a second time for this turn.
            _BotRollOnTimeout.Dispose();
            _Service.RequestDiceRoll(playerId);
            // The second-stage timer is cancelled only if auto-play reads as off here, which is
            // checked after the line above may have switched it off for _MyPlayerId.
            if (!LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            {
                _BotRollOnTimeoutAutoPlayOff.Dispose();
            }
            
            if (playerId == 0)
            {
                AnalyticsState.getInstance()._rollBy = AnalyticsConstant.Values.REAL_PLAYER;
            }
        });
    }

    /// <summary>
    /// Free-hit counterpart of RollDice: a tap, or the timer after totalTime, requests the free
    /// hit, and without interaction the bot path runs directly. There is no second-stage grace
    /// period and no auto-play switch on this path.
    /// </summary>
    void RollFreeHit(int playerId, bool rollDiceAgain, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove)
    {
        // Clears the player's countdown display before the free hit; no new countdown is shown
        // here.
        _Actuator.DisposeTimer(playerId);

        if (enableInteraction)
        {
            if (enableAutoTimeoutMove)
            {
                // Fires BotFreeHitRoll with manualDelay if no tap arrives within totalTime
                // seconds.
                _BotFreeHitRollOnTimeout = Observable.Timer(TimeSpan.FromSeconds(totalTime))
                                            .Subscribe(_ => {
                                                BotFreeHitRoll(playerId, manualDelay, rollDiceAgain);
                                            });
            }
            
            ManualFreeHitRoll(playerId, rollDiceAgain);
        }
        else
        {
            BotFreeHitRoll(playerId, botDelay, rollDiceAgain);
        }
    }

    /// <summary>
    /// Asks the service for the free hit with -1 as the result argument, where the manual path
    /// passes the value the actuator reports.
    /// </summary>
    void BotFreeHitRoll(int playerId, float delay, bool rollDiceAgain)
    {
        _Service.RequestFreeHit(playerId, rollDiceAgain, -1);
        
    }

    void ManualFreeHitRoll(int playerId, bool rollDiceAgain)
    {
        // The actuator supplies result when the player takes the free hit. The pending timeout is
        // disposed first so the bot path does not also request one.
        _Actuator.RequestFreeHit(playerId, (result) => {
            _BotFreeHitRollOnTimeout.Dispose();
            _Service.RequestFreeHit(playerId, rollDiceAgain, result);

            
        }) ;
    }
    /// <summary>
    /// Replaces the injected actuator with the one given.
    /// </summary>
    public void SetActuator(ICricketLudoActuator a)
    {
        _Actuator = a;
    }

    /// <summary>
    /// Sets up the board through the actuator according to the setup type. Hotseat types pass true
    /// as the fourth argument and all others pass false. Only online types get the emoji and audio
    /// callbacks and the profile image and name lists, and only ONLINE_3P passes activeCorners. Any
    /// other type throws NotSupportedException.
    /// </summary>
    public void StartGame(int ballsForMatch, PlayerSetupType pst, PlayerProfile[] playerProfiles, int[] activeCorners = null, int[] runOutOffsets = null, int[] freeHitOffsets= null, bool isResumeGame  = false, List<string> ImageUrl=null, List<int> ImageURlSequence=null, List<string> PlayersName = null)
    {
        DIsconnectionSceneTintActionDispatcher.DispatchHideTintOverlay();
        // Records in persistent storage that cricket has been played.
        PersistentDB.getInstance().Set<bool>(AnalyticsConstant.UserProperty.CRICKET_PLAYED_STATUS, true, true, "DEFAULT");
        // These lambdas read _Service when they are invoked rather than now, so the service only
        // has to exist by the time the actuator reports an emoji or audio change.
        var audioChatEventCallback = new System.Action<int, EmojiState>((playerID, emojiState ) => {
            _Service.SendEmoji(playerID, emojiState);
        });
        var audioStateCallback = new System.Action<int, CallStatus>((playerID, status) => {
            _Service.SendAudioStatus(playerID, status);
        });
        switch (pst)
        {
            case PlayerSetupType.HOTSEAT_2P:
                _Actuator.SetupGame(ballsForMatch, 2, playerProfiles, true, null, runOutOffsets, freeHitOffsets, null, isResumeGame);
                break;
            case PlayerSetupType.HOTSEAT_3P:
                _Actuator.SetupGame(ballsForMatch, 3, playerProfiles, true, null, runOutOffsets, freeHitOffsets, null, isResumeGame);
                break;
            case PlayerSetupType.HOTSEAT_4P:
                _Actuator.SetupGame(ballsForMatch, 4, playerProfiles, true, null, runOutOffsets, freeHitOffsets, null, isResumeGame);
                break;
            case PlayerSetupType.ONLINE_2P:
                _Actuator.SetupGame(ballsForMatch, 2, playerProfiles, false, null, runOutOffsets, freeHitOffsets, audioChatEventCallback, isResumeGame, ImageUrl, ImageURlSequence, PlayersName, audioStateCallback );
                break;
            case PlayerSetupType.ONLINE_3P:
                _Actuator.SetupGame(ballsForMatch, 3, playerProfiles, false, activeCorners, runOutOffsets, freeHitOffsets, audioChatEventCallback, isResumeGame, ImageUrl, ImageURlSequence, PlayersName, audioStateCallback);
                break;
            case PlayerSetupType.ONLINE_4P:
                _Actuator.SetupGame(ballsForMatch, 4, playerProfiles, false, null, runOutOffsets, freeHitOffsets, audioChatEventCallback, isResumeGame, ImageUrl, ImageURlSequence, PlayersName, audioStateCallback);
                break;

            // The team mode uses four seats, the same as ONLINE_4P.
            case PlayerSetupType.ONLINE_2Pv2P:
                _Actuator.SetupGame(ballsForMatch, 4, playerProfiles, false, null, runOutOffsets, freeHitOffsets, audioChatEventCallback, isResumeGame, ImageUrl, ImageURlSequence, PlayersName, audioStateCallback);
                break;

            case PlayerSetupType.VS_COMPUTER_2P:
                _Actuator.SetupGame(ballsForMatch, 2, playerProfiles, false, null, runOutOffsets, freeHitOffsets, null, isResumeGame);
                break;
            case PlayerSetupType.VS_COMPUTER_3P:
                _Actuator.SetupGame(ballsForMatch, 3, playerProfiles, false, null, runOutOffsets, freeHitOffsets, null, isResumeGame);
                break;
            case PlayerSetupType.VS_COMPUTER_4P:
                _Actuator.SetupGame(ballsForMatch, 4, playerProfiles, false, null, runOutOffsets, freeHitOffsets, null, isResumeGame);
                break;
            default:
                throw new NotSupportedException();
        }

       
    }
    /// <summary>
    /// Restores an offline game. The board is built using BallsLeft from the saved state as the
    /// ball count, then pegs, dice history and scores are applied. A state without BallsLeft throws
    /// KeyNotFoundException.
    /// </summary>
    public void RestoreGame(PlayerSetupType pst, Dictionary<string,object> gameState,PlayerProfile[] playerProfiles, int noOfBalls, int[] runOutOffsets = null, int[] freeHitOffsets = null)
    {
        
        int totalBalls = System.Convert.ToInt32(gameState["BallsLeft"]);
        // StartGame runs first so the actuator has its players and pegs before offsets and scores
        // are set on them; resume mode is passed as true.
        StartGame(totalBalls, pst, playerProfiles, null, runOutOffsets, freeHitOffsets, true);
        RestoreOfflineGameState(gameState);

      
    }

    /// <summary>
    /// Applies saved per-player entries to the actuator without animation. Every key other than the
    /// listed bookkeeping keys is split on '_', with the player id in the second part and the kind
    /// of entry in the third. For example, key "x_1_scoreAndWicket" with value "45-3" gives player
    /// 1 a score of 45 and 3 wickets. A key with fewer than three parts throws
    /// IndexOutOfRangeException.
    /// </summary>
    public void RestoreOfflineGameState(Dictionary<string, object> gameState)
    {
        int ballsLeft = System.Convert.ToInt32(gameState["BallsLeft"]);
        string scoreNwicket = string.Empty;
        foreach (KeyValuePair<string, object> entry in gameState)
        {
            // The skipped keys hold game-wide values rather than per-player data.
            if (entry.Key != "CurrentTurnPlayer" && entry.Key != "CurrentTurnPhase" && entry.Key != "BallsLeft"
                && entry.Key != "GameID" && entry.Key != C.KEY_RUNOUT_OFFSETS && entry.Key != C.KEY_FREE_HIT_OFFSETS)
            {
                int player = Convert.ToInt32(entry.Key.Split('_')[1]);
                if ((entry.Key.Split('_')[2]) == "pegOffsets")
                {
                    int count = 0;
                    // The position in the list becomes the peg number. A value that is not a
                    // List<object> makes 'as' yield null, and the foreach then throws.
                    foreach (var x in entry.Value as List<object>)
                    {
                        _Actuator.setPegOffsetImmediately(player, count, Convert.ToInt32(x));
                        count++;
                    }
                }

                if ((entry.Key.Split('_')[2]) == "diceHistory")
                {
                    List<int> diceHistoryList = new List<int>();
                    foreach (var diceHistory in entry.Value as List<object>)
                    {
                        diceHistoryList.Add(Convert.ToInt32(diceHistory));
                    }
                    _Actuator.SetDiceHistory(player, diceHistoryList);
                }
                if ((entry.Key.Split('_')[2]) == "scoreAndWicket")
                {
                    // The value has the form "score-wickets"; the part before '-' is the score and
                    // the part after it is the wickets.
                    scoreNwicket = Convert.ToString(entry.Value);
                    _Actuator.SetPlayerScoreImmediately(player, Convert.ToInt32((scoreNwicket.Split('-')[0])), Convert.ToInt32(scoreNwicket.Split('-')[1]));
                }

            }
        }
    }
    /// <summary>
    /// Online counterpart of RestoreOfflineGameState with the same key format and effects, except
    /// that the player id in each key is a server id and is mapped to the client id before use.
    /// </summary>
    public void RestoreGameState(Dictionary<string, object> gameState, PlayerIDMapping _PlayerIDMapping)
    {
        int ballsLeft = System.Convert.ToInt32(gameState["BallsLeft"]);
        string scoreNwicket = string.Empty;
        foreach (KeyValuePair<string, object> entry in gameState)
        {
            if(entry.Key != "CurrentTurnPlayer" && entry.Key != "CurrentTurnPhase" && entry.Key !="BallsLeft" 
                && entry.Key != "GameID" && entry.Key != C.KEY_RUNOUT_OFFSETS && entry.Key != C.KEY_FREE_HIT_OFFSETS){
                // Every actuator call in this loop uses the mapped client id, not the number taken
                // from the key.
                int player = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(entry.Key.Split('_')[1]));
                if ((entry.Key.Split('_')[2]) == "pegOffsets")
                {
                    int count = 0;
                    foreach (var x in entry.Value as List<object>)
                    {
                        _Actuator.setPegOffsetImmediately(player, count, Convert.ToInt32(x));
                        count++;
                    }
                }

                if ((entry.Key.Split('_')[2]) == "diceHistory")
                {
                    List<int> diceHistoryList = new List<int>();
                    foreach (var diceHistory in entry.Value as List<object>)
                    {
                        diceHistoryList.Add(Convert.ToInt32(diceHistory));
                    }
                    _Actuator.SetDiceHistory(player, diceHistoryList);
                }
                if ((entry.Key.Split('_')[2]) == "scoreAndWicket")
                {
                    scoreNwicket = Convert.ToString(entry.Value);
                    _Actuator.SetPlayerScoreImmediately(player, Convert.ToInt32((scoreNwicket.Split('-')[0])), Convert.ToInt32(scoreNwicket.Split('-')[1]));
                }

            }
        }

    }
    /// <summary>
    /// Service callback with a roll result. The dice history is shown first, then the dice animates
    /// to result. After the animation, either another roll starts when rollAgain is set, or the
    /// service is asked for the moves this roll allows.
    /// </summary>
    public void RollDiceForResult(int playerID, List<int> history, int result, bool rollAgain, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
    {
        _Actuator.SetDiceHistory(playerID, history);
        _Actuator.RollDiceResult(playerID, result, () => {
            if (playerID == 0)
            {
                AnalyticsState.getInstance()._diceResult = result;
                // FIRST_DICE_ROLL is sent only once, guarded by _didFirstDiceRoll.
                if (!AnalyticsState.getInstance()._didFirstDiceRoll)
                {
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FIRST_DICE_ROLL);
                    AnalyticsState.getInstance()._didFirstDiceRoll = true;
                }

                // A 1 or a 6 marks the first unlock for analytics. Until then every other result
                // adds to _diceRollTillFirstUnlock; for example, rolls of 3, 4 and then 6 leave
                // the counter at 2.
                if (result == 1 || result == 6)
                {
                    AnalyticsState.getInstance()._isUnlockedTillYet = true;
                }
                else if (!AnalyticsState.getInstance()._isUnlockedTillYet)
                {
                    AnalyticsState.getInstance()._diceRollTillFirstUnlock++;
                }
            }


            if (rollAgain)
            {
                RollDice(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);
            }
            else
            {
                _Service.GetCurrentMoves(playerID);
            }
        });
    }

    /// <summary>
    /// Service callback with a free-hit result. After the animation the score is updated with
    /// isFreeHit set to true, then the same roll-again or get-moves choice as in RollDiceForResult
    /// follows.
    /// </summary>
    public void RollFreeHitResult(int playerID, int result, bool rollDiceAgain, int totalScore, List<int> winnersSoFar, List<int> scoreHistory, int wicketsFallen, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
    {
        _Actuator.RollFreeHitResult(playerID, result, () =>
        {
            UpdateScore(playerID, totalScore, wicketsFallen, winnersSoFar, scoreHistory, true);
            if (playerID == 0)
            {
                AnalyticsState.getInstance()._freehitResult = result;
            }

            if (rollDiceAgain)
            {
                RollDice(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);
            }
            else
            {
                _Service.GetCurrentMoves(playerID);
            }
        });
    }

    /// <summary>
    /// Shows another player's roll only; the completion callback is empty, so no follow-up request
    /// reaches the service from here.
    /// </summary>
    public void RollOtherDiceForresult(int playerID, List<int> history, int result, bool rollAgain, bool isBot, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove)
    {
        _Actuator.SetDiceHistory(playerID, history);
        _Actuator.RollDiceResult(playerID, result, () => {
           
        });
    }

    /// <summary>
    /// Shows another player's free hit and updates that player's score when the animation ends,
    /// with no follow-up request.
    /// </summary>
    public void RollOtherFreeHitForresult(int playerID, int result, int totalScore, List<int> winnersSoFar, List<int> scoreHistory, int wicketsFallen)
    {
        _Actuator.RollFreeHitResult(playerID, result, () =>
        {
          

            UpdateScore(playerID, totalScore, wicketsFallen, winnersSoFar, scoreHistory, true);
        });
    }

    /// <summary>
    /// RollDice is called right after StartPlayerTurn rather than from its callback, so the
    /// turn-start animation and the roll request begin together.
    /// </summary>
    public void StartFirstPlayerTurn(int playerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
    {
        _Actuator.StartPlayerTurn(playerID, () => { });
        RollDice(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);
    }

    public void UpdateBallsLeft(int ballsLeft)
    {
        _Actuator.UpdateBallsLeft(ballsLeft);
    }

    /// <summary>
    /// Updates the board and AnalyticsState._scores. _milestoneFactorSoFar only ever rises: it
    /// takes the score divided by MILESTONE_SCORE_FACTOR in integer division, so if the factor were
    /// 10, scores of 37 and then 42 would set it to 3 and then 4.
    /// </summary>
    public void UpdateScore(int playerID, int totalScore, int wicketsFallen, List<int> winnersSoFar, List<int> scoreHistory = null, bool isFreeHit = false)
    {
        _Actuator.UpdateScore(playerID, totalScore, wicketsFallen, winnersSoFar, scoreHistory, isFreeHit);

        // The player id is used as the index, so _scores needs a slot for every id passed in.
        AnalyticsState.getInstance()._scores[playerID] = totalScore;
        if (playerID == 0 && AnalyticsState.getInstance()._scores[0] / AnalyticsConstant.Values.MILESTONE_SCORE_FACTOR > AnalyticsState.getInstance()._milestoneFactorSoFar)
        {
            AnalyticsState.getInstance()._milestoneFactorSoFar = AnalyticsState.getInstance()._scores[0] / AnalyticsConstant.Values.MILESTONE_SCORE_FACTOR;
        }
    }

    /// <summary>
    /// Writes the final score and wickets of every player, ends the current turn and plays the tie.
    /// The service is told only after the tie animation completes. The loop looks up keys 0 to
    /// Count - 1, so player_score_wicket must use exactly those keys or the lookup throws
    /// KeyNotFoundException.
    /// </summary>
    public void GameTie(int playerIDToEndTurn, List<int> winnerPlayerIDs, List<int> loserPlayerIDs, bool TieViaAllOut, Dictionary<int, Tuple<int, int>> player_score_wicket)
    {
        for (int i = 0; i < player_score_wicket.Count; i++)
        {
            UpdateScore(i, player_score_wicket[i].Item1, player_score_wicket[i].Item2, winnerPlayerIDs, null, false);

        }
        
        _Actuator.EndPlayerTurn(playerIDToEndTurn);
        _Actuator.GameTie(winnerPlayerIDs, loserPlayerIDs, TieViaAllOut, () => {
            AnalyticsState.getInstance()._maxWickets = 1;
            _Service.GameTie(winnerPlayerIDs, loserPlayerIDs);

            
        });
    }

    public void StartAudioChat(List<string> AllMMID, PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatusMap, bool isAnyRealPlayerExceptMe)
    {
        _Actuator.StartAudioChat(AllMMID, playerIDMapping, PlayerStatusMap, isAnyRealPlayerExceptMe);
    }

    public void StartAudioChatForRematch(List<string> AllMMID, PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatusMap, bool isAnyRealPlayerExceptMe) 
    {
        _Actuator.StartAudioChatForRematch(AllMMID, playerIDMapping, PlayerStatusMap, isAnyRealPlayerExceptMe);
    }

    public void SetPlayerProfiles(List<string> url, List<int> ImageURlSequence, List<string> PlayersName)
    {
        _Actuator.SetImageURL(url, ImageURlSequence, PlayersName);
    }
    /// <summary>
    /// Clears the previous player's dice history and ends their turn before the next player's turn
    /// and roll start. The analytics turn counter counts only turns of player 0.
    /// </summary>
    public void SwitchPlayerTurn(int nextPlayerID, int prevPlayerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
    {
        _Actuator.SetDiceHistory(prevPlayerID, new List<int>());
        _Actuator.EndPlayerTurn(prevPlayerID);
        _Actuator.StartPlayerTurn(nextPlayerID, () => { });
        RollDice(nextPlayerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);

        AnalyticsState.getInstance()._currentPlayerID = nextPlayerID;
        if (nextPlayerID == 0)
        {
            AnalyticsState.getInstance()._turnCounter++;
        }
    }

    /// <summary>
    /// Offers the legal moves to the peg picker. pegMoves is split by position into two parallel
    /// lists; for example, [(0,[3]), (2,[3,5])] gives pegNumbers [0,2] and moves [[3],[3,5]].
    /// </summary>
    public void SetCurrentMoves(int playerID, List<Tuple<int, List<int>>> pegMoves, bool sameOffsetForUnlockedPegs, bool allPegsLocked, float timeLeft, bool enableAutoTimeoutMoves)
    {
       
        List<int> pegNumbers = pegMoves.Select(pm => pm.Item1).ToList();
        List<List<int>> moves = pegMoves.Select(pm => pm.Item2).ToList();

        // Stays Disposable.Empty when auto moves are off, so the Dispose in the selection callback
        // works in both cases. This timer lives only in this local, so DisposeAutoMoveObservable
        // does not reach it.
        var botAutoMove = Disposable.Empty;
        
        if (enableAutoTimeoutMoves)
        {
            botAutoMove = Observable.Timer(TimeSpan.FromSeconds(timeLeft))
                                        .Subscribe(_ =>
                                        {
                                            // On timeout the actuator's selection handling is
                                            // reset and the service is asked to choose a move for
                                            // this player.
                                            _Actuator.ResetTokenSelectionCallback(playerID, pegNumbers, moves);
                                            _Service.GetBotSelectedMove(playerID, pegMoves);
                                        });
        }

        // A manual pick cancels the timeout, then applies the chosen peg and move through the
        // service.
        _Actuator.RequestPegSelection(playerID, pegNumbers, moves, sameOffsetForUnlockedPegs, allPegsLocked, (pegNumber, move) => {
            botAutoMove.Dispose();

            _Service.ApplyMove(playerID, pegNumber, move);
        });
    }

    /// <summary>
    /// Service callback for a peg move. After the move animation, cut pegs are animated, scores are
    /// updated and analytics recorded, then the turn continues. Nothing follows if wonAlready is
    /// set; otherwise a free hit takes priority over rolling again, and if neither applies the
    /// service is asked for the current moves.
    /// </summary>
    public void MovePeg(int playerID, int pegNumber, int steps, List<int> diceHistory, List<Tuple<int, int>> cutPegs, List<Tuple<int, List<int>>> cutPegUpdatedWicketScore, bool rollDiceAgain, bool rollFreeHit, bool isRunout, List<int> winnersSoFar, int score, List<int> scoreHistory, int wicketsFallen, bool wonAlready, bool enteredSafeCell, bool leftSafeCell, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
    {
        Debug.Log(string.Concat(new object[]
        {
            "Moving peg ",
            pegNumber,
            " of player ",
            playerID,
            " : cutPegs.Count = ",
            cutPegs.Count
        }));
        // Logs each cut pair for debugging.
        if (cutPegs.Count > 0)
        {
            int idx = 0;
            cutPegs.ForEach(delegate (Tuple<int, int> t)
            {
                Debug.Log(string.Concat(new object[]
                {
                    "cutPegs[",
                    idx,
                    "] = ",
                    t.Item1,
                    ",",
                    t.Item2
                }));
                idx++;
            });
        }
        if (!AnalyticsState.getInstance()._didMove && playerID == 0)
        {
            AnalyticsState.getInstance()._didMove = true;
        }
        _Actuator.SetDiceHistory(playerID, diceHistory);
        // All follow-up work waits for the completion callback of the move animation.
        _Actuator.MovePeg(playerID, pegNumber, steps, isRunout, rollFreeHit, enteredSafeCell, leftSafeCell, delegate
        {
            // Serves as a start signal: the cut handlers built by PreparePegCutters wait for this
            // subject to complete.
            Subject<Unit> subject = new Subject<Unit>();
            List<IObservable<Unit>> source = this.PreparePegCutters(playerID, pegNumber, winnersSoFar, cutPegs, cutPegUpdatedWicketScore, subject);
            // WhenAll completes only after every cut animation has signalled, so the mover's score
            // update and the next turn step come after the last cut.
            Observable.DoOnCompleted<Unit>(Observable.WhenAll(source), delegate
            {
                this.UpdateScore(playerID, score, wicketsFallen, winnersSoFar, scoreHistory, false);
                // A run-out records a bowled and a cut against the moving player's own peg in
                // analytics.
                if (isRunout)
                {
                    AnalyticsState.getInstance()._playerState[playerID].Bowled();
                    AnalyticsState.getInstance()._playerState[playerID].Cut(pegNumber, true);
                }
                if (playerID == 0)
                {
                    AnalyticsState.getInstance()._lastAction = AnalyticsConstant.UserActions.MOVE;
                    if (isRunout)
                    {
                        AnalyticsState.getInstance()._lastAction = AnalyticsConstant.UserActions.RUNOUT;
                        AnalyticsState.getInstance()._cutBy = AnalyticsConstant.Values.CUT_BY_CELL;
                    }
                }
                AnalyticsState.getInstance()._playerState[playerID].Move(pegNumber, steps, delegate (bool _)
                {
                }, true);
                if (!wonAlready)
                {
                    if (rollFreeHit)
                    {
                        this.RollFreeHit(playerID, rollDiceAgain, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove);
                    }
                    else if (rollDiceAgain)
                    {
                        this.RollDice(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);
                    }
                    else
                    {
                        this._Service.GetCurrentMoves(playerID);
                    }
                }
            })
            .Subscribe<Unit>();
            // Completed last, after the cut handlers and the WhenAll wait have been subscribed, so
            // the cut animations start together and the follow-up waits for them.
            subject.OnCompleted();
        });
    }
    /// <summary>
    /// Builds one completion signal per entry in cutPegs. cutPegs[i] supplies cuttingPlayerID and
    /// cuttingPegNumber, and cutPegUpdatedWicketScore[i].Item2 holds wickets at index 0 and score
    /// at index 1; for example, (1,[2,30]) means 2 wickets and a score of 30. The two lists must
    /// line up by index.
    /// </summary>
    List<IObservable<Unit>> PreparePegCutters(int otherPlayerID, int otherPegNumber, List<int> winnersSoFar, List<Tuple<int, int>> cutPegs, List<Tuple<int, List<int>>> cutPegUpdatedWicketScore, IObservable<Unit> trigger)
    {
        var observableLIst = new List<IObservable<Unit>>();

        for (int i = 0; i < cutPegs.Count; i++)
        {
            int cuttingPlayerID = cutPegs[i].Item1;
            int cuttingPegNumber = cutPegs[i].Item2;

            int wicketsFallen = cutPegUpdatedWicketScore[i].Item2[0];
            int score = cutPegUpdatedWicketScore[i].Item2[1];

            var subject = new Subject<Unit>();

            // Analytics counts change right away, before any animation: a cut made by player 0
            // counts as done, and a cut against player 0 counts as taken.
            if (otherPlayerID == 0)
            {
                AnalyticsState.getInstance()._cutsDone++;
                AnalyticsState.getInstance()._lastAction = AnalyticsConstant.UserActions.CUT;
            }
            else if (cuttingPlayerID == 0)
            {
                AnalyticsState.getInstance()._cutsTaken++;
                AnalyticsState.getInstance()._cutBy = AnalyticsConstant.Values.CUT_BY_PLAYER;
            }
            AnalyticsState.getInstance()._playerState[cuttingPlayerID].Bowled();
            AnalyticsState.getInstance()._playerState[cuttingPlayerID].Cut(cuttingPegNumber, false);

            // The score update and cut animation start only when the trigger completes. The
            // per-cut subject completes when the CutPeg animation calls back.
            trigger.DoOnCompleted(() =>
            {
                UpdateScore(cuttingPlayerID, score, wicketsFallen, winnersSoFar);

                _Actuator.CutPeg(cuttingPlayerID, cuttingPegNumber, otherPlayerID, otherPegNumber, () =>
                {
                    subject.OnCompleted();
                });
            })
            .Subscribe();

            observableLIst.Add(subject);
        }

        return observableLIst;
    }

    /// <summary>
    /// Service callback for a peg leaving its corner. After the unlock animation the score and
    /// analytics are updated. If unLockWithSix is set the player rolls again; otherwise the service
    /// is asked for the current moves.
    /// </summary>
    public void UnlockPeg(int playerID, int pegNumber, List<int> diceHistory, bool unLockWithSix, int score, List<int> winnersSoFar, List<int> scoreHistory, int wicketsFallen, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
    {
        _Actuator.SetDiceHistory(playerID, diceHistory);
        _Actuator.UnlockPeg(playerID, pegNumber, () => {
            UpdateScore(playerID, score, wicketsFallen, winnersSoFar, scoreHistory);
            AnalyticsState.getInstance()._playerState[playerID].Unlock(pegNumber);
            if (playerID == 0)
            {
                AnalyticsState.getInstance()._lastAction = AnalyticsConstant.UserActions.OUT_OF_CORNER;
            }
            AnalyticsState.getInstance()._playerState[playerID].Unlock(pegNumber);
            if (unLockWithSix)
            {
                RollDice(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);
            }
            else
            {
                _Service.GetCurrentMoves(playerID);
            }
        });
    }
    
    /// <summary>
    /// Applies only the first offered move, moves.Item2[0]; an empty move list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void ApplyBotMove(int playerId, Tuple<int, List<int>> moves)
    {
        if (playerId == 0)
        {
            AnalyticsState.getInstance()._moveBy = AnalyticsConstant.Values.MOVE_BY_BOT;
        }
        _Service.ApplyMove(playerId, moves.Item1, moves.Item2[0]);
    }

    public void SendEmoji(int playerID, EmojiState emoji)
    {
        _Service.SendEmoji(playerID, emoji);
    }

    public void ShowEmoji(int playerID, EmojiState emoji)
    {
        _Actuator.ShowEmoji(playerID, emoji);
    }
    public void UpdateAudioStatus(int playerID, CallStatus status)
    {
        _Actuator.UpdateAudioState(playerID, status);
    }

    public void SetPlayerSetupType(PlayerSetupType pst)
    {
        _PlayerSetupType = pst;
    }

    /// <summary>
    /// Creates the service for the stored setup type, registers this controller as its delegate,
    /// then calls onComplete after 10 frames. If the factory returns null, onComplete is never
    /// called and _Service keeps its previous value.
    /// </summary>
    public void InitializeEnginesAndPlayerControllers(System.Action onComplete)
    {
        var s = _ServiceFactory.Create(_PlayerSetupType);
        if (s != null)
        {
              _Service = s;
              _Service.SetDelegate(this);
              Observable
              .TimerFrame(10)
              .DoOnCompleted(onComplete)
              .Subscribe();
        }
    }

    /// <summary>
    /// Shows auto-play on the board when it is already on. It then either rebuilds the game from
    /// the saved state file, when a resume is pending, or creates a new game with roomCode.
    /// onPrepared is handed to the service in both cases.
    /// </summary>
    public void PrepareToShow(System.Action<bool, string> onPrepared,string roomCode)
    {
        if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
        {
            _Actuator.SetAutoPlayActive(_MyPlayerId);
        }
        
        if (LPStore.State.GameResumeAndAutoPlayState.ShouldResume)
        {
            _Service.CreateGameFromFile(GameResumeUtils.GetGameStateFilePath(), _PlayerSetupType, onPrepared);
        }
        else
        { 
            _Service.CreateGame(_PlayerSetupType, onPrepared, roomCode,false);
        }
        
    }
    /// <summary>
    /// Like the other overload, but always loads the game from the given path.
    /// </summary>
    public void PrepareToShow(string restoreFilePath, System.Action<bool, string> onPrepared)
    {
        if(LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
        {
            _Actuator.SetAutoPlayActive(_MyPlayerId);
        }
        _Service.CreateGameFromFile(restoreFilePath, _PlayerSetupType, onPrepared);

    }

    /// <summary>
    /// onControl is called with true once the service has begun the game; this method never passes
    /// false.
    /// </summary>
    public void TakeControl(System.Action<bool> onControl)
    {
        _Service.BeginGame(() => onControl(true));
    }

    public void RestoreControl(string restoreFilePath)
    {
        _Service.RestoreLoadedGame(restoreFilePath);
    }

    public void StartPrivateGame()
    {
        _Service.StartPrivateGame();
    }

    /// <summary>
    /// Analytics treat player 0 as the local player: a win by player 0 sends GAME_WON and any other
    /// winner sends GAME_LOST. GAME_COMPLETED follows in both cases, before the win screen is
    /// shown.
    /// </summary>
    public void GameWon(int playerID, Dictionary<int, Tuple<int,int>> scoreMap)
    {
        if (playerID == 0)
        {
            AnalyticsState.getInstance()._didWin = true;
            AnalyticsState.getInstance()._sessionGamesWon++;
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_WON);
        }
        else
        {
            AnalyticsState.getInstance()._didWin = false;
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_LOST);
        }
        AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_COMPLETE;
        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_COMPLETED);
        _Actuator.ShowGameWon(playerID, scoreMap);
    }
    /// <summary>
    /// Cancels the three turn timeouts held in fields and the visible timers of players 0, 1 and 2.
    /// Timers held only in locals or closures, such as the bot roll delay and the move-selection
    /// timeout, are not affected.
    /// </summary>
    public void DisposeAutoMoveObservable()
    {
        _BotRollOnTimeout.Dispose();
        _BotRollOnTimeoutAutoPlayOff.Dispose();
        _BotFreeHitRollOnTimeout.Dispose();
        for (int i = 0; i < 3; i++)
             {
                _Actuator.DisposeTimer(i);
             }
     }

    public void CloseConnection()
    {
        _Service.CloseConnection();
    }
    /// <summary>
    /// Hands the seat of _MyPlayerId to auto-play: auto-play is switched on and shown before the
    /// service is asked to replace the player.
    /// </summary>
    public void ReplacePlayer()
    {
        NewGameResume.SetIsAutoPlayOn(true);
        _Actuator.SetAutoPlayActive(_MyPlayerId);
        _Service.ReplacePlayer();
    }

    public void DestroyActivePlayerVFX()
    {
        _Actuator.DestroyActivePlayerVFX();
    }
}
