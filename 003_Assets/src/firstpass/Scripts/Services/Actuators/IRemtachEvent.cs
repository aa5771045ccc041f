/*
 * Generic sender that holds IRematchParticipant<T> recipients and sends them an id with a T.
 */
using UnityEngine;

public interface IRemtachEvent<T> {
    void AddEventRecepient (IRematchParticipant<T> p);
    void SendEvent (int id, T t);
}
