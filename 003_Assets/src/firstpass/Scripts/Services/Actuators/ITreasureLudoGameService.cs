/*
 * Declares the requests the treasure Ludo service accepts, with RequestPickChest where the cricket
 * service has a free-hit call. Results return through the ITreasureLudoGameServiceDelegate given
 * to SetDelegate, and there is no SendAudioStatus in this contract.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public interface ITreasureLudoGameService {
    void SetDelegate (ITreasureLudoGameServiceDelegate d);
    void CreateGame (PlayerSetupType pst, Action<bool, string> onCreate, string roomCode, bool fromFile);
    void CreateGameFromFile (string filePath, PlayerSetupType pst, Action<bool, string> onCreate);
    void BeginGame (Action onBegin);
    void StartPrivateGame ();
    void RequestDiceRoll (int playerID);

    void ReplacePlayer ();
    void GetCurrentMoves (int playerID);
    void ApplyMove (int playerID, int pegNumber, int move);
    void RestoreLoadedGame (string restoreFilePath);
    void GetBotSelectedMove (int playerID, List<Tuple<int, List<int>>> moves);

    /// <summary>
    /// Takes the same playerID, rollDiceAgain and result arguments as the cricket RequestFreeHit.
    /// </summary>
    void RequestPickChest (int playerID, bool rollDiceAgain, int result);

    void SendEmoji (int playerID, EmojiState emoji);
    void CloseConnection ();
}
