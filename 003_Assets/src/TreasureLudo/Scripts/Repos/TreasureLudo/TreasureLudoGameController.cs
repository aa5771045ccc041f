/*
 * Runs one Treasure Ludo match by passing control back and forth between a game service, which
 * owns the rules, and an actuator, which animates the board and collects taps. The service reports
 * results through the public methods here (dice results, chest results, moves, turn switches).
 * Each method plays its animation and, in the completion callback, chooses the next step: roll
 * again, pick a chest, or ask the service for the current moves. Player taps come back as actuator
 * callbacks and are forwarded to the service. UniRx timers handle inaction: they switch on
 * auto-play and make a bot act in the player's place. SetPlayerSetupType and then
 * InitializeEnginesAndPlayerControllers must run before any call that uses _Service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static LPUnidux;
using TeldaLio;
using UniRx;
using UnityEngine;
using Zenject;

public class TreasureLudoGameController : IGameController, ITreasureLudoGameServiceDelegate
{
  [Inject]
  private ZenjectSceneLoader _SceneLoader;
  [Inject(Id = "SimpleLudoExperienceEngine")]
  private string _SimpleLudoExperienceEngineSceneName;
  [Inject]
  private TreasureLudoGameServiceFactory _ServiceFactory;
  [Inject]
  private ITreasureLudoActuator _Actuator;
  /// <summary>
  /// Created by InitializeEnginesAndPlayerControllers from _PlayerSetupType, so it stays null until
  /// that call.
  /// </summary>
  private ITreasureLudoGameService _Service;
  private PlayerSetupType _PlayerSetupType;

  /// <summary>
  /// Starting at Disposable.Empty lets Dispose be called before any timer has been scheduled. This
  /// handle holds the first-stage roll timeout.
  /// </summary>
  private IDisposable _BotRollOnTimeout = Disposable.Empty;
  private IDisposable _BotPickChestOnTimeout = Disposable.Empty;
  /// <summary>
  /// Second-stage grace timer, used only when the first timeout fires with time still left and
  /// auto-play off.
  /// </summary>
  private IDisposable _BotRollOnTimeoutAutoPlayOff = Disposable.Empty;
  /// <summary>
  /// Never reassigned in this class, so the local player is always 0; the analytics checks against
  /// a literal 0 rely on the same convention.
  /// </summary>
  private int _MyPlayerId = 0;
  /// <summary>
  /// Shared between RollDice and its timer callback. The callback reads the value current when it
  /// fires, not the value from when it was scheduled.
  /// </summary>
  private float waitingTime;

  #region - Dice Roll & Pick Chest logic -


  /// <summary>
  /// Counts the roll, optionally shows a countdown, then either waits for a tap with a two-stage
  /// timeout or lets a bot roll. Example: totalTimeConst 15, totalTime 10 gives waitingTime 5.
  /// After 10 s without a tap (auto-play off), a new 5 s countdown appears, and after those 5 s
  /// auto-play is switched on and the bot rolls. With totalTime 15, waitingTime is 0, so the bot
  /// rolls at the first timeout.
  /// </summary>
  private void RollDice(int playerId, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
  {
    // Every roll is counted for any player; the turn counter and first-roll event only apply to
    // player 0.
    AnalyticsState.getInstance()._diceRollCounter += 1;
    if (playerId == 0)
    {
      // only player's own turn as counter
      AnalyticsState.getInstance()._turnCounter += 1;
      if (!AnalyticsState.getInstance()._didFirstDiceRoll)
      {
        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FIRST_DICE_ROLL);
        AnalyticsState.getInstance()._didFirstDiceRoll = true;
      }
    }

    // While auto-play is on, no countdown is shown for the roll.
    if (showTimer && !LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
    {
      // Clears any countdown still running for this player before starting a new one at totalTime
      // seconds.
      _Actuator.DisposeTimer(playerId);
      _Actuator.ShowTimer(playerId, (int)totalTime, (int)totalTime);
    }

    if (enableInteraction)
    {
      if (enableAutoTimeoutMove)
      {


        Debug.Log("bot move in :" + totalTime);


        // Grace time left after the first timeout; it is zero or negative when totalTime already
        // equals or exceeds totalTimeConst.
        waitingTime = totalTimeConst - totalTime;


        // Cancels any earlier roll timeout so only one can fire per turn.
        _BotRollOnTimeout.Dispose();
        _BotRollOnTimeout = Observable.Timer(TimeSpan.FromSeconds(totalTime)).Subscribe(_ =>
        {
          if (waitingTime > 0f && !LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
          {

            // Locks the dice through SetDiceIntractable, then restarts the countdown at the
            // remaining grace seconds.
            _Actuator.SetDiceIntractable();
            _Actuator.DisposeTimer(playerId);
            _Actuator.ShowTimer(playerId, (int)waitingTime, (int)waitingTime);
            _Actuator.DisplayTimer();


            // Replaces any pending grace timer so a leftover one from an earlier turn cannot fire
            // too.
            _BotRollOnTimeoutAutoPlayOff.Dispose();
            _BotRollOnTimeoutAutoPlayOff = Observable.Timer(TimeSpan.FromSeconds(waitingTime)).Subscribe(b =>
            {
              NewGameResume.SetIsAutoPlayOn(true);
              BotDiceRoll(playerId, manualDelay);
              _Actuator.SetAutoPlayActive(playerId);

            });

          }
          else
          {

            // No grace time left, or auto-play already on: the bot rolls right away, using
            // manualDelay as its delay.
            NewGameResume.SetIsAutoPlayOn(true);
            BotDiceRoll(playerId, manualDelay);
            _Actuator.SetAutoPlayActive(playerId);

          }


        });
      }
      // The tap listener is registered even when a timeout is pending. A tap cancels the pending
      // timeout inside ManualDiceRoll, so whichever comes first wins.
      ManualDiceRoll(playerId);


    }
    else
    {

      // Turns without local interaction roll through the bot path after botDelay seconds.
      BotDiceRoll(playerId, botDelay);

    }
  }

  /// <summary>
  /// Gives the actuator a no-op tap callback, so a tap during the delay does nothing. After delay
  /// seconds it asks the service for the roll.
  /// </summary>
  private void BotDiceRoll(int playerId, float delay)
  {

    _Actuator.RequestDiceRoll(playerId, () => { });

    Observable.Timer(TimeSpan.FromSeconds(delay))
      .Subscribe(_ =>
      {

        if (playerId == 0)
          AnalyticsState.getInstance()._rollBy = AnalyticsConstant.Values.AUTO_ROLL;
        Debug.Log("triggering bot roll with delay:" + delay);
        _Service.RequestDiceRoll(playerId);
      });
  }

  /// <summary>
  /// Waits for the actuator's tap, then cancels the timeouts and asks the service for the roll.
  /// </summary>
  private void ManualDiceRoll(int playerId)
  {
    _Actuator.RequestDiceRoll(playerId, () =>
    {

      // A tap by the local player turns auto-play off; only then is the grace timer cancelled, in
      // the following check.
      if (playerId == _MyPlayerId)
        NewGameResume.SetIsAutoPlayOn(false);

      if (!LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
        _BotRollOnTimeoutAutoPlayOff.Dispose();

      if (playerId == 0)
        AnalyticsState.getInstance()._rollBy = AnalyticsConstant.Values.REAL_PLAYER;
      // Also cancels the first-stage timeout so the bot cannot roll a second time for the same
      // turn.
      _BotRollOnTimeout.Dispose();
      _Service.RequestDiceRoll(playerId);
    });
  }

  /// <summary>
  /// Same pattern as RollDice but with a single timeout stage, and the countdown is always shown,
  /// even with auto-play on. The chosen rollDiceAgain travels through to the service request.
  /// </summary>
  private void PickChest(int playerId, bool rollDiceAgain, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove)
  {
    _Actuator.DisposeTimer(playerId);
    _Actuator.ShowTimer(playerId, (int)totalTime, (int)totalTime);
    if (enableInteraction)
    {
      if (enableAutoTimeoutMove)
      {
        // After totalTime seconds with no tap, auto-play turns on and the chest is picked by the
        // bot path.
        _BotPickChestOnTimeout = Observable.Timer(TimeSpan.FromSeconds(totalTime)).Subscribe(_ =>
        {
          NewGameResume.SetIsAutoPlayOn(true);
          _Actuator.SetAutoPlayActive(playerId);
          BotPickChest(playerId, manualDelay, rollDiceAgain);
        });
      }
      ManualPickChest(playerId, rollDiceAgain);
    }
    else
    {
      BotPickChest(playerId, botDelay, rollDiceAgain);
    }
  }

  /// <summary>
  /// Sends the pick request at once with -1 as the last argument, the same request the manual path
  /// sends.
  /// </summary>
  private void BotPickChest(int playerId, float delay, bool rollDiceAgain)
  {
    _Service.RequestPickChest(playerId, rollDiceAgain, -1);
  }

  /// <summary>
  /// A tap cancels the chest timeout first, so the timed bot pick cannot also send a request.
  /// </summary>
  private void ManualPickChest(int playerId, bool rollDiceAgain)
  {
    _Actuator.RequestPickChest(playerId, () =>
    {
      Debug.LogError("from manual!!");
      _BotPickChestOnTimeout.Dispose();
      _Service.RequestPickChest(playerId, rollDiceAgain, -1);
    });
  }

  #endregion 

  #region IGameController

  /// <summary>
  /// Replaces the injected actuator; later calls go to the new one.
  /// </summary>
  public void SetActuator(ITreasureLudoActuator a)
  {
    _Actuator = a;
  }

  /// <summary>
  /// Maps the setup type to a board size and flags for the actuator. Hotseat setups pass true as
  /// the third argument and all others pass false. Only online setups get the emoji callback. Only
  /// ONLINE_3P passes activeCorners. ONLINE_2Pv2P builds a 4-player board without image URLs or
  /// names. Any other setup type throws NotSupportedException.
  /// </summary>
  public void StartGame(PlayerSetupType pst, EE.PlayerProfile[] playerProfiles, int[] activeCorners = null, int[] gemPositions = null, int[] chestPositions = null, bool isResumeGame = false, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null)
  {
    PersistentDB.getInstance().Set(AnalyticsConstant.UserProperty.TREASURE_PLAYED_STATUS, true, true);
    // Emoji picks made on the board are forwarded to the service; _Service must already exist when
    // one fires.
    Action<int, EmojiState> emojiCallback = (playerID, emojiState) =>
    {
      _Service.SendEmoji(playerID, emojiState);
    };
    switch (pst)
    {
      case PlayerSetupType.HOTSEAT_2P:
        _Actuator.SetupGame(2, playerProfiles, true, null, gemPositions, chestPositions, null, isResumeGame, null, null, null);
        break;
      case PlayerSetupType.HOTSEAT_3P:
        _Actuator.SetupGame(3, playerProfiles, true, null, gemPositions, chestPositions, null, isResumeGame, null, null, null);
        break;
      case PlayerSetupType.HOTSEAT_4P:
        _Actuator.SetupGame(4, playerProfiles, true, null, gemPositions, chestPositions, null, isResumeGame, null, null, null);
        break;
      case PlayerSetupType.ONLINE_2P:
        _Actuator.SetupGame(2, playerProfiles, false, null, gemPositions, chestPositions, emojiCallback, isResumeGame, ImageUrl, ImageURlSequence, PlayersName);
        break;
      case PlayerSetupType.ONLINE_3P:
        _Actuator.SetupGame(3, playerProfiles, false, activeCorners, gemPositions, chestPositions, emojiCallback, isResumeGame, ImageUrl, ImageURlSequence, PlayersName);
        break;
      case PlayerSetupType.ONLINE_4P:
        _Actuator.SetupGame(4, playerProfiles, false, null, gemPositions, chestPositions, emojiCallback, isResumeGame, ImageUrl, ImageURlSequence, PlayersName);
        break;
      case PlayerSetupType.ONLINE_2Pv2P:
        _Actuator.SetupGame(4, playerProfiles, false, null, gemPositions, chestPositions, emojiCallback, isResumeGame, null, null, null);
        break;
      case PlayerSetupType.VS_COMPUTER_2P:
        _Actuator.SetupGame(2, playerProfiles, false, null, gemPositions, chestPositions, null, isResumeGame, null, null, null);
        break;
      case PlayerSetupType.VS_COMPUTER_3P:
        _Actuator.SetupGame(3, playerProfiles, false, null, gemPositions, chestPositions, null, isResumeGame, null, null, null);
        break;
      case PlayerSetupType.VS_COMPUTER_4P:
        _Actuator.SetupGame(4, playerProfiles, false, null, gemPositions, chestPositions, null, isResumeGame, null, null, null);
        break;
      default:
        throw new NotSupportedException();
    }
  }

  /// <summary>
  /// Sets up the board as a resumed game, then applies the saved per-player values with player IDs
  /// taken as they are.
  /// </summary>
  public void RestoreGame(PlayerSetupType pst, Dictionary<string, object> gameState, EE.PlayerProfile[] playerProfiles, int[] gemPositions = null, int[] chestPositions = null)
  {
    StartGame(pst, playerProfiles, null, gemPositions, chestPositions, true);
    RestoreOfflineGameState(gameState);
  }

  /// <summary>
  /// Every key other than the five reserved ones must split on '_' into at least three parts: part
  /// [1] is the player ID and part [2] the kind of value. For example, a key like A_2_gems sets
  /// player 2's gems. Fewer parts throw IndexOutOfRangeException, and a non-numeric ID throws
  /// FormatException.
  /// </summary>
  public void RestoreOfflineGameState(Dictionary<string, object> gameState)
  {
    // Only a scratch value; each player's gems are pushed to the actuator as they are read.
    int gems = 0;
    foreach (KeyValuePair<string, object> keyValuePair in gameState)
    {
      if (keyValuePair.Key != "CurrentTurnPlayer" && keyValuePair.Key != "CurrentTurnPhase" &&
          keyValuePair.Key != "GameID" && keyValuePair.Key != C.KEY_GEMS_POSITIONS && keyValuePair.Key != C.KEY_PICK_CHEST_POSITIONS)
      {
        int playerID = Convert.ToInt32(keyValuePair.Key.Split(new char[] { '_' })[1]);
        if (keyValuePair.Key.Split(new char[] { '_' })[2] == "pegOffsets")
        {
          int pegNumber = 0;
          // The value must be a List<object>; `as` yields null for anything else, and the foreach
          // then throws.
          foreach (object obj in keyValuePair.Value as List<object>)
          {
            // A value's position in the list is its peg number: the first entry is peg 0.
            _Actuator.setPegOffsetImmediately(playerID, pegNumber, Convert.ToInt32(obj));
            pegNumber++;
          }
        }
        if (keyValuePair.Key.Split(new char[] { '_' })[2] == "diceHistory")
        {
          List<int> history = new List<int>();
          foreach (object obj in keyValuePair.Value as List<object>)
            history.Add(Convert.ToInt32(obj));
          _Actuator.SetDiceHistory(playerID, history);
        }
        if (keyValuePair.Key.Split(new char[] { '_' })[2] == "gems")
        {
          gems = Convert.ToInt32(keyValuePair.Value);
          _Actuator.SetPlayerGemsImmediately(playerID, gems);
        }
      }
    }
  }

  /// <summary>
  /// Same parsing as RestoreOfflineGameState, except the ID in part [1] is a server player ID that
  /// PlayerIDMapping converts to the client ID before use.
  /// </summary>
  public void RestoreGameState(Dictionary<string, object> gameState)
  {

    var map = new PlayerIDMapping();
    // Loads the mapping that GetClientFromServerPlayerID reads below.
    map.GetMapping();

    int gems = 0;
    foreach (KeyValuePair<string, object> keyValuePair in gameState)
    {
      if (keyValuePair.Key != "CurrentTurnPlayer" && keyValuePair.Key != "CurrentTurnPhase" && keyValuePair.Key != "GameID" && keyValuePair.Key != C.KEY_GEMS_POSITIONS && keyValuePair.Key != C.KEY_PICK_CHEST_POSITIONS)
      {
        int playerID = map.GetClientFromServerPlayerID(Convert.ToInt32(keyValuePair.Key.Split(new char[] { '_' })[1]));
        if (keyValuePair.Key.Split(new char[] { '_' })[2] == "pegOffsets")
        {
          int pegNumber = 0;
          foreach (object obj in keyValuePair.Value as List<object>)
          {
            _Actuator.setPegOffsetImmediately(playerID, pegNumber, Convert.ToInt32(obj));
            pegNumber++;
          }
        }
        if (keyValuePair.Key.Split(new char[] { '_' })[2] == "diceHistory")
        {
          List<int> history = new List<int>();
          foreach (object obj in keyValuePair.Value as List<object>)
            history.Add(Convert.ToInt32(obj));
          _Actuator.SetDiceHistory(playerID, history);
        }
        if (keyValuePair.Key.Split(new char[] { '_' })[2] == "gems")
        {
          gems = Convert.ToInt32(keyValuePair.Value);
          _Actuator.SetPlayerGemsImmediately(playerID, gems);
        }
      }
    }
  }

  /// <summary>
  /// After the local roll animation finishes, records the result for player 0. It then rolls again
  /// when rollAgain is set, otherwise asks the service for the legal moves.
  /// </summary>
  public void RollDiceForResult(int playerID, List<int> history, int result, bool rollAgain, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
  {
    _Actuator.SetDiceHistory(playerID, history);
    _Actuator.RollDiceResult(playerID, result, () =>
    {
      if (playerID == 0)
      {
        AnalyticsState.getInstance()._diceResult = result;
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
  /// Once the chest animation finishes, gems are updated before deciding between another roll and
  /// fetching moves.
  /// </summary>
  public void RollPickChestResult(int playerID, int result, bool rollDiceAgain, int totalScore, List<int> winnersSoFar, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
  {
    _Actuator.RollPickChestResult(playerID, result, () =>
    {
      UpdateGems(playerID, totalScore, winnersSoFar);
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
  /// Plays another player's chest result and updates gems; no follow-up step is started here.
  /// </summary>
  public void RollOtherPickChestForresult(int playerID, int result, int totalScore, List<int> winnersSoFar)
  {
    _Actuator.RollPickChestResult(playerID, result, () =>
    {
      UpdateGems(playerID, totalScore, winnersSoFar);
    });
  }

  public void SetPlayerProfiles(List<string> url, List<int> ImageURlSequence, List<string> PlayersName)
  {
    _Actuator.SetImageURL(url, ImageURlSequence, PlayersName);
  }

  /// <summary>
  /// Shows another player's history and roll animation only; no follow-up step is started here.
  /// </summary>
  public void RollOtherDiceForresult(int playerID, List<int> history, int result, bool rollAgain, bool isBot, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove)
  {
    _Actuator.SetDiceHistory(playerID, history);
    _Actuator.RollDiceResult(playerID, result, () =>
    {
    });
  }

  public void StartFirstPlayerTurn(int playerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
  {
    _Actuator.StartPlayerTurn(playerID);
    RollDice(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);
  }

  public void UpdateGems(int playerID, int totalGems, List<int> winnersSoFar)
  {
    _Actuator.UpdateGems(playerID, totalGems, winnersSoFar);
  }

  /// <summary>
  /// Order matters: the previous player's history is cleared and their turn ended before the next
  /// turn starts and its roll is requested. The analytics current player is set last.
  /// </summary>
  public void SwitchPlayerTurn(int nextPlayerID, int prevPlayerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
  {
    _Actuator.SetDiceHistory(prevPlayerID, new List<int>());
    _Actuator.EndPlayerTurn(prevPlayerID);
    _Actuator.StartPlayerTurn(nextPlayerID);
    RollDice(nextPlayerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);
    AnalyticsState.getInstance()._currentPlayerID = nextPlayerID;
  }

  /// <summary>
  /// Splits each (peg, moves) tuple into two parallel lists for the actuator. If auto moves are on,
  /// the service picks a bot move after timeLeft seconds; a tap first cancels that timer and
  /// applies the chosen move.
  /// </summary>
  public void SetCurrentMoves(int playerID, List<Tuple<int, List<int>>> pegMoves, bool sameOffsetForUnlockedPegs, bool allPegsLocked, float timeLeft, bool enableAutoTimeoutMoves)
  {
    List<int> pegNumbers = pegMoves.Select(pm => pm.Item1).ToList();
    List<List<int>> moves = pegMoves.Select(pm => pm.Item2).ToList();
    var disposable = Disposable.Empty;
    if (enableAutoTimeoutMoves)
    {
      Debug.Log("get bot selected move in time:" + timeLeft);
      disposable = Observable.Timer(TimeSpan.FromSeconds(timeLeft)).Subscribe(_ =>
      {
        // Resets the actuator's selection callback before asking for the bot move, so a late tap
        // is not also applied.
        _Actuator.ResetTokenSelectionCallback(playerID, pegNumbers, moves);
        Debug.Log("get bot selected move:");
        _Service.GetBotSelectedMove(playerID, pegMoves);
      });
    }
    _Actuator.RequestPegSelection(playerID, pegNumbers, moves, sameOffsetForUnlockedPegs, allPegsLocked, (pegNumber, move) =>
    {

      disposable.Dispose();
      _Service.ApplyMove(playerID, pegNumber, move);
    });
  }

  /// <summary>
  /// Plays the move, then any cut animations together, then updates analytics and gems. It finally
  /// picks one next step in this priority: chest pick, then another roll, then fetching moves.
  /// </summary>
  public void MovePeg(int playerID, int pegNumber, int steps, List<int> diceHistory, List<Tuple<int, int>> cutPegs, bool rollDiceAgain, bool isGemPosition, bool leftGemPosition, bool isChestPosition, int gems, List<int> winnersSoFar, bool enteredHomeOffset, bool enteredSafeCell, bool leftSafeCell, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
  {
    Debug.Log($"Moving peg {pegNumber} of player {playerID} : cutPegs.Count = {cutPegs.Count}");
    // When pegs were cut, gems are refreshed before the move animation starts.
    if (cutPegs.Count > 0)
    {
      _Actuator.UpdateGems(playerID, gems, winnersSoFar);
      int idx = 0;
      cutPegs.ForEach(t =>
      {
        Debug.Log($"cutPegs[{idx}] = {t.Item1},{t.Item2}");
        ++idx;
      });
    }
    _Actuator.SetDiceHistory(playerID, diceHistory);
    _Actuator.MovePeg(playerID, pegNumber, steps, isGemPosition, leftGemPosition, isChestPosition, enteredHomeOffset, enteredSafeCell, leftSafeCell, () =>
    {
      // Cut animations subscribe to this subject's completion, so none start until the mover's
      // animation has ended.
      var trigger = new Subject<Unit>();
      var cutPegAnims = PreparePegCutters(playerID, pegNumber, cutPegs, trigger);

      // Waits for every cut animation to signal completion before running the follow-up.
      Observable.WhenAll(cutPegAnims).DoOnCompleted(() =>
      {
        // Only player 0 entering home adds to the analytics score.
        if (enteredHomeOffset && playerID == 0)
        {
          AnalyticsState.getInstance()._scores[playerID]++;
        }

        AnalyticsState.getInstance()._playerState[playerID].Move(pegNumber, steps, didEnterHomeStretch => { });


        if (isGemPosition)
        {
          _Actuator.UpdateGems(playerID, gems, winnersSoFar);
        }

        if (enteredHomeOffset)
        {
          _Actuator.UpdateGems(playerID, gems, winnersSoFar);
        }
        // A chest pick takes priority over rollDiceAgain, which is passed on and decides what
        // follows the pick.
        if (isChestPosition)
        {
          PickChest(playerID, rollDiceAgain, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove);
        }
        else if (rollDiceAgain)
        {
          RollDice(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);
        }
        else
        {


          _Service.GetCurrentMoves(playerID);


        }
      }).Subscribe();
      // Completing the trigger starts all cut animations at once, after the waiter above is in
      // place.
      trigger.OnCompleted();
    });
  }

  public void StartAudioChat(List<string> AllMMID, PlayerIDMapping playerIDMapping)
  {
    _Actuator.StartAudioChat(AllMMID, playerIDMapping);
  }
  /// <summary>
  /// Builds one completion signal per cut peg; each tuple is (victim player, victim peg). A cut
  /// animation starts when the trigger completes and completes its signal when it ends. If the
  /// cutter is player 0 it counts as a cut done; if the victim is player 0 it counts as a cut
  /// taken.
  /// </summary>
  private List<IObservable<Unit>> PreparePegCutters(int otherPlayerID, int otherPlayerNumber, List<Tuple<int, int>> cutPegs, IObservable<Unit> trigger)
  {
    List<IObservable<Unit>> list = new List<IObservable<Unit>>();
    for (int index = 0; index < cutPegs.Count; ++index)
    {
      // Copied into locals so each lambda keeps its own iteration's values.
      int playerID = cutPegs[index].Item1;
      int pegNumber = cutPegs[index].Item2;
      var s = new Subject<Unit>();
      trigger.DoOnCompleted(() =>
      {
        _Actuator.CutPeg(playerID, pegNumber, otherPlayerID, otherPlayerNumber, () =>
        {
          if (otherPlayerID == 0)
          {
            AnalyticsState.getInstance()._cutsDone++;
          }
          else if (playerID == 0)
          {

            AnalyticsState.getInstance()._cutsTaken++;
            AnalyticsState.getInstance()._cutBy = AnalyticsConstant.Values.CUT_BY_PLAYER;
          }

          AnalyticsState.getInstance()._playerState[playerID].Cut(pegNumber);

          s.OnCompleted();
        });

      }).Subscribe();
      list.Add(s);
    }
    return list;
  }

  /// <summary>
  /// An unlock made with a six grants another roll; otherwise the service is asked for moves.
  /// </summary>
  public void UnlockPeg(int playerID, int pegNumber, List<int> diceHistory, bool unLockWithSix, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
  {
    _Actuator.SetDiceHistory(playerID, diceHistory);
    _Actuator.UnlockPeg(playerID, pegNumber, () =>
    {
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
  #endregion

  #region ITreasureLudoGameServiceDelegate
  public void ApplyBotMove(int playerId, Tuple<int, List<int>> moves)
  {
    // Applies the peg's first listed move; an empty move list throws.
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
  #endregion

  public void SetPlayerSetupType(PlayerSetupType pst)
  {
    _PlayerSetupType = pst;
  }

  /// <summary>
  /// Creates the service for the stored setup type, registers this object as its delegate, and
  /// calls onComplete ten frames later.
  /// </summary>
  public void InitializeEnginesAndPlayerControllers(Action onComplete)
  {
    _Service = _ServiceFactory.Create(_PlayerSetupType);
    _Service.SetDelegate(this);
    Observable.TimerFrame(10).DoOnCompleted(onComplete).Subscribe();
  }

  /// <summary>
  /// A pending resume rebuilds the game from the saved state file; otherwise a new game is created
  /// with roomCode.
  /// </summary>
  public void PrepareToShow(Action<bool, string> onPrepared, string roomCode)
  {
    if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
      _Actuator.SetAutoPlayActive(_MyPlayerId);

    if (LPStore.State.GameResumeAndAutoPlayState.ShouldResume)
    {
      _Service.CreateGameFromFile(GameResumeUtils.GetGameStateFilePath(), _PlayerSetupType, onPrepared);
    }
    else
    {

      _Service.CreateGame(_PlayerSetupType, onPrepared, roomCode, false);
    }
  }

  public void PrepareToShow(string restoreFilePath, Action<bool, string> onPrepared)
  {
    if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
      _Actuator.SetAutoPlayActive(_MyPlayerId);
    _Service.CreateGameFromFile(restoreFilePath, _PlayerSetupType, onPrepared);
  }

  public void TakeControl(Action<bool> onControl)
  {
    // onControl is only ever called with true, and only once the service has begun the game.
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

  public void GameWon(int playerID, Dictionary<int, int> playerGemMap)
  {
    // Player 0 is the local player for win analytics.
    if (playerID == 0)
    {
      AnalyticsState.getInstance()._didWin = true;
      //Win count did +1
      AnalyticsState.getInstance()._sessionGamesWon++;
    }
    else
    {
      AnalyticsState.getInstance()._didWin = false;
    }
    _Actuator.ShowGameWon(playerID, playerGemMap);
  }

  /// <summary>
  /// Cancels all three pending timeouts and clears the countdowns for players 0 to 2.
  /// </summary>
  public void DisposeAutoMoveObservable()
  {
    _BotRollOnTimeout.Dispose();
    _BotRollOnTimeoutAutoPlayOff.Dispose();
    _BotPickChestOnTimeout.Dispose();
    for (int playerNumber = 0; playerNumber < 3; playerNumber++)
      _Actuator.DisposeTimer(playerNumber);
  }

  public void CloseConnection()
  {
    _Service.CloseConnection();
  }

  public void DestroyActivePlayerVFX()
  {
    _Actuator.DestroyActivePlayerVFX();
  }

  public void ReplacePlayer()
  {

    // Auto-play is switched on for the local player before the service is told to replace it.
    NewGameResume.SetIsAutoPlayOn(true);
    _Actuator.SetAutoPlayActive(_MyPlayerId);
    _Service.ReplacePlayer();
  }
}
