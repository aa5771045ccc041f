/*
 * Declares the requests the simple Ludo service accepts, from game creation through dice, moves,
 * bot move selection, emojis and audio status. Answers return through the
 * ISimpleLudoGameServiceDelegate given to SetDelegate, and the members match
 * IShortLudoGameService.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public interface ISimpleLudoGameService {
    void SetDelegate (ISimpleLudoGameServiceDelegate d);
    void CreateGame (PlayerSetupType pst, Action<bool, string> onCreate, string roomCode, bool fromFile);
    void CreateGameFromFile (string filePath, PlayerSetupType pst, Action<bool, string> onCreate);
    void BeginGame (Action onBegin);
    void StartPrivateGame ();
    void ReplacePlayer ();
    void RequestDiceRoll (int playerID);
    void GetCurrentMoves (int playerID);
    void ApplyMove (int playerID, int pegNumber, int move);
    void RestoreLoadedGame (string restoreFilePath);
    void GetBotSelectedMove (int playerID, List<Tuple<int, List<int>>> moves);

    void SendEmoji (int playerID, EmojiState emoji);

    void SendAudioStatus (int playerID, CallStatus status);
    void CloseConnection();

}
