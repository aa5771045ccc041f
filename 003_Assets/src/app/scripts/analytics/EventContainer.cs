/*
 * Holds an event name and its payload dictionary, both set in the constructor, for
 * LPAnalytics.LogEvent.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventContainer
{
    public EventContainer( string name, Dictionary<string, object> payloadProps )
    {
        payload = payloadProps;
        eventname = name;
    }

    public Dictionary<string, object> payload { get; }
    public string eventname { get; }
}
