/*
 * Sends rematch requests to the server and turns the server's rematch messages into calls on a
 * delegate. Register must run first: it subscribes handlers for status, game-won and accepted
 * messages on the injected dispatcher and stores the PlayerIDMapping instance that the status
 * handler reads. SetDelegate must also be called before messages arrive, because every handler
 * calls the delegate directly. Status reports cover only client players 0 and 1.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Zenject;

public class RematchGameService:IRematchGameService
{
    [Inject]
    private WebsocketMessageDispatcher _dispatcher;
    private IRematchCommonGameServiceDelegate _delegate;
    private PlayerIDMapping _playerIDMapping;

    /// <summary>
    /// Uses the mapping passed in, not the field Register stores; the payload holds just the
    /// sender's server player id, translated from the client id.
    /// </summary>
    public void SendRematchRequest(int _myPlayerId,PlayerIDMapping _playerIDMapping)
    {
        Debug.LogError("+++++++++message sent to server for rematch+++++++++++++");
        _playerIDMapping.ShowMapping();
        var payload = new Dictionary<string, object>();
        payload[C.KEY_SERVER_PLAYER_ID] = _playerIDMapping.GetServerFromClientPlayerID(_myPlayerId);
        _dispatcher.SendGamePayload(C.TYPE_REMATCH_REQUEST, payload);

    }

    public void Register()
    {
        _dispatcher.AddGameMessageSubscriberForRematch(C.TYPE_REMATCH_STATUS, onReceiveRematchStatus);
        _dispatcher.AddGameMessageSubscriberForRematch(C.TYPE_GAME_WON, onReceiveGameWon);
        _dispatcher.AddGameMessageSubscriberForRematch(C.TYPE_REMATCH_ACCEPTED, onRematchAccepted);
        _playerIDMapping = PlayerIDMapping.GetInstance();
    }

    /// <summary>
    /// Has the same effect as CloseConnection: both only close the dispatcher's connection.
    /// </summary>
    public void CleanUpRematch()
    {
        _dispatcher.CloseConnection();
    }

    public void CloseConnection()
    {
        _dispatcher.CloseConnection();
    }
    
    public void SetDelegate(IRematchCommonGameServiceDelegate d)
    {
        _delegate = d;
    }

    /// <summary>
    /// Maps client players 0 and 1 to server ids, then to the server's keys, and reads each state
    /// from the rematch_status map; the scene is always Rematch_Progress. Example: if client 0 maps
    /// to server 1, player 1's state comes from the SERVER_PLAYER_2_KEY entry.
    /// </summary>
    private void onReceiveRematchStatus(Dictionary<string, object> payload)
    {
        Dictionary<string ,object> statuses = payload["rematch_status"] as Dictionary<string, object>;

        int serverReceivedPlayerID1 = _playerIDMapping.GetServerFromClientPlayerID(0);
        int serverReceivedPlayerID2 = _playerIDMapping.GetServerFromClientPlayerID(1);

        string player1Key = GetKeyForPlayerId(serverReceivedPlayerID1);
        string player2Key = GetKeyForPlayerId(serverReceivedPlayerID2);
        string player1_rematchStatus = Convert.ToString(statuses[player1Key]);
        string player2_rematchStatus = Convert.ToString(statuses[player2Key]);

        RematchStatesForPlayer player_1 = GetEnumForString(player1_rematchStatus);
        RematchStatesForPlayer player_2 = GetEnumForString(player2_rematchStatus);
        RematchStatesForScene scene = RematchStatesForScene.Rematch_Progress;

        RematchSceneInfoHolder infoHolder = new RematchSceneInfoHolder(scene, player_1, player_2);
        _delegate.OnRematchStatusUpdate (infoHolder);
       
       
    }

    /// <summary>
    /// Exact, case-sensitive match; any other value, such as "REMATCH_ACCEPTED", becomes
    /// REMATCH_REJECTED.
    /// </summary>
    RematchStatesForPlayer GetEnumForString(string val)
    {

        if (val == "REMATCH_REQUESTED")
        {
            return RematchStatesForPlayer.REMATCH_REQUESTED;
        }
        if (val == "REMATCH_WAITING")
        {
            return RematchStatesForPlayer.REMATCH_WAITING;
        }
        if (val == "REMATCH_NONE")
        {
            return RematchStatesForPlayer.REMATCH_NONE;
        }
             
        return RematchStatesForPlayer.REMATCH_REJECTED;
    }

    private void onReceiveGameWon(Dictionary<string, object> payload)
    {
        _delegate.SetUpRematch();
    }

    private void onRematchAccepted(Dictionary<string, object> payload)
    {
        _delegate.OnRematchAccepted();
    }

    /// <summary>
    /// Server id 0 gives the player-1 key and 1 gives the player-2 key; any other id returns null.
    /// </summary>
    string GetKeyForPlayerId(int key)
    {
        if(key == 0)
        {
            return C.Rematch.SERVER_PLAYER_1_KEY;
        }

        if(key == 1)
        {
            return C.Rematch.SERVER_PLAYER_2_KEY;
        }

        return null;
    }
}
