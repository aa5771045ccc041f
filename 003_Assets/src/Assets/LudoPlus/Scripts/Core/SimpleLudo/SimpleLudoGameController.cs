/*
 * Bridges a Ludo game service and an actuator that drives the board view, turning each service
 * callback into board animations and then asking the service for the next step. StartGame or
 * RestoreGame sets up the board. SetPlayerSetupType must run before
 * InitializeEnginesAndPlayerControllers, which creates the service. After that come PrepareToShow
 * and TakeControl. Service callbacks such as RollDiceForResult, MovePeg and UnlockPeg then drive a
 * loop: animate, update analytics, then either roll again through RollDice or call
 * GetCurrentMoves. Two timer fields, shared by RollDice, ManualDiceRoll and
 * DisposeAutoMoveObservable, hand a stalled human turn to auto-play.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static LPUnidux;
using MMFrameWork.Platform.Configuration;
using TeldaLio;
using UniRx;
using UnityEngine;
using Zenject;
using MMNetData.MMNetDataStorage;
using TeldaLio.RoomCodeSystem;
using MMNetLib.ConfigSettingsSystem;

namespace EE
{
    /// <summary>
    /// Serves as both the game controller the app calls and the delegate the service calls back, so
    /// one instance holds the service and the actuator for the whole match.
    /// </summary>
    public class SimpleLudoGameController : IGameController, ISimpleLudoGameServiceDelegate
    {
        [Inject]
        private ZenjectSceneLoader _SceneLoader;
        /// <summary>
        /// Scene name injected under a named binding, so it is resolved separately from any other
        /// string binding.
        /// </summary>
        [Inject(Id = "SimpleLudoExperienceEngine")]
        private string _SimpleLudoExperienceEngineSceneName;
        [Inject]
        private SimpleLudoGameServiceFactory _ServiceFactory;
        /// <summary>
        /// View-side driver; every animation, timer display and input request in this class goes
        /// through it.
        /// </summary>
        [Inject]
        private ISimpleLudoActuator _Actuator;

        /// <summary>
        /// Null until InitializeEnginesAndPlayerControllers gets a non-null service from the
        /// factory; methods that use it assume that has happened.
        /// </summary>
        private ISimpleLudoGameService _Service;

        /// <summary>
        /// First-stage timeout for a human dice roll. It starts as Disposable.Empty, so Dispose can
        /// be called before any timer exists.
        /// </summary>
        private IDisposable _BotRollOnTimeout = Disposable.Empty;
		/// <summary>
		/// Second-stage countdown started when the first stage expires with time still left;
		/// cancelled by a manual roll while auto-play is off.
		/// </summary>
		private IDisposable _BotRollOnTimeoutAutoPlayOff = Disposable.Empty;

        private PlayerSetupType _PlayerSetupType;
		/// <summary>
		/// Seat of the local player, compared in ManualDiceRoll and used when marking auto-play
		/// active.
		/// </summary>
		private int _MyPlayerId = 0;

		/// <summary>
		/// Grace time left after the first timeout. It is a field, not a local, so the timer
		/// callback reads whatever value the latest auto-timeout call wrote.
		/// </summary>
		private float waitingTime;

        /// <summary>
        /// Starts a roll for one seat. Non-interactive seats roll as a bot after botDelay.
        /// Interactive seats wait for a tap, and with enableAutoTimeoutMove they also arm a
        /// two-stage timeout. Example: totalTimeConst 15 and totalTime 10 give waitingTime 5. After
        /// 10 s a 5 s countdown is shown, then auto-play turns on and the bot rolls. With totalTime
        /// 15, waitingTime is 0 and the bot rolls as soon as the 15 s pass.
        /// </summary>
        private void RollDice(int playerId, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer,float totalTimeConst)
        {
            if (playerId == 0)
            {
                AnalyticsState.getInstance()._diceRollCounter++;
                AnalyticsState.getInstance()._moveBy = AnalyticsConstant.Values.MOVE_BY_PLAYER;
            }
            // The countdown is only drawn when auto-play is off; any previous timer for the seat
            // is disposed first so two do not overlap.
            if (showTimer && !LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            {
                _Actuator.DisposeTimer(playerId);
                _Actuator.ShowTimer(playerId, (int)totalTime, (int)totalTime);
            }
            if (enableInteraction)
            {
                Debug.Log("dice_unresponsive Controller:RollDice entry 2");
                if (enableAutoTimeoutMove) {
                    Debug.Log("bot move in :" + totalTime);
			        waitingTime = totalTimeConst - totalTime;
                    // Cancel any earlier first-stage timer before replacing it, so only one
                    // timeout per turn can fire.
                    _BotRollOnTimeout.Dispose();
                    _BotRollOnTimeout = Observable.Timer(TimeSpan.FromSeconds(totalTime))
                        .Subscribe(a =>
					    {
						    // Grace stage only when time remains and auto-play is still off;
						    // otherwise fall through to an immediate bot roll.
						    if (waitingTime > 0 && !LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
						    {
							    _Actuator.SetDiceIntractable();
							    _Actuator.DisposeTimer(playerId);
							    _Actuator.ShowTimer(playerId, (int)waitingTime, (int)waitingTime);
							    _Actuator.DisplayTimer();
							    _BotRollOnTimeoutAutoPlayOff.Dispose();
							    _BotRollOnTimeoutAutoPlayOff = Observable.Timer(TimeSpan.FromSeconds(waitingTime))
								    .Subscribe(b =>
								    {
									    NewGameResume.SetIsAutoPlayOn(true);
									    // The fallback bot roll uses manualDelay, not botDelay,
									    // because it replaces a human roll.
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
                // The tap handler is registered even when timers were armed; whichever comes
                // first, tap or timeout, sends the roll to the service.
                ManualDiceRoll(playerId);
            }
            else
            {
                BotDiceRoll(playerId, botDelay);
            }
        }

        /// <summary>
        /// Shows the roll request on the actuator with a no-op callback, then after delay seconds
        /// asks the service for the roll, so the board has time to show whose turn it is.
        /// </summary>
        private void BotDiceRoll(int playerId, float delay)
        {
            _Actuator.RequestDiceRoll(playerId, () => { });
            Observable.Timer(TimeSpan.FromSeconds(delay))
                .Subscribe(a =>
                {
                    if (playerId == 0)
                    {
                        AnalyticsState.getInstance()._rollBy = AnalyticsConstant.Values.AUTO_ROLL;
                    }
                    _Service.RequestDiceRoll(playerId);
                });
        }

        /// <summary>
        /// Waits for the actuator's tap callback. A tap by the local seat turns auto-play off. The
        /// first-stage timer is always cancelled, and the grace timer is cancelled only when the
        /// store reports auto-play off.
        /// </summary>
        private void ManualDiceRoll(int playerId)
        {
            _Actuator.RequestDiceRoll(playerId, () =>
            {
				if (playerId == _MyPlayerId){
				    NewGameResume.SetIsAutoPlayOn(false);
				}
                
                if (playerId == 0)
                {
                    AnalyticsState.getInstance()._rollBy = AnalyticsConstant.Values.REAL_PLAYER;
                }
                
                if (!LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
                {
                    _BotRollOnTimeoutAutoPlayOff.Dispose();
                }
                
                _BotRollOnTimeout.Dispose();
                _Service.RequestDiceRoll(playerId);
            });
        }

        #region IGameController
        /// <summary>
        /// Sets up the board for the chosen setup type. Hotseat types pass true as the third
        /// argument; online and computer types pass false. Only the online types get avatar, name,
        /// emoji and audio data. Any other value throws NotSupportedException.
        /// </summary>
        public void StartGame(PlayerSetupType pst, PlayerProfile[] playerProfiles, int[] activeCorners = null, List<string> ImageUrl = null,List<int> ImageURlSequence = null, List<string> PlayersName = null,int myServerPlayerId = 0)
        {
            // Any disconnection tint from a previous scene is hidden before the board is set up.
            DIsconnectionSceneTintActionDispatcher.DispatchHideTintOverlay();

            // Marks in persistent storage that the current mode has been played; modes other than
            // CLASSIC and SHORT set nothing.
            if(LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
            {
                PersistentDB.getInstance().Set(AnalyticsConstant.UserProperty.CLASSIC_PLAYED_STATUS, true, true);
            }
            else if(LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
            {
                PersistentDB.getInstance().Set(AnalyticsConstant.UserProperty.SHORT_PLAYED_STATUS, true, true);
            }

			// These forwarders read _Service when they are invoked, not when they are built, so
			// they work once the service exists.
			Action<int, EmojiState> sendEmoji = (playerID, emojiState) => { _Service.SendEmoji(playerID, emojiState); };
            Action<int, CallStatus> sendAudioStatus = (playerID, status) => { _Service.SendAudioStatus(playerID, status); };
            switch (pst)
            {
                case PlayerSetupType.HOTSEAT_2P:
                    _Actuator.SetupGame(2,playerProfiles, true);
                    break;
                case PlayerSetupType.HOTSEAT_3P:
                    _Actuator.SetupGame(3, playerProfiles, true);
                    break;
                case PlayerSetupType.HOTSEAT_4P:
					_Actuator.SetupGame(4, playerProfiles, true);
                    break;
                case PlayerSetupType.ONLINE_2P:
                    _Actuator.SetupGame(2, playerProfiles, false,null,sendEmoji,sendAudioStatus,ImageUrl, ImageURlSequence,PlayersName, myServerPlayerId);
                    break;
                case PlayerSetupType.ONLINE_3P:
                    // Only the 3-player online layout passes activeCorners; the 2- and 4-player
                    // layouts pass null.
                    _Actuator.SetupGame(3, playerProfiles, false, activeCorners, sendEmoji,sendAudioStatus, ImageUrl, ImageURlSequence,PlayersName, myServerPlayerId);
                    break;
                case PlayerSetupType.ONLINE_4P:
                    _Actuator.SetupGame(4, playerProfiles, false, null ,sendEmoji,sendAudioStatus,ImageUrl, ImageURlSequence,PlayersName,myServerPlayerId);
                    break;
                case PlayerSetupType.ONLINE_2Pv2P:
                    break;
                case PlayerSetupType.VS_COMPUTER_2P:
                    _Actuator.SetupGame(2, playerProfiles, false);
                    break;
                case PlayerSetupType.VS_COMPUTER_3P:
                    _Actuator.SetupGame(3, playerProfiles, false);
                    break;
                case PlayerSetupType.VS_COMPUTER_4P:
                    _Actuator.SetupGame(4, playerProfiles, false);
                    break;
                default: throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Offline restore: sets up the board with default arguments, then applies the saved state
        /// with keys read as client ids.
        /// </summary>
        public void RestoreGame(PlayerSetupType pst, Dictionary<string, object> gameState, PlayerProfile[] playerProfiles)
        {
            StartGame(pst, playerProfiles);
            RestoreOfflineGameState(gameState);
        }

        /// <summary>
        /// Applies a saved online state. Each key other than the three turn and game keys is split
        /// on '_': part 1 is a server player id mapped to a client seat, and part 2 is the field
        /// name. Example: "x_2_pegOffsets" with value [0, 5, 0, 12] sets pegs 0–3 of the seat
        /// mapped from server id 2 to those offsets.
        /// </summary>
        public void RestoreGameState(Dictionary<string, object> gameState, PlayerIDMapping _PlayerIDMapping)
        {
            int hasCutPeg = 0;
            // The first pass applies only hasCutPeg, and only in SHORT mode, so that flag is set
            // before any peg offsets whatever the dictionary order is.
            foreach (KeyValuePair<string, object> item in gameState)
            {
                if (item.Key != "CurrentTurnPlayer" && item.Key != "CurrentTurnPhase" && item.Key != "GameID")
                {
                    int clientID = _PlayerIDMapping.GetClientFromServerPlayerID(System.Convert.ToInt32(item.Key.Split('_')[1]));
                    if (item.Key.Split('_')[2] == "hasCutPeg")
                    {
						if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT) {
							hasCutPeg = System.Convert.ToInt32 (item.Value);
							_Actuator.setHasCutPegImmediately(clientID, hasCutPeg);
						}
                    }
                }
            }
            // The second pass applies peg offsets and dice history. List values must arrive as
            // List<object>, and each element is converted with Convert.ToInt32.
            foreach (KeyValuePair<string, object> item in gameState)
            {
                if (item.Key != "CurrentTurnPlayer" && item.Key != "CurrentTurnPhase" && item.Key != "GameID")
                {
                    int clientID = _PlayerIDMapping.GetClientFromServerPlayerID (System.Convert.ToInt32 (item.Key.Split ('_') [1]));
                    if (item.Key.Split ('_') [2] == "pegOffsets") {
                        int peg = 0;
                        // The peg number is the element's index in the saved list.
                        foreach (object offset in (item.Value as List<object>)) {
                            _Actuator.setPegOffsetImmediately (clientID, peg, System.Convert.ToInt32 (offset));
                            peg++;
                        }
                    }
                    if (item.Key.Split('_')[2] == "diceHistory")
                    {
                        List<int> diceHistory = new List<int>();
                        foreach (object dice in (item.Value as List<object>))
                        {
                            diceHistory.Add(System.Convert.ToInt32(dice));
                        }
                        _Actuator.SetDiceHistory(clientID, diceHistory);
                    }
                }
            }
        }

        /// <summary>
        /// Same two-pass restore as RestoreGameState, but part 1 of each key is used as the client
        /// seat directly, with no server-id mapping.
        /// </summary>
        public void RestoreOfflineGameState(Dictionary<string, object> gameState)
        {
            int hasCutPeg = 0;
            foreach (KeyValuePair<string, object> item in gameState)
            {
                if (item.Key != "CurrentTurnPlayer" && item.Key != "CurrentTurnPhase" && item.Key != "GameID")
                {
                    int clientID = System.Convert.ToInt32(item.Key.Split('_')[1]);
                    if (item.Key.Split('_')[2] == "hasCutPeg")
                    {
						if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT) {
							hasCutPeg = System.Convert.ToInt32 (item.Value);
							_Actuator.setHasCutPegImmediately (clientID, hasCutPeg);
						}
                    }
                }
            }
            foreach (KeyValuePair<string, object> item in gameState)
            {
                if (item.Key != "CurrentTurnPlayer" && item.Key != "CurrentTurnPhase" && item.Key != "GameID")
                {
                    int clientID = System.Convert.ToInt32(item.Key.Split('_')[1]);
                    if (item.Key.Split('_')[2] == "pegOffsets")
                    {
                        int peg = 0;
                        foreach (object offset in (item.Value as List<object>))
                        {
                            _Actuator.setPegOffsetImmediately(clientID, peg, System.Convert.ToInt32(offset));
                            peg++;
                        }
                    }
                    if (item.Key.Split('_')[2] == "diceHistory")
                    {
                        List<int> diceHistory = new List<int>();
                        foreach (object dice in (item.Value as List<object>))
                        {
                            diceHistory.Add(System.Convert.ToInt32(dice));
                        }
                        _Actuator.SetDiceHistory(clientID, diceHistory);
                    }
                }
            }
        }

        /// <summary>
        /// Service callback with a rolled value. It stores the history and animates the die. After
        /// the animation it updates analytics for seat 0, then either starts another roll with the
        /// same timing arguments or asks the service for legal moves.
        /// </summary>
        public void RollDiceForResult(int playerID, List<int> history, int result,
            bool rollAgain, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer,float totalTimeConst)
        {
            _Actuator.SetDiceHistory(playerID, history);
            _Actuator.RollDiceResult(playerID, result, () =>
            {
                if (playerID == 0)
                {
                    AnalyticsState.getInstance()._diceResult = result;
                    if (!AnalyticsState.getInstance()._didFirstDiceRoll)
                    {
                        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FIRST_DICE_ROLL);
                        AnalyticsState.getInstance()._didFirstDiceRoll = true;
                    }

                    // A 1 or a 6 counts as able to unlock a peg; until the first such roll, each
                    // other roll adds to the count of rolls before the first unlock.
                    if (result == 1 || result == 6)
                    {
                        AnalyticsState.getInstance()._isUnlockedTillYet = true;
                    }
                    else
                    {
                        if (!AnalyticsState.getInstance()._isUnlockedTillYet)
                        {
                            AnalyticsState.getInstance()._diceRollTillFirstUnlock++;
                        }
                    }
                }
                if (rollAgain)
                {
                    RollDice(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove,showTimer,totalTimeConst);
                }
                else
                {
                    _Service.GetCurrentMoves(playerID);
                }
            });
        }

        /// <summary>
        /// Shows another seat's roll result and history; nothing is chained after the animation.
        /// </summary>
        public void RollOtherDiceForresult(int playerID, List<int> history, int result,
            bool rollAgain, bool isBot, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove)
        {
            _Actuator.SetDiceHistory(playerID, history);
            _Actuator.RollDiceResult(playerID, result, () =>
            {

            });
        }

        /// <summary>
        /// Highlights the first seat, then starts its roll with the same timing rules as any later
        /// turn.
        /// </summary>
        public void StartFirstPlayerTurn(int playerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer,float totalTimeConst)
        {
            _Actuator.StartPlayerTurn(playerID);
            RollDice(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove,showTimer,totalTimeConst);
        }

        /// <summary>
        /// Clears the previous seat's dice history display before ending its turn, then starts the
        /// next seat's turn and roll. The turn counter only counts turns of seat 0.
        /// </summary>
        public void SwitchPlayerTurn(int nextPlayerID, int prevPlayerID
            , bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer,float totalTimeConst)
        {
            _Actuator.SetDiceHistory(prevPlayerID, new List<int>());
            _Actuator.EndPlayerTurn(prevPlayerID);
            _Actuator.StartPlayerTurn(nextPlayerID);
            RollDice(nextPlayerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove,showTimer,totalTimeConst);
            if (nextPlayerID == 0)
            {
                AnalyticsState.getInstance()._turnCounter++;
            }
            AnalyticsState.getInstance()._currentPlayerID = nextPlayerID;
        }

        /// <summary>
        /// Offers the legal moves to the player. Tuples are split into parallel lists; for example
        /// [(0,[3]), (2,[3,5])] gives pegNumbers [0,2] and moves [[3],[3,5]]. With
        /// enableAutoTimeoutMoves, a timer of timeLeft seconds turns on auto-play and asks the
        /// service to choose a move for the bot.
        /// </summary>
        public void SetCurrentMoves(int playerID, List<Tuple<int, List<int>>> pegMoves, bool sameOffsetForUnlockedPegs, bool allPegsLocked, float timeLeft,bool enableAutoTimeoutMoves,bool cantEnterHomeStretch)
        {
            List<int> pegNumbers = pegMoves.Select(pm => pm.Item1).ToList();
            List<List<int>> moves = pegMoves.Select(pm => pm.Item2).ToList();
            // Local handle so the selection callback below can cancel this turn's timeout; it
            // stays Disposable.Empty when no timeout is armed.
            IDisposable _TempDisposable = Disposable.Empty;
            if (enableAutoTimeoutMoves) {
                Debug.Log("get bot selected move in time:" + timeLeft);

                    _TempDisposable = Observable.Timer(TimeSpan.FromSeconds(timeLeft))
                        .Subscribe(a =>
			        {

                        NewGameResume.SetIsAutoPlayOn(true);
                        _Actuator.SetAutoPlayActive(playerID);
                        // Resets the actuator's selection handler for these pegs before the
                        // service picks the bot move.
                        _Actuator.ResetTokenSelectionCallback(playerID, pegNumbers, moves);
                        Debug.Log("get bot selected move:");
				        _Service.GetBotSelectedMove(playerID, pegMoves);

				       
					});
			}
			
            _Actuator.RequestPegSelection(playerID, pegNumbers, moves, sameOffsetForUnlockedPegs, allPegsLocked, (pegNumber, move) =>
            {
                // A human choice cancels the pending auto-move before the move is sent, so the
                // move is not applied twice.
                _TempDisposable.Dispose();
                _Service.ApplyMove(playerID, pegNumber, move);
			});
            
           
        }

        /// <summary>
        /// Animates a move. After the walk animation it plays all captures at once, waits for every
        /// capture to finish, updates scores and analytics, then either rolls again or asks the
        /// service for moves.
        /// </summary>
        public void MovePeg(int playerID, int pegNumber, int steps, List<int> diceHistory, List<Tuple<int, int>> cutPegs,
            bool rollDiceAgain, bool enteredHomeOffset, bool enteredSafeCell,bool leftSafeCell
            , bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer,float totalTimeConst)
        {
            Debug.Log("Moving peg " + pegNumber + " of player " + playerID + " : cutPegs.Count = " + cutPegs.Count);
            if (cutPegs.Count > 0)
            {
                int idx = 0;
                cutPegs.ForEach(t =>
                {
                    Debug.Log("cutPegs[" + idx + "] = " + t.Item1 + "," + t.Item2);
                    idx++;
                });
            }

            if (!AnalyticsState.getInstance()._didMove && playerID == 0)
            {
                AnalyticsState.getInstance()._didMove = true;
            }
            
            _Actuator.SetDiceHistory(playerID, diceHistory);
            _Actuator.MovePeg(playerID, pegNumber, steps, enteredHomeOffset, enteredSafeCell, leftSafeCell, () =>
            {
                // Completing this subject starts every capture animation prepared below at the
                // same moment.
                Subject<Unit> ShowCutPegTrigger = new Subject<Unit>();
                List<IObservable<Unit>> cutChain = PreparePegCutters(playerID, pegNumber, cutPegs, ShowCutPegTrigger);

                // WhenAll is subscribed before the trigger completes, so it sees every capture
                // finish. The follow-up runs only after the last capture callback completes its
                // subject.
                Observable.WhenAll(cutChain)
                    .DoOnCompleted(() =>
                    {
                        if (enteredHomeOffset)
                        {
                            // Reaching home adds one to the mover's score, for any seat.
                            AnalyticsState.getInstance()._scores[playerID]++;
                        }

                        if (playerID == 0)
                        {
                            AnalyticsState.getInstance()._lastAction = AnalyticsConstant.UserActions.MOVE;
                            if (enteredHomeOffset)
                            {
                                AnalyticsState.getInstance()._lastAction = AnalyticsConstant.UserActions.HOME;
                            }
                        }
                      
                        // The mover's analytics state is updated once all captures have finished.
                        AnalyticsState.getInstance()._playerState[playerID].Move(pegNumber, steps, didEnterHomeStretch => { });
                        
                        if (rollDiceAgain)
                        {
                            RollDice(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove,showTimer,totalTimeConst);
                        }
                        else
                        {
                            _Service.GetCurrentMoves(playerID);
                        }
                    }).Subscribe();

                // Completing the trigger starts the captures.
                ShowCutPegTrigger.OnCompleted();
            });
        }

        /// <summary>
        /// Builds one completion subject per captured peg. Each subscribes to the shared trigger,
        /// and when the trigger completes it plays the capture. otherPlayerID and otherPlayerNumber
        /// are the capturing seat and peg; each tuple holds the captured seat and peg. The caller
        /// waits on the returned list to know all captures are done.
        /// </summary>
        private List<IObservable<Unit>> PreparePegCutters(int otherPlayerID, int otherPlayerNumber, List<Tuple<int, int>> cutPegs, IObservable<Unit> trigger)
        {
            List<IObservable<Unit>> pegCutChain = new List<IObservable<Unit>>();

            for (int i = 0; i < cutPegs.Count; i++)
            {
                // the i-th peg to cut
                int playerID = cutPegs[i].Item1;
                // Copied into loop locals so each closure keeps its own seat and peg rather than
                // the loop index.
                int pegNumber = cutPegs[i].Item2;

                Subject<Unit> ShowCutTrigger = new Subject<Unit>();
                trigger
                    .DoOnCompleted(() =>
                    {
                        _Actuator.CutPeg(playerID, pegNumber, otherPlayerID, otherPlayerNumber,
                        () =>
                        {
                            // In SHORT mode, a capture marks the capturing seat's home stretch as
                            // open in analytics, once.
                            if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT
                                && !AnalyticsState.getInstance()._didDeclareHomeStretchOpen[otherPlayerID])
                            {
                                AnalyticsState.getInstance()._didDeclareHomeStretchOpen[otherPlayerID] = true;
                            }

                            // Analytics update
                            if (otherPlayerID == 0) // I cut someone
                            {
                                AnalyticsState.getInstance()._cutsDone++;
                                AnalyticsState.getInstance()._lastAction = AnalyticsConstant.UserActions.CUT;
                            }
                            else if (playerID == 0) // I was cut
                            {
                                AnalyticsState.getInstance()._cutsTaken++;
                                AnalyticsState.getInstance()._cutBy = AnalyticsConstant.Values.CUT_BY_PLAYER;
                            }
                            // The captured peg's analytics state is updated for every capture,
                            // whichever seat is involved.
                            AnalyticsState.getInstance()._playerState[playerID].Cut(pegNumber, false);
                            // Finish this chain
                            ShowCutTrigger.OnCompleted();
                        });
                    }).Subscribe();

                // The caller waits on this subject; it completes only after the capture animation
                // callback runs.
                pegCutChain.Add(ShowCutTrigger);
            }

            return pegCutChain;
        }

        /// <summary>
        /// Animates a peg leaving its corner. If unLockWithSix is true the same seat rolls again,
        /// otherwise the service is asked for the next moves.
        /// </summary>
        public void UnlockPeg(int playerID, int pegNumber, List<int> diceHistory, bool unLockWithSix,
             bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
        {
            _Actuator.SetDiceHistory(playerID, diceHistory);
            _Actuator.UnlockPeg(playerID, pegNumber, () =>
            {
                AnalyticsState.getInstance()._playerState[playerID].Unlock(pegNumber);
                if (playerID == 0)
                {
                    AnalyticsState.getInstance()._lastAction = AnalyticsConstant.UserActions.OUT_OF_CORNER;
                }
                if (unLockWithSix)
                {
                    RollDice(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove,showTimer, totalTimeConst);
                }
                else
                {
                    _Service.GetCurrentMoves(playerID);
                }
            });
        }

        /// <summary>
        /// Passes the audio chat session data straight to the actuator.
        /// </summary>
        public void StartAudioChat(List<String> ALLMMID,PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatus, bool isAnyRealPlayerExceptMe)
        {
            _Actuator.StartAudioChat(ALLMMID, playerIDMapping, PlayerStatus, isAnyRealPlayerExceptMe);
        }

        public void StartAudioChatForRematch(List<String> AllMMID, PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatusMap, bool isAnyRealPlayerExceptMe)
        {
            _Actuator.StartAudioChatForRematch(AllMMID, playerIDMapping, PlayerStatusMap, isAnyRealPlayerExceptMe);
        }

        public void SetPlayerProfiles(List<String> url, List<int>ImageURlSequence, List<string> PlayersName)
        {
            _Actuator.SetImageURL(url, ImageURlSequence,PlayersName);
        }

        /// <summary>
        /// Applies the bot's choice using the first step value in the tuple's list; a list with no
        /// elements would throw.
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
        #endregion

        #region IGameController
        /// <summary>
        /// Must be called before InitializeEnginesAndPlayerControllers, which creates the service
        /// from this value.
        /// </summary>
        public void SetPlayerSetupType(PlayerSetupType pst)
        {
            _PlayerSetupType = pst;
        }

        /// <summary>
        /// Creates the service and registers this controller as its delegate, then calls onComplete
        /// after 10 Update frames. If the factory returns null, onComplete is never called and
        /// _Service stays unset.
        /// </summary>
        public void InitializeEnginesAndPlayerControllers(Action onComplete)
        {
            var service = _ServiceFactory.Create(_PlayerSetupType);
            if (service != null)
            {
                _Service = service;
                _Service.SetDelegate(this);
                Observable.TimerFrame(10, FrameCountType.Update).DoOnCompleted(onComplete).Subscribe();
            }
        }

        /// <summary>
        /// Turns auto-play on in the view for the local seat if needed, then either rebuilds the
        /// game from the resume file or creates a new one with the room code.
        /// </summary>
        public void PrepareToShow(Action<bool, string> onPrepared, string roomCode)
        {
			if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn) {
				_Actuator.SetAutoPlayActive (_MyPlayerId);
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
        /// Always rebuilds from the given file, whatever the resume flag says.
        /// </summary>
        public void PrepareToShow(String restoreFilePath, Action<bool, string> onPrepared)
        {
			if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn) {
				_Actuator.SetAutoPlayActive (_MyPlayerId);
            }
			_Service.CreateGameFromFile (restoreFilePath, _PlayerSetupType ,onPrepared);
        }

        /// <summary>
        /// onControl is always called with true, and only after the service reports the game has
        /// begun.
        /// </summary>
        public void TakeControl(Action<bool> onControl)
        {
            _Service.BeginGame(() => { onControl(true); });
        }

        public void RestoreControl(String restoreFilePath) 
        {
            _Service.RestoreLoadedGame(restoreFilePath);
        }

        public void StartPrivateGame()
        {
            _Service.StartPrivateGame();
        }

        /// <summary>
        /// Switches the local seat to auto-play before the service replaces the player.
        /// </summary>
        public void ReplacePlayer()
        {
			NewGameResume.SetIsAutoPlayOn (true);
			_Actuator.SetAutoPlayActive (_MyPlayerId);
			_Service.ReplacePlayer();
        }

        /// <summary>
        /// Records win or loss for seat 0 only; any other winner counts as a loss. The first
        /// completed game also sends a first-session event and sets a stored flag so later games
        /// send only GAME_COMPLETED.
        /// </summary>
        public void GameWon(int playerID)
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

            /* FTUE 2019 */
            bool isGameComplete = PersistentDB.getInstance().Get<bool>(ConfigSettings.FTUE_GAME_COMPLETE, false, true);
            if (!isGameComplete)
            {
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FIRST_SESSION_MATCH_COMPLETE); 
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_COMPLETED);
                PersistentDB.getInstance().Set(ConfigSettings.FTUE_GAME_COMPLETE, true, true);
            }
            else
            {
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_COMPLETED);
            }
            /* FTUE 2019 */

            _Actuator.ShowGameWon(playerID);
        }

        /// <summary>
        /// Cancels both roll timeout stages and disposes the timers of seats 0 to 3.
        /// </summary>
        public void DisposeAutoMoveObservable()
        {

            _BotRollOnTimeout.Dispose();
            _BotRollOnTimeoutAutoPlayOff.Dispose();
		    for (int i = 0; i < 4; i++) {
			    _Actuator.DisposeTimer (i);
		    }
        }

        /// <summary>
        /// With no service, logs a null error instead of throwing.
        /// </summary>
        public void CloseConnection()
        {
            if(_Service != null)
            {
                _Service.CloseConnection();
            }
            else
            {
                LudoLogger.LogNullException("SimpleLudoGameController", "CloseConnection", "Service");
            }
        }

        /// <summary>
        /// Passed straight to the actuator.
        /// </summary>
        public void DestroyActivePlayerVFX()
        {
            _Actuator.DestroyActivePlayerVFX();
        }

        #endregion
    }
}
