using System;
using System.Collections.Generic;
using EE;
using UniRx;
using Zenject;

/// <summary>
/// Short Ludo at a private table. The private-table client SimpleLudoPrivateGameService already plays
/// SHORT_LUDO_v1 when Short is the current mode; this service runs it and hands its callbacks
/// to the Short Ludo controller.
/// </summary>
public class ShortLudoPrivateGameService : IShortLudoGameService
{
    [Inject]
    private DiContainer _Container;
    private SimpleLudoPrivateGameService _Service;

    private SimpleLudoPrivateGameService Service
    {
        get
        {
            if (_Service == null)
            {
                _Service = _Container.Instantiate<SimpleLudoPrivateGameService>();
            }
            return _Service;
        }
    }

    public void SetDelegate(IShortLudoGameServiceDelegate d)
    {
        Service.SetDelegate(new ShortDelegate(d));
    }

    public void CreateGame(PlayerSetupType pst, Action<bool, string> onCreate, string roomCode, bool fromFile)
    {
        Service.CreateGame(pst, onCreate, roomCode, fromFile);
    }

    public void CreateGameFromFile(string filePath, PlayerSetupType pst, Action<bool, string> onCreate)
    {
        LudoLogger.ImplementationMissingException("ShortLudoPrivateGameService", "CreateGameFromFile");
    }

    public void RestoreLoadedGame(string restoreFilePath)
    {
        LudoLogger.ImplementationMissingException("ShortLudoPrivateGameService", "RestoreLoadedGame");
    }

    public void BeginGame(Action onBegin)
    {
        Service.BeginGame(onBegin);
    }

    public void StartPrivateGame()
    {
        Service.StartPrivateGame();
    }

    public void ReplacePlayer()
    {
        Service.ReplacePlayer();
    }

    public void RequestDiceRoll(int playerID)
    {
        Service.RequestDiceRoll(playerID);
    }

    public void GetCurrentMoves(int playerID)
    {
        Service.GetCurrentMoves(playerID);
    }

    public void ApplyMove(int playerID, int pegNumber, int move)
    {
        Service.ApplyMove(playerID, pegNumber, move);
    }

    public void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves)
    {
        Service.GetBotSelectedMove(playerID, moves);
    }

    public void SendEmoji(int playerID, EmojiState emoji)
    {
        Service.SendEmoji(playerID, emoji);
    }

    public void SendAudioStatus(int playerID, CallStatus status)
    {
        Service.SendAudioStatus(playerID, status);
    }

    public void CloseConnection()
    {
        Service.CloseConnection();
    }

    // Passes the private-table callbacks on to the Short Ludo controller; the two delegates differ only in StartGame.
    private class ShortDelegate : ISimpleLudoGameServiceDelegate
    {
        private IShortLudoGameServiceDelegate _Delegate;

        public ShortDelegate(IShortLudoGameServiceDelegate d)
        {
            _Delegate = d;
        }

        public void StartGame(PlayerSetupType pst, PlayerProfile[] playerProfiles, int[] activeCorners = null, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null, int myServerPlayerId = 0)
        {
            _Delegate.StartGame(pst, playerProfiles, activeCorners, ImageUrl, ImageURlSequence, PlayersName);
        }

        public void RestoreGame(PlayerSetupType pst, Dictionary<string, object> gameState, PlayerProfile[] playerProfiles)
        {
            _Delegate.RestoreGame(pst, gameState, playerProfiles);
        }

        public void StartFirstPlayerTurn(int playerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
        {
            _Delegate.StartFirstPlayerTurn(playerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);
        }

        public void SwitchPlayerTurn(int nextPlayerID, int prevPlayerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
        {
            _Delegate.SwitchPlayerTurn(nextPlayerID, prevPlayerID, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);
        }

        public void RollDiceForResult(int playerID, List<int> history, int result, bool rollAgain, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
        {
            _Delegate.RollDiceForResult(playerID, history, result, rollAgain, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);
        }

        public void SetCurrentMoves(int playerID, List<Tuple<int, List<int>>> pegMoves, bool sameOffsetForPegs, bool allPegsLocked, float timeLeft, bool enableAutoTimeoutMove, bool cantEnterHomeStretch)
        {
            _Delegate.SetCurrentMoves(playerID, pegMoves, sameOffsetForPegs, allPegsLocked, timeLeft, enableAutoTimeoutMove, cantEnterHomeStretch);
        }

        public void GameWon(int playerID)
        {
            _Delegate.GameWon(playerID);
        }

        public void MovePeg(int playerID, int pegNumber, int steps, List<int> diceHistory, List<Tuple<int, int>> cutPegs, bool rollDiceAgain, bool enteredHomeOffset, bool enteredsafeCell, bool leftSafeCell, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
        {
            _Delegate.MovePeg(playerID, pegNumber, steps, diceHistory, cutPegs, rollDiceAgain, enteredHomeOffset, enteredsafeCell, leftSafeCell, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);
        }

        public void UnlockPeg(int playerID, int pegNumber, List<int> diceHistory, bool unlockWithSix, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
        {
            _Delegate.UnlockPeg(playerID, pegNumber, diceHistory, unlockWithSix, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer, totalTimeConst);
        }

        public void ApplyBotMove(int playerId, Tuple<int, List<int>> pegMoves)
        {
            _Delegate.ApplyBotMove(playerId, pegMoves);
        }

        public void RollOtherDiceForresult(int playerID, List<int> history, int result, bool rollAgain, bool isBot, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove)
        {
            _Delegate.RollOtherDiceForresult(playerID, history, result, rollAgain, isBot, enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove);
        }

        public void ShowEmoji(int playerID, EmojiState emoji)
        {
            _Delegate.ShowEmoji(playerID, emoji);
        }

        public void UpdateAudioStatus(int playerID, CallStatus status)
        {
            _Delegate.UpdateAudioStatus(playerID, status);
        }

        public void RestoreControl(string restoreFilePath)
        {
            _Delegate.RestoreControl(restoreFilePath);
        }

        public void RestoreGameState(Dictionary<string, object> gameState, PlayerIDMapping _PlayerIDMapping)
        {
            _Delegate.RestoreGameState(gameState, _PlayerIDMapping);
        }

        public void StartAudioChat(List<string> AllMMID, PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatus, bool isAnyRealPlayerExceptMe)
        {
            _Delegate.StartAudioChat(AllMMID, playerIDMapping, PlayerStatus, isAnyRealPlayerExceptMe);
        }

        public void StartAudioChatForRematch(List<string> AllMMID, PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatusMap, bool isAnyRealPlayerExceptMe)
        {
            _Delegate.StartAudioChatForRematch(AllMMID, playerIDMapping, PlayerStatusMap, isAnyRealPlayerExceptMe);
        }

        public void SetPlayerProfiles(List<string> ImageUrl, List<int> ImageURlSequence, List<string> PlayersName)
        {
            _Delegate.SetPlayerProfiles(ImageUrl, ImageURlSequence, PlayersName);
        }
    }
}
