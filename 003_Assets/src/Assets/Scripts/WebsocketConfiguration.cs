/*
 * Supplies a single fixed secure WebSocket address through one static method.
 */
using UnityEngine;

public static class WebsocketConfiguration
{
    public static string getEndpoint()
    {
        return "wss://newapi.gamehost.example/lobby/chat";
    }
}
