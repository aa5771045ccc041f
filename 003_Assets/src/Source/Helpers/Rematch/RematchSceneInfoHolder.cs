/*
 * Holds one scene state and the two player states, fixed when the constructor runs and read back
 * only through the getters. default(RematchSceneInfoHolder) holds each enum's zero value.
 */
using UnityEngine;

public struct RematchSceneInfoHolder
{
    private RematchStatesForScene sceneState;
    private RematchStatesForPlayer player1State, player2State;

    public RematchSceneInfoHolder(RematchStatesForScene _sceneState, RematchStatesForPlayer _player1State, RematchStatesForPlayer _player2State)
    {
        this.sceneState = _sceneState;
        this.player1State = _player1State;
        this.player2State = _player2State;
    }

    public RematchStatesForScene GetSceneState()
    {
        return sceneState;
    }

    public RematchStatesForPlayer GetPlayer1State()
    {
        return player1State;
    }

    public RematchStatesForPlayer GetPlayer2State()
    {
        return player2State;
    }
}
