/*
 * Declares a match controller's steps: set the setup type, initialize engines and player
 * controllers, prepare from a room code or a file, take or restore control, and close the
 * connection. Both PrepareToShow overloads report back a bool and a string.
 */
using System;
using EE;
using UnityEngine;
using UniRx;

public interface IGameController {
    void SetPlayerSetupType (PlayerSetupType pst);
    void InitializeEnginesAndPlayerControllers (Action onComplete);
    void PrepareToShow (Action<bool, string> onPrepared, string roomCode);
    void PrepareToShow (string filePath, Action<bool, string> onPrepared);
    void TakeControl (Action<bool> onControl);
    void RestoreControl (string restoreFilePath);
    void StartPrivateGame ();
    void DisposeAutoMoveObservable();
    void CloseConnection();
    void DestroyActivePlayerVFX();

    void ReplacePlayer ();
}
