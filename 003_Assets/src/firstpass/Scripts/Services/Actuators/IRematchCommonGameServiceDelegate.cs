/*
 * Declares the callbacks a rematch service makes: status updates, setup and acceptance.
 */
using UnityEngine;

public interface IRematchCommonGameServiceDelegate {
    void OnRematchStatusUpdate (RematchSceneInfoHolder info);
    void SetUpRematch ();
    void OnRematchAccepted ();
}
