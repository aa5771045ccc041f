/*
 * Keeps a list of player-state recipients, and SendEvent calls UpdateState on each one in the
 * order it was added. A recipient added twice is notified twice, and an empty list sends nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class RematchParticipantEventForPlayer : IRemtachEvent<RematchStatesForPlayer>
{
    private List<IRematchParticipant<RematchStatesForPlayer>> list =
        new List<IRematchParticipant<RematchStatesForPlayer>>();

    public void AddEventRecepient(IRematchParticipant<RematchStatesForPlayer> p)
    {
        list.Add(p);
    }

    public void SendEvent(int id, RematchStatesForPlayer t)
    {
        foreach (IRematchParticipant<RematchStatesForPlayer> participant in list)
        {
            participant.UpdateState(id, t);
        }
    }
}
