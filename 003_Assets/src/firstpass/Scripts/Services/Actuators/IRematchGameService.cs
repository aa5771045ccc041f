/*
 * Declares the rematch service: set its delegate, send a request with the player mapping,
 * register, clean up and close.
 */
using UnityEngine;

public interface IRematchGameService {
    void SetDelegate (IRematchCommonGameServiceDelegate d);
    void SendRematchRequest (int myPlayerID, PlayerIDMapping playerIDMapping);
    void Register ();
    void CleanUpRematch ();

    void CloseConnection ();
}
