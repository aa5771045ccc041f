/*
 * Declares the rematch view calls; SetUpRematch hands back an int and a PlayerIDMapping.
 */
using System;
using UnityEngine;

public interface IRematchActuator {
    void OnRematchStatusUpdate (RematchSceneInfoHolder info);
    void SetUpRematch (Action<int, PlayerIDMapping> action);
    void CleanUpOnRematch (Action d);
    void CloseConnection (Action d);
}
