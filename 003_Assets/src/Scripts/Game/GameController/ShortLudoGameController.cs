/*
 * Connects a ludo game service, which owns the rules and turn flow, to an actuator that animates
 * the board, dice and timers, and records analytics along the way. The service calls back into
 * delegate methods such as RollDiceForResult, SwitchPlayerTurn, SetCurrentMoves, MovePeg,
 * UnlockPeg and GameWon. Each of these drives an actuator animation, and its completion callback
 * either feeds the next request back to the service or starts another roll. UniRx timers fire
 * automatic rolls and peg choices when the turn's time runs out, switching auto-play on. Setup
 * order matters: SetPlayerSetupType, then InitializeEnginesAndPlayerControllers to create the
 * service, then PrepareToShow and TakeControl.
 */
using System.Collections.Generic;
using Zenject;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using static LPUnidux;
using UnityEngine.SceneManagement;
using MoreMountains.NiceVibrations;
using TeldaLio;
using PP.Utils;

/// <summary>
/// Implementation of IGameController for a simple ludo game
/// </summary>
public class ShortLudoGameController : IGameController, IShortLudoGameServiceDelegate
{
    /// <summary>
    /// Injected by Zenject; the actuator is the only path this class uses to change what is shown
    /// on screen.
    /// </summary>
    [Inject] ZenjectSceneLoader _SceneLoader;
    [Inject(Id = "ShortLudoExperienceEngine")] string _SimpleLudoExperienceEngineSceneName;
    [Inject] ShortLudoGameServiceFactory _ServiceFactory;
    [Inject] IShortLudoActuator _Actuator;

    /// <summary>
    /// Assigned only in InitializeEnginesAndPlayerControllers, when the factory returns a service;
    /// every other method that uses it assumes that call already happened.
    /// </summary>
    IShortLudoGameService _Service;
    /// <summary>
    /// First-stage auto-roll timer for the current interactive turn. It starts as Disposable.Empty
    /// so the Dispose calls before any timer exists do nothing.
    /// </summary>
    IDisposable _BotRollOnTimeout = Disposable.Empty;
    /// <summary>
    /// Second-stage timer, started only when the first stage expires with grace time left; when it
    /// fires it turns auto-play on and rolls for the player.
    /// </summary>
    IDisposable _BotRollOnTimeoutAutoPlayOff = Disposable.Empty;
    PlayerSetupType _PlayerSetupType;

    private int _MyPlayerId;
    /// <summary>
    /// Grace time left after the first timeout, written by RollDice and read later inside that
    /// method's timer callback.
    /// </summary>
    float waitingTime;
    /// <summary>
    /// Prepares one roll for playerId. Interactive turns arm the manual tap request and, if asked,
    /// a two-stage timeout. Non-interactive turns roll as a bot after botDelay. Example:
    /// totalTimeConst 15, totalTime 10 gives waitingTime 5. After 10 s, with auto-play off, a 5 s
    /// countdown is shown; 5 s later auto-play turns on and the bot rolls. With totalTime 15,
    /// waitingTime is 0 and the bot rolls as soon as the first timer fires.
    /// </summary>
    private void RollDice(int playerId, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer,float totalTimeConst)
    {
        // Player 0 is the seat whose actions are counted in analytics.
        if(playerId == 0)
        {
            AnalyticsState.getInstance()._diceRollCounter++;
            AnalyticsState.getInstance()._moveBy = AnalyticsConstant.Values.MOVE_BY_PLAYER;
        }
        // Timers are not shown while auto-play is on, because the roll will happen without the
        // player.
        if (showTimer && !LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
        {
            _Actuator.DisposeTimer(playerId);
            _Actuator.ShowTimer(playerId, (int)totalTime, (int)totalTime);
        }
        if (enableInteraction)
        {
            UnityEngine.Debug.Log("dice_unresponsive Controller:RollDice entry 2");
            if (enableAutoTimeoutMove)
            {
                UnityEngine.Debug.Log("bot move in :" + totalTime);
                waitingTime = totalTimeConst - totalTime;
                // Drops any earlier pending timeout so that only one auto-roll can be scheduled
                // per turn.
                _BotRollOnTimeout.Dispose();
                _BotRollOnTimeout = Observable.Timer(TimeSpan.FromSeconds(totalTime)).Subscribe(_ =>
                {
                    // Grace time is granted only while the player is still controlling the seat;
                    // otherwise the else branch rolls for them at once.
                    if (waitingTime > 0 && !LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
                    {
                        // Stops manual tapping before the grace countdown starts.
                        _Actuator.SetDiceIntractable();
                        _Actuator.DisposeTimer(playerId);
                        _Actuator.ShowTimer(playerId, (int)waitingTime, (int)waitingTime);
                        _Actuator.DisplayTimer();
                        _BotRollOnTimeoutAutoPlayOff.Dispose();
                        _BotRollOnTimeoutAutoPlayOff = Observable.Timer(TimeSpan.FromSeconds(waitingTime)).Subscribe(_ => {
                            NewGameResume.SetIsAutoPlayOn(true);
                            BotDiceRoll(playerId, manualDelay);
                            _Actuator.SetAutoPlayActive(playerId);
                        });
                    }
                    else
                    {
                        NewGameResume.SetIsAutoPlayOn(true);
                        BotDiceRoll(playerId, manualDelay);
                        _Actuator.SetAutoPlayActive(playerId);
                    } 
                });
            }
            // The manual request runs alongside the timeout. A tap first disposes the timer, and a
            // timeout first rolls through BotDiceRoll.
            ManualDiceRoll(playerId);
        }
        else
        {
            // Bots and remote seats roll only after botDelay, with no timers.
            BotDiceRoll(playerId, botDelay);
        }
    }

    /// <summary>
    /// Shows the dice as requested with a no-op tap callback, then asks the service for the roll
    /// after the delay. No timer is kept, so this roll cannot be cancelled.
    /// </summary>
    private void BotDiceRoll(int playerId, float delay)
    {
        _Actuator.RequestDiceRoll(playerId, () => { });
        Observable.Timer(TimeSpan.FromSeconds(delay)).Subscribe(_ => 
        {
            if(playerId == 0)
            {
                AnalyticsState.getInstance()._rollBy= AnalyticsConstant.Values.AUTO_ROLL;
            }
            _Service.RequestDiceRoll (playerId);
        });
    }

    /// <summary>
    /// Arms the dice for a tap. The callback is the only place a manual roll reaches the service,
    /// and it cancels the pending timeouts first.
    /// </summary>
    private void ManualDiceRoll(int playerId)
    {
        _Actuator.RequestDiceRoll(playerId, () => 
        {
            if (playerId == _MyPlayerId)
            {
                // A tap by the local seat takes it back from auto-play.
                NewGameResume.SetIsAutoPlayOn(false);
            }
            if(playerId == 0)
            {
                AnalyticsState.getInstance()._rollBy = AnalyticsConstant.Values.REAL_PLAYER;
            }
            // The second-stage timer is kept while the store still reports auto-play on; it is
            // cancelled once auto-play is off.
            if (!LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            {
                _BotRollOnTimeoutAutoPlayOff.Dispose();
                 
            }
            _BotRollOnTimeout.Dispose();
            _Service.RequestDiceRoll(playerId);
        });
        
    }
    /// <summary>
    /// Records which mode was played, builds callbacks that forward local emoji and audio-status
    /// events to the service, then sets up the board for the player count of pst. Hotseat passes
    /// true as the third argument. Online setups also pass those callbacks; only ONLINE_3P passes
    /// activeCorners, and ONLINE_2Pv2P omits the profile lists. Vs-computer setups use the
    /// actuator's defaults. Any other value throws NotSupportedException.
    /// </summary>
    public void StartGame(PlayerSetupType pst, EE.PlayerProfile[] playerProfiles, int[] activeCorners = null, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null)
    {
        DIsconnectionSceneTintActionDispatcher.DispatchHideTintOverlay();
        if (LPStore.State.Mode.CurrentMode==ModesState.Modes.CLASSIC)
        {
            PersistentDB.getInstance().Set<bool>(AnalyticsConstant.UserProperty.CLASSIC_PLAYED_STATUS, true);
        }else if(LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
        {
            PersistentDB.getInstance().Set<bool>(AnalyticsConstant.UserProperty.SHORT_PLAYED_STATUS, true);
        }

        // These lambdas read _Service when they are invoked, not when they are built, so they work
        // once the service has been assigned.
        Action<int, EmojiState> OnLocalPlayerEmojiTapped = (playerID, emojiState) => _Service.SendEmoji(playerID, emojiState);
        Action<int, CallStatus> OnLocalPlayerAudioStatusUpdate= (playerID, status) => _Service.SendAudioStatus(playerID, status);

        switch (pst)
        {
            case PlayerSetupType.HOTSEAT_2P:
                _Actuator.SetupGame(2, playerProfiles, true);
                break;
            case PlayerSetupType.HOTSEAT_3P:
                _Actuator.SetupGame(3, playerProfiles, true);
                break;
            case PlayerSetupType.HOTSEAT_4P:
                _Actuator.SetupGame(4, playerProfiles, true);
                break;
            case PlayerSetupType.ONLINE_2P:
                _Actuator.SetupGame(2, playerProfiles, false, null, OnLocalPlayerEmojiTapped, OnLocalPlayerAudioStatusUpdate,ImageUrl, ImageURlSequence, PlayersName);
                break;
            case PlayerSetupType.ONLINE_3P:
                _Actuator.SetupGame(3, playerProfiles, false, activeCorners, OnLocalPlayerEmojiTapped, OnLocalPlayerAudioStatusUpdate, ImageUrl, ImageURlSequence, PlayersName);
                break;
            case PlayerSetupType.ONLINE_4P:
                _Actuator.SetupGame(4, playerProfiles, false, null, OnLocalPlayerEmojiTapped, OnLocalPlayerAudioStatusUpdate, ImageUrl, ImageURlSequence, PlayersName);
                break;
            case PlayerSetupType.ONLINE_2Pv2P:
                _Actuator.SetupGame(4, playerProfiles, false, null, OnLocalPlayerEmojiTapped, OnLocalPlayerAudioStatusUpdate);
                break;
            case PlayerSetupType.VS_COMPUTER_2P:
                _Actuator.SetupGame(2, playerProfiles);
                break;
            case PlayerSetupType.VS_COMPUTER_3P:
                _Actuator.SetupGame(3, playerProfiles);
                break;
            case PlayerSetupType.VS_COMPUTER_4P:
                _Actuator.SetupGame(4, playerProfiles);
                break;
            default:
                throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Builds the board first so the saved peg offsets and dice history have pegs to land on.
    /// </summary>
    public void RestoreGame(PlayerSetupType pst, Dictionary<string, object> gameState, EE.PlayerProfile[] playerProfiles)
    {
        StartGame(pst, playerProfiles);
        RestoreOfflineGameState(gameState);
    }
    /// <summary>
    /// Applies a saved online state. Every key except the three turn and game keys must split on
    /// '_' into at least three parts: part 1 is the server player id and part 2 is the kind.
    /// Example: "p_2_pegOffsets" maps server player 2 to its client id and places that player's
    /// pegs. A value that is not a List&lt;object&gt; becomes null through "as", and the foreach
    /// then throws.
    /// </summary>
    public void RestoreGameState(Dictionary<string, object> gameState, PlayerIDMapping _PlayerIDMapping)
    {
        foreach (var kvp in gameState)
        {
            if (kvp.Key != "CurrentTurnPlayer" && kvp.Key != "CurrentTurnPhase" && kvp.Key != "GameID")
            {
                int serverPlayerId = Convert.ToInt32(kvp.Key.Split('_')[1]);
                int clientPlayerId = _PlayerIDMapping.GetClientFromServerPlayerID(serverPlayerId);

                if (kvp.Key.Split('_')[2] == "pegOffsets")
                {
                    int pegNumber = 0;
                    // Peg numbers come from each value's position in the list, starting at 0.
                    foreach (var offset in kvp.Value as List<object>)
                    {
                        _Actuator.setPegOffsetImmediately(clientPlayerId, pegNumber, Convert.ToInt32(offset));
                        pegNumber++;
                    }
                }

                if (kvp.Key.Split('_')[2] == "diceHistory")
                {
                    List<int> diceHistory = new List<int>();
                    foreach (var value in kvp.Value as List<object>)
                    {
                        diceHistory.Add(Convert.ToInt32(value));
                    }

                    _Actuator.SetDiceHistory(clientPlayerId, diceHistory);
                }
            }
        }



    }
    /// <summary>
    /// Same key format as RestoreGameState, but part 1 is already the client player id, so no
    /// mapping is applied.
    /// </summary>
    public void RestoreOfflineGameState(Dictionary<string, object> gameState)
    {
        foreach (var kvp in gameState)
        {
            if (kvp.Key != "CurrentTurnPlayer" && kvp.Key != "CurrentTurnPhase" && kvp.Key != "GameID")
            {
                int clientPlayerId = Convert.ToInt32(kvp.Key.Split('_')[1]);

                if (kvp.Key.Split('_')[2] == "pegOffsets")
                {
                    int pegNumber = 0;
                    foreach (var offset in kvp.Value as List<object>)
                    {
                        _Actuator.setPegOffsetImmediately(clientPlayerId, pegNumber, Convert.ToInt32(offset));
                        pegNumber++;
                    }
                }

                if (kvp.Key.Split('_')[2] == "diceHistory")
                {
                    List<int> diceHistory = new List<int>();
                    foreach (var value in kvp.Value as List<object>)
                    {
                        diceHistory.Add(Convert.ToInt32(value));
                    }
                    _Actuator.SetDiceHistory(clientPlayerId, diceHistory);
                }
            }
        }



    }

    /// <summary>
    /// Shows the roll history, animates the result, then either grants another roll or asks the
    /// service for the player's legal moves.
    /// </summary>
    public void RollDiceForResult(int playerID, List<int> history, int result, bool rollAgain, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
    {
        _Actuator.SetDiceHistory(playerID, history);
        _Actuator.RollDiceResult(playerID, result, () => {
            if (playerID == 0)
            {
                AnalyticsState.getInstance()._diceResult = result;
                if (!AnalyticsState.getInstance()._didFirstDiceRoll)
                {
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FIRST_DICE_ROLL);
                    AnalyticsState.getInstance()._didFirstDiceRoll = true;
                }
                // A 1 or a 6 counts as an unlocking roll. Example: rolls 3, 4, 6 raise the counter
                // to 2 and then set the flag, which stops further counting.
                if(result==1 || result == 6)
                {
                    AnalyticsState.getInstance()._isUnlockedTillYet = true;
                }else if(!AnalyticsState.getInstance()._isUnlockedTillYet)
                {
                    AnalyticsState.getInstance()._diceRollTillFirstUnlock++;
                }
            }
            if (rollAgain) RollDice(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);
            else _Service.GetCurrentMoves(playerID);
        });
    }
    /// <summary>
    /// Only updates the dice display for a roll; unlike RollDiceForResult it starts no follow-up
    /// roll or move request.
    /// </summary>
    public void RollOtherDiceForresult(int playerID, List<int> history, int result, bool rollAgain, bool isBot, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove)
    {
        _Actuator.SetDiceHistory(playerID, history);
        _Actuator.RollDiceResult(playerID, result, () => { });
    }
    /// <summary>
    /// Highlights the first player, then starts that player's roll with the same timing rules as
    /// any later turn.
    /// </summary>
    public void StartFirstPlayerTurn(int playerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
    {
        _Actuator.StartPlayerTurn(playerID);
        RollDice(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);
    }
    /// <summary>
    /// Clears the previous player's shown dice history before handing over, so it does not carry
    /// into the next turn.
    /// </summary>
    public void SwitchPlayerTurn(int nextPlayerID, int prevPlayerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
    {
        _Actuator.SetDiceHistory(prevPlayerID, new List<int>());
        _Actuator.EndPlayerTurn(prevPlayerID);
        _Actuator.StartPlayerTurn(nextPlayerID);
        RollDice(nextPlayerID, enableInteraction, totalTime,manualDelay,botDelay,enableAutoTimeoutMove,showTimer, totalTimeConst) ;
        if (nextPlayerID == 0)
        {
            AnalyticsState.getInstance()._turnCounter++;
        }
        AnalyticsState.getInstance()._currentPlayerID = nextPlayerID;
        
    }
    /// <summary>
    /// Splits the (peg, moves) pairs into parallel lists for the actuator. It arms an optional
    /// auto-select timer and waits for a peg choice. A manual choice disposes that timer and
    /// applies the chosen move. If the timer fires first, it turns auto-play on, resets the
    /// selection callback and asks the service to pick the move instead.
    /// </summary>
    public void SetCurrentMoves(int playerID, List<Tuple<int, List<int>>> pegMoves, bool sameOffsetForUnlockedPegs, bool allPegsLocked, float timeLeft, bool enableAutoTimeoutMoves, bool cantEnterHomeStretch)
    {
        var pegNumbers = pegMoves.Select(pm => pm.Item1).ToList();
        var moves = pegMoves.Select(pm => pm.Item2).ToList();
        // Kept local: only this call's selection callback can cancel it.
        IDisposable autoSelectTimer = Disposable.Empty;
        if (enableAutoTimeoutMoves)
        {
            Debug.Log("get bot selected move in time:" + timeLeft);
            autoSelectTimer= Observable.Timer(TimeSpan.FromSeconds(timeLeft)).Subscribe(_ =>
            {

                NewGameResume.SetIsAutoPlayOn(true);
                _Actuator.SetAutoPlayActive(playerID);
                _Actuator.ResetTokenSelectionCallback( playerID,  pegNumbers,  moves);
                Debug.Log("get bot selected move:" );
                _Service.GetBotSelectedMove(playerID, pegMoves);

            });
        }
        _Actuator.RequestPegSelection(playerID, pegNumbers, moves, sameOffsetForUnlockedPegs, allPegsLocked, (pegNumber, move) => {
            autoSelectTimer.Dispose();
            _Service.ApplyMove(playerID, pegNumber, move);
        });
    }

    /// <summary>
    /// After the peg's move animation ends, it plays every cut, then updates analytics and either
    /// grants another roll or asks for the next moves. Those steps start only when all cut
    /// animations have completed.
    /// </summary>
    public void MovePeg(int playerID, int pegNumber, int steps, List<int> diceHistory, List<Tuple<int, int>> cutPegs, bool rollDiceAgain, bool enteredHomeOffset, bool enteredSafeCell, bool leftSafeCell, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
    {
        Debug.Log($"Moving peg {pegNumber} of player {playerID} : cutPegs.Count = {cutPegs.Count}");
        if (cutPegs.Count > 0)
        {
            int idx = 0;
            cutPegs.ForEach(t => { Debug.Log($"cutPegs[{idx}] = {t.Item1},{t.Item2}"); idx++; });
        }
        if(AnalyticsState.getInstance()._didMove==false && playerID==0)
        {
            AnalyticsState.getInstance()._didMove = true;
        }
        _Actuator.SetDiceHistory(playerID, diceHistory);
        _Actuator.MovePeg(playerID, pegNumber, steps, enteredHomeOffset, enteredSafeCell, leftSafeCell, () => {
            var trigger = new Subject<Unit>();
            var cutters = PreparePegCutters(playerID, pegNumber, cutPegs, trigger);
            // WhenAll is subscribed before the trigger completes, so no cutter completion can be
            // missed.
            cutters.WhenAll().DoOnCompleted(() => {

                if (enteredHomeOffset)
                {
                    // Scores count pegs that reached home, one per move that entered it.
                    AnalyticsState.getInstance()._scores[playerID]++;
                }
                if (playerID==0)
                {
                    AnalyticsState.getInstance()._lastAction = AnalyticsConstant.UserActions.MOVE;
                    if (enteredHomeOffset)
                    {
                        AnalyticsState.getInstance()._lastAction = AnalyticsConstant.UserActions.HOME;
                    }
                }
                // Keeps the analytics copy of the board in step with the animated move.
                AnalyticsState.getInstance()._playerState[playerID].Move(pegNumber, steps, (didEnterHomeStretch) => { });
                if (rollDiceAgain) RollDice(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer,totalTimeConst);
                else _Service.GetCurrentMoves(playerID);
            }).Subscribe();
            // Completing the trigger starts every cut animation at once. This must come after the
            // subscriptions above, because they are what react to it.
            trigger.OnCompleted();
        });
    }
    /// <summary>
    /// Builds one Subject per cut pair (player, peg). Each subject completes when the actuator
    /// finishes that cut animation, after the moving player and peg are passed as the cutter. The
    /// animations wait until the trigger completes. For analytics, a cut made by player 0 counts as
    /// done, and one suffered by player 0 counts as taken.
    /// </summary>
    List<IObservable<Unit>> PreparePegCutters(int otherPlayerID, int otherPlayerNumber, List<Tuple<int, int>> cutPegs, IObservable<Unit> trigger)
    {
        var cutters = new List<IObservable<Unit>>();
        for (var i = 0; i < cutPegs.Count; i++)
        {
            // Copied into locals declared inside the loop so each closure captures its own pair
            // rather than a shared loop variable.
            int playerID = cutPegs[i].Item1;
            int pegNumber = cutPegs[i].Item2;
            var cutter = new Subject<Unit>();
            // Subscribed now but runs only when the trigger completes, which MovePeg does after
            // all cutters are built.
            trigger.DoOnCompleted(() => {
                _Actuator.CutPeg(playerID, pegNumber, otherPlayerID, otherPlayerNumber, () => {
                    if (otherPlayerID==0)
                    {
                        AnalyticsState.getInstance()._cutsDone++;
                        AnalyticsState.getInstance()._lastAction = AnalyticsConstant.UserActions.CUT;
                    }
                    else if(playerID==0)
                    {
                        AnalyticsState.getInstance()._cutsTaken++;
                        AnalyticsState.getInstance()._cutBy = AnalyticsConstant.Values.CUT_BY_PLAYER;
                    }
                    
                    AnalyticsState.getInstance()._playerState[playerID].Cut(pegNumber);
                    cutter.OnCompleted();
                });
            }).Subscribe();
            cutters.Add(cutter);
        }
        return cutters;
    }

    /// <summary>
    /// Unlocking with a six grants another roll through RollDice; any other unlock goes straight to
    /// asking the service for the next moves.
    /// </summary>
    public void UnlockPeg(int playerID, int pegNumber, List<int> diceHistory, bool unLockWithSix, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
    {
        _Actuator.SetDiceHistory(playerID, diceHistory);
        _Actuator.UnlockPeg(playerID, pegNumber, () => {
            AnalyticsState.getInstance()._playerState[playerID].Unlock(pegNumber);

            if (playerID == 0)
            {
                AnalyticsState.getInstance()._lastAction = AnalyticsConstant.UserActions.OUT_OF_CORNER;
            }

            if (unLockWithSix) RollDice(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer,totalTimeConst);
            else _Service.GetCurrentMoves(playerID);
        });
    }

    /// <summary>
    /// Forwards the match ids, id mapping and per-player status to the actuator, which runs voice
    /// chat.
    /// </summary>
    public void StartAudioChat(List<string> ALLMMID, PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatus, bool isAnyRealPlayerExceptMe)
    {
        
        _Actuator.StartAudioChat(ALLMMID, playerIDMapping, PlayerStatus, isAnyRealPlayerExceptMe);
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
    /// Applies the first target of the bot's chosen move, Item2[0]; an empty target list throws.
    /// </summary>
    public void ApplyBotMove(int playerId, Tuple<int, List<int>> moves)
    {
        if (playerId==0)
        {
            AnalyticsState.getInstance()._moveBy = AnalyticsConstant.Values.MOVE_BY_BOT;
        }
        _Service.ApplyMove(playerId, moves.Item1, moves.Item2[0]);
    }
    public void SendEmoji(int playerID, EmojiState emoji)
    {
        _Service.SendEmoji(playerID, emoji);
    }
    /// <summary>
    /// Shows an emoji that arrived from the service, whereas SendEmoji above sends a local one out.
    /// </summary>
    public void ShowEmoji(int playerID, EmojiState emoji)
    {
        _Actuator.ShowEmoji(playerID, emoji);
    }
    public void UpdateAudioStatus(int playerID, CallStatus status)
    {
        _Actuator.UpdateAudioState(playerID, status);
    }
    /// <summary>
    /// Read by InitializeEnginesAndPlayerControllers and both PrepareToShow overloads, so it must
    /// be set before them.
    /// </summary>
    public void SetPlayerSetupType(PlayerSetupType pst)
    {
        _PlayerSetupType = pst;
    }
    #region Implementation of IGameService.IGameServiceDelegate

    /// <summary>
    /// Creates the service for the stored setup type and registers this controller as its delegate.
    /// onComplete runs after 10 Update frames. If the factory returns null, _Service is left
    /// unchanged and onComplete is never called.
    /// </summary>
    public void InitializeEnginesAndPlayerControllers(Action onComplete)
    {
        var service = _ServiceFactory.Create(_PlayerSetupType);

        if(service != null) 
        {
            _Service = service;
            _Service.SetDelegate(this);

            Observable.TimerFrame(10, FrameCountType.Update)
              .DoOnCompleted(onComplete).Subscribe();    
        }            
    }
    /// <summary>
    /// Restores the auto-play indicator, then either resumes from the saved game file, when the
    /// store asks for a resume, or creates a new game with roomCode.
    /// </summary>
    public void PrepareToShow(Action<bool, string> onPrepared, string roomCode) 
    {
        if(LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
        {
            _Actuator.SetAutoPlayActive(_MyPlayerId);

        }

        if (LPStore.State.GameResumeAndAutoPlayState.ShouldResume)
        {
            _Service.CreateGameFromFile(GameResumeUtils.GetGameStateFilePath(), _PlayerSetupType, onPrepared);
        }
        else
        {
            _Service.CreateGame(_PlayerSetupType, onPrepared, roomCode, false);

        }

    }
    /// <summary>
    /// Same as the overload above, but always loads from the given file.
    /// </summary>
    public void PrepareToShow(string restoreFilePath, Action<bool, string> onPrepared) 
    {
        if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
        {
            _Actuator.SetAutoPlayActive(_MyPlayerId);

        }

        _Service.CreateGameFromFile(restoreFilePath, _PlayerSetupType, onPrepared);
    }
    /// <summary>
    /// Reports control as taken, always true, once the service has begun the game.
    /// </summary>
    public void TakeControl(Action<bool> onControl) 
    {
        _Service.BeginGame(()=>
        {
            onControl.Invoke(true);
        });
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
    /// Hands the local seat to auto-play before the service replaces the player.
    /// </summary>
    public void ReplacePlayer()
    {
        NewGameResume.SetIsAutoPlayOn(true);
        _Actuator.SetAutoPlayActive(_MyPlayerId);
        _Service.ReplacePlayer();
    }

    /// <summary>
    /// Player 0 is the local player for analytics, so any other winner counts as a loss. The first
    /// completed game is stored once in PersistentDB and also sends the first-session event.
    /// </summary>
    public void GameWon(int playerID)
    {
        if(playerID==0)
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

        var isGameComplete = PersistentDB.getInstance().Get<bool>(ConfigSettings.FTUE_GAME_COMPLETE, false);
        if (!isGameComplete)
        {
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FIRST_SESSION_MATCH_COMPLETE);
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_COMPLETED);
            PersistentDB.getInstance().Set(ConfigSettings.FTUE_GAME_COMPLETE, true);
        }
        else
        {
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_COMPLETED);
        }

        _Actuator.ShowGameWon(playerID);
    }
    /// <summary>
    /// Cancels both auto-roll stages and disposes the timers of player ids 0 to 2.
    /// </summary>
    public void DisposeAutoMoveObservable()
    {
        _BotRollOnTimeout.Dispose();
        _BotRollOnTimeoutAutoPlayOff.Dispose();
        for(int i=0;i<3;i++)
        {
            _Actuator.DisposeTimer(i);
        }
    }
    /// <summary>
    /// Logs instead of throwing when the service was never created.
    /// </summary>
    public void CloseConnection()
    {
        if(_Service != null)
        {
            _Service.CloseConnection();
        }
        else
        {
            LudoLogger.LogNullException(nameof(ShortLudoGameController), 
                nameof(ShortLudoGameController.CloseConnection), "Service");
        }
    }

    public void DestroyActivePlayerVFX()
    {
        _Actuator.DestroyActivePlayerVFX();
    }

    #endregion of IShortLudoGameServiceDelegate
}
