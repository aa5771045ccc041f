/*
 * Sends scene states the same way as the player event. Every added recipient gets UpdateState with
 * the id and state, in insertion order, with no duplicate check.
 */
using System.Collections.Generic;
using UnityEngine;

public class RematchParticipantEventForScene : IRemtachEvent<RematchStatesForScene>
{
    private List<IRematchParticipant<RematchStatesForScene>> list =
        new List<IRematchParticipant<RematchStatesForScene>>();

    public void AddEventRecepient(IRematchParticipant<RematchStatesForScene> p)
    {
        list.Add(p);
    }

    public void SendEvent(int id, RematchStatesForScene t)
    {
        foreach (IRematchParticipant<RematchStatesForScene> participant in list)
        {
            participant.UpdateState(id, t);
        }
    }
}
