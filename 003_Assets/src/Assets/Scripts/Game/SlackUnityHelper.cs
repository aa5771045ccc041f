/*
 * Static helper whose single method takes a dictionary and returns without acting.
 */
using System.Collections.Generic;
using UnityEngine;


public static class SlackUnityHelper {

    public static void SendMessageToSlack(Dictionary<string, object> linkData) {
    }
}
