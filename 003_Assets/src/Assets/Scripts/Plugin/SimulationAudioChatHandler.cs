using System;
using System.Collections.Generic;
using TeldaLio;
using UnityEngine;
using Random = System.Random;

#if ENABLE_AGORA_PLUGIN
using agora_gaming_rtc;
#else
#if PLATFORM_ANDROID
using io.agora.rtc;
#elif PLATFORM_IOS
using agora_gaming_rtc;

#endif

#endif
using UniRx;

public class EmptyAudioChatHandler : IAudioChatHandler
{
    public Subject<CallEvent> UserCallEvent;
    public Subject<CallEvent> SelfUserCallEvent;

    public void EndCall()
    {
    }

    public bool IsChatEnabled()
    {
        return true;
    }

    public void BeginCall(PlayerIDMapping _playerIDMapping,
        Dictionary<int, int> PlayerStatus,
        Action<int> onComplete
    )
    {
        UserCallEvent = new Subject<CallEvent>();
        SelfUserCallEvent = new Subject<CallEvent>();
        Debug.Log("Hiding audio chat as it is emptyaudiochathandler");
        AudioChatController.GetInstance().HideAllItems();
    }

    public void BeginCallForRematch(PlayerIDMapping _playerIDMapping, Dictionary<int, int> PlayerStatus, Action<int> onComplete)
    {
        Debug.Log("BeginCallForRematch is called");
    }

    public void SetMute(bool state)
    {
    }

    public void SetMuteWithoutEvent(bool state)
    {
    }

    public void Poll()
    {
    }

    public Subject<CallEvent> GetOtherUserCallEventObserver()
    {
        return UserCallEvent;
    }

    public Subject<CallEvent> GetSelfUserCallEventObserver()
    {
        return SelfUserCallEvent;
    }

    public void JoinChannel()
    {
    }

    public void StartAudioChatStatusConstantUpdater(Action actionOnConstantUpdate)
    {
    }

    public void StopAudioChatStatusConstantUpdater()
    {
    }

    public void ForceLeaveChannel()
    {
    }

    public void EvaluateChannelAndOptimise(CallEvent peerCallEvent, PlayerIDMapping _playerIDMapping)
    {
    }

    public void StopEvaluationAndOptimization()
    {
    }
}

public class SimulationAudioChatHandler : IAudioChatHandler
{
    public struct SimEvent
    {
        public int player;
        public CallStatus callStatus;
        public float delay;
        public CallQuality CallQuality;

        public SimEvent(int pl, CallStatus st, float dl, CallQuality cq)
        {
            player = pl;
            callStatus = st;
            delay = dl;
            CallQuality = cq;
        }
    }

    public Subject<CallEvent> UserCallEvent;
    public Subject<CallEvent> SelfUserCallEvent;
    private CallEvent callEventObject;
    private IDisposable joinChannelDisposable = Disposable.Empty;
    private IDisposable joinDisposable = Disposable.Empty;
    private IDisposable leaveDisposable = Disposable.Empty;

    public static List<SimEvent> GetInitalStatesAsDic()
    {
        List<SimEvent> playersState = new List<SimEvent>()
        {
            new SimEvent(1, CallStatus.Disconnected, 0f, CallQuality.Unknown),
            new SimEvent(2, CallStatus.Disconnected, 0f, CallQuality.Unknown),
            new SimEvent(3, CallStatus.Disconnected, 0f, CallQuality.Unknown),
        };

        return playersState;
    }

    public static List<SimEvent> GetSimulationStateStatesAsDic()
    {
        List<SimEvent> playersState = new List<SimEvent>();

        return playersState;
    }

    public void ParseAndApplyForInitialState()
    {
        float SUM = 0f;
        List<SimEvent> playersState = GetInitalStatesAsDic();
        foreach (var item in playersState)
        {
            float delay = item.delay;
            Observable.Timer(TimeSpan.FromSeconds(delay + SUM))
                .Do((_) =>
                {
                    if (item.player == 0)
                    {
                        SelfUserCallEvent.OnNext(
                            callEventObject.SetNewEventValues(item.player, item.callStatus, item.CallQuality));
                    }
                    else
                    {
                        UserCallEvent.OnNext(
                            callEventObject.SetNewEventValues(item.player, item.callStatus, item.CallQuality));
                    }
                }).Subscribe();
            SUM = delay + SUM;
        }
    }

    public void EndCall()
    {
        Debug.Log("SimulationMode:: EndCall() called");
        AudioChatController.GetInstance().DisposeAll();
    }

    public bool IsChatEnabled()
    {
        return true;
    }

    public void BeginCall(PlayerIDMapping _playerIDMapping,
        Dictionary<int, int> PlayerStatus,
        Action<int> onComplete
    )
    {
        UserCallEvent = new Subject<CallEvent>();
        SelfUserCallEvent = new Subject<CallEvent>();
        callEventObject = new CallEvent(-1, CallStatus.None, CallQuality.Unknown);
        onComplete.Invoke(1);
        ParseAndApplyForInitialState();
        if (LPUnidux.LPState.AudioChatPermissionState.isEnabled)
        {
            JoinChannel();
        }
        else
        {
            SelfUserCallEvent.OnNext(
                callEventObject.SetNewEventValues(0, CallStatus.Disconnected, CallQuality.Unknown));
        }
    }

    public void BeginCallForRematch(PlayerIDMapping _playerIDMapping, Dictionary<int, int> PlayerStatus, Action<int> onComplete)
    {
        Debug.Log("BeginCallForRematch is called");
    }

    public void SetMute(bool state)
    {
        SetMuteState(state);
    }

    public void SetMuteWithoutEvent(bool state)
    {
        SetMuteState(state);
    }

    public void Poll()
    {
    }

    private void SetMuteState(bool state)
    {
        if (!LPUnidux.LPStore.State.AudioChatPermissionState.isEnabled)
        {
            return;
        }

        joinDisposable.Dispose();
        leaveDisposable.Dispose();

        if (!state)
        {
            joinDisposable = Observable.Timer(TimeSpan.FromSeconds(0f))
                .Do((_) =>
                {
                    SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.Connecting,
                        CallQuality.Unknown));
                })
                .ContinueWith(Observable.Timer(TimeSpan.FromSeconds(AudioChatManager.JOIN_FORCE_DELAY)).Do(
                    (_) =>
                    {
                        SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.UnMute,
                            CallQuality.Unknown));
                    }))
                .Subscribe();
        }
        else
        {
            leaveDisposable = Observable.Timer(TimeSpan.FromSeconds(0f))
                .Do((_) =>
                {
                    SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.Transition,
                        CallQuality.Unknown));
                })
                .ContinueWith(Observable.Timer(TimeSpan.FromSeconds(AudioChatManager.DISCONNECT_FORCE_DELAY)).Do(
                    (_) =>
                    {
                        SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.Mute,
                            CallQuality.Unknown));
                    }))
                .Subscribe();
        }
    }


    public UniRx.Subject<CallEvent> GetOtherUserCallEventObserver()
    {
        return UserCallEvent;
    }

    public UniRx.Subject<CallEvent> GetSelfUserCallEventObserver()
    {
        return SelfUserCallEvent;
    }

    public void JoinChannel()
    {
        if (!LPUnidux.LPStore.State.AudioChatPermissionState.isEnabled)
        {
            return;
        }

        joinChannelDisposable.Dispose();
        float CURRENT_FORCE_DELAY = 0f;
        if (LPUnidux.LPState.Mode.CurrentMode == ModesState.Modes.CLASSIC)
            CURRENT_FORCE_DELAY = AudioChatManager.MATCHMAKING_FORCE_DELAY_CLASSIC;
        else
            CURRENT_FORCE_DELAY = AudioChatManager.MATCHMAKING_FORCE_DELAY_CRICKET;

        SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.Launch, CallQuality.Unknown));
        joinChannelDisposable = Observable.Timer(TimeSpan.FromSeconds(CURRENT_FORCE_DELAY))
            .Do((_) =>
            {
                SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.Connecting,
                    CallQuality.Unknown));
            })
            .ContinueWith(Observable.Timer(TimeSpan.FromSeconds(AudioChatManager.JOIN_FORCE_DELAY)).Do((_) =>
            {
                SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.UnMute,
                    CallQuality.Excellent));
            }))
            .Subscribe();
    }

    public void StartAudioChatStatusConstantUpdater(Action actionOnConstantUpdate)
    {
    }

    public void StopAudioChatStatusConstantUpdater()
    {
    }

    public void ForceLeaveChannel()
    {
    }

    public void EvaluateChannelAndOptimise(CallEvent peerCallEvent, PlayerIDMapping _playerIDMapping)
    {
    }

    public void StopEvaluationAndOptimization()
    {
    }
}
