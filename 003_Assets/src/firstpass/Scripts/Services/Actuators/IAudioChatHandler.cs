/*
 * Declares what a voice chat handler offers: two UniRx Subject<CallEvent> streams, one for the
 * local user and one for the others, plus calls to begin, join, poll, mute and end a call. A
 * Subject is both observer and observable, so holders of these streams can subscribe to them and
 * also push events into them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public interface IAudioChatHandler {
    Subject<CallEvent> GetSelfUserCallEventObserver();
    Subject<CallEvent> GetOtherUserCallEventObserver();
    bool IsChatEnabled();
    void SetMute(bool state);
    void SetMuteWithoutEvent(bool state);
    void BeginCall(PlayerIDMapping _playerIDMapping, Dictionary<int, int> PlayerStatus, Action<int> onComplete);
    void BeginCallForRematch(PlayerIDMapping _playerIDMapping, Dictionary<int, int> PlayerStatus, Action<int> onComplete);
    void JoinChannel();
    void Poll();
    void EndCall();
    void StartAudioChatStatusConstantUpdater(Action actionOnConstantUpdate);
    void StopAudioChatStatusConstantUpdater ();
    void ForceLeaveChannel();
    void EvaluateChannelAndOptimise(CallEvent peerCallEvent, PlayerIDMapping _playerIDMapping);
    void StopEvaluationAndOptimization();
}
