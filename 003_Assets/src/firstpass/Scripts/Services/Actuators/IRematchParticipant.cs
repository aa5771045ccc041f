/*
 * Generic receiver that takes an int id together with a value of type T.
 */
using UnityEngine;

public interface IRematchParticipant<T> {
    void UpdateState (int id, T t);
}
