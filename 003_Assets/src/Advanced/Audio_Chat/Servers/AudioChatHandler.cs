/*
 * Drives Agora voice chat for a match and reports each player's call state through two UniRx
 * subjects, one for the local player (client ID 0) and one for the others. BeginCall reads the
 * stored channel name and fetches a token, then calls Initialise, which creates the shared static
 * engine once and binds its callbacks to this instance, and then JoinChannel. SetMute and the
 * optimisation logic later leave and rejoin the channel on timers. Agora uids are server player
 * IDs plus one, and the callbacks subtract one to map back. A shared 30-second watchdog is
 * restarted on joins, unmutes and audio-quality reports, and it raises an analytics event if it
 * expires and the internet check returns anything other than -1.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using TeldaLio;
using agora_gaming_rtc;
using ludo.strategy.util.logger.type.telemetry;
using agora_utilities;

public class AudioChatHandler : IAudioChatHandler
{
    /// <summary>
    /// These are static, so the engine and its initialised flag outlive this handler: later
    /// handlers reuse the same engine, and Initialise rebinds its callbacks to the newest instance.
    /// </summary>
    private static IRtcEngine mRtcEngine = null;
    private static bool mInitialized = false;

    private const int MAX_CODE_LENGHT = 256;
    /// <summary>
    /// Set only after BeginCall gets a non-empty token; until then SetMuteState and JoinChannel
    /// never schedule a join.
    /// </summary>
    private bool isTokenReceived;
    /// <summary>
    /// Gates Poll, so the engine is pumped only while this is true; it is set by SetMuteState and
    /// scheduled joins and cleared by EndCall.
    /// </summary>
    private bool isAgoraAudioSessionActive;
    /// <summary>
    /// This is the local player's server ID, and the Agora uid used on every join is this value
    /// plus one.
    /// </summary>
    private int selfServerPlayerID;
    private string CreatedChannelName = string.Empty;
    /// <summary>
    /// Both subjects are recreated by every BeginCall, so subscriptions taken before a BeginCall
    /// stay on the old subject.
    /// </summary>
    public Subject<CallEvent> OtherUserCallEvent;
    public Subject<CallEvent> SelfUserCallEvent;
    private PlayerIDMapping playerIDMapping;
    /// <summary>
    /// Every emitted event is built through SetNewEventValues on this one instance, which BeginCall
    /// creates.
    /// </summary>
    private CallEvent callEventObject;
    /// <summary>
    /// Holds the latest known CallStatus per peer, keyed by server player ID. BeginCall fills it,
    /// and EvaluateChannelAndOptimise updates it and counts the peers that are not in Mute.
    /// </summary>
    private Dictionary<int, CallStatus> _PeerActivityMap;

    /// <summary>
    /// This is static, so an updater started by one handler is cancelled by any handler's Start or
    /// Stop call.
    /// </summary>
    private static IDisposable _ConstantPingDisposable = Disposable.Empty;
    /// <summary>
    /// The first update comes after 10 s and then one every 20 s, so calls land at 10, 30, 50 s
    /// after start.
    /// </summary>
    private static float TimeIntervalInSec = 20f;
    private static float TimeIntervalInSecFirstTime = 10f;

    private IDisposable updateDisposable = Disposable.Empty;
    private IDisposable joinDelayDisposable = Disposable.Empty;
    private IDisposable leaveDisposable = Disposable.Empty;


    /// <summary>
    /// Records why the local stream is paused. SetMute(true) sets UserInitiated,
    /// EvaluateChannelAndOptimise sets Optimisation when no peer is active, and a successful local
    /// join resets it to none. An optimisation pause never overrides a user mute.
    /// </summary>
    private enum MuteReason
    {
        none,
        UserInitiated,
        Optimisation
    }
    private MuteReason _muteReason;

    /// <summary>
    /// False until the local player's first successful join; while false,
    /// EvaluateChannelAndOptimise returns at once and self events are never suppressed. EndCall and
    /// StopEvaluationAndOptimization clear it.
    /// </summary>
    private bool shouldOptmize = false;
    private IDisposable delayForOptimization = Disposable.Empty;
    public const float AGORA_RESPONSE_THRESHOLD = 30f;
    /// <summary>
    /// Restarts the shared watchdog by cancelling any previous countdown. If this one runs its full
    /// duration, an internet check runs, and the not-responding analytics event is sent when the
    /// check result is not -1. As a field initializer it can only reach static members, which is
    /// why StartTimer and StopTimer are static.
    /// </summary>
    private Action<float> _HandleAgoraServerNotRespondingAnalytics = (float timerDuration) =>
    {
        Debug.Log("<color=orange>AGORA SERVER NOT RESPONDING:</color> Reset the timer for duration:" + timerDuration);
        StopTimer();
        StartTimer(() => {
            TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(isInternetAvailable => {
                if (isInternetAvailable != -1L)
                {
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.AGORA_SERVER_NOT_RESPONDING);
                }
            });
        }, timerDuration);
    };
    /// <summary>
    /// One watchdog serves every handler instance; SetMute(true) and EndCall stop it without
    /// sending anything.
    /// </summary>
    private static IDisposable _timerDisposable = Disposable.Empty;

    /// <summary>
    /// Initialise all the external objects and variables
    /// </summary>
    public void Initialise(string token)
    {

        Debug.LogError("------------initialization called again--------------");

        // The engine is created only on the first call in the process, so tokens passed in later
        // calls are not used, but the delegates are rebound every time.
        if(!mInitialized)
        {
            mInitialized = true;
            mRtcEngine = IRtcEngine.GetEngine(token);

            Debug.LogError("------------initialization called again and initialized--------------");
        }

        InitialiseDelegates();

    }

    /// <summary>
    /// Overwrites _timerDisposable; its only caller, the watchdog lambda, calls StopTimer first so
    /// the earlier countdown is cancelled.
    /// </summary>
    private static void StartTimer(Action onComplete, float duration)
    {
        _timerDisposable = Observable.Timer(TimeSpan.FromSeconds(duration))
            .Do(_ => onComplete.Invoke())
            .Subscribe();
    }
    private static void StopTimer() {
        _timerDisposable.Dispose();
    }

    /// <summary>
    /// Every callback uses the subjects, the mapping and callEventObject, so BeginCall sets those
    /// before it reaches this method through Initialise.
    /// </summary>
    public void InitialiseDelegates()
    {

        // This delegate is called when a user joins the Audio channel
        mRtcEngine.OnJoinChannelSuccess = (channelName, uid, elapsed) =>
        {
            MiviVo.Error("OnJoinChannelSuccess called for uid: " + uid);
            // Reverses the uid offset: uid 3 is server ID 2, which the mapping turns into a client
            // ID. Client 0 is the local player, so only the local join runs the block below.
            int TempPlayerID = playerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(uid - 1));
            MiviVo.Error("OnJoinChannelSuccess called for player ID: " + TempPlayerID);
            if (TempPlayerID == 0)
            {
                Debug.LogError("+++++mute reason ++++should" + _muteReason);
                Debug.LogError("+++++should optimize++++++" + shouldOptmize);
                // The last event argument is false only while the stream is paused for
                // optimisation with optimisation on; every other join reports true.
                if (_muteReason != MuteReason.Optimisation || shouldOptmize != true)
                {
                    SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(TempPlayerID, CallStatus.UnMute, CallQuality.Excellent,true));
                    Debug.LogError("++unmute status requested+++0");
                }
                else
                {
                    SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(TempPlayerID, CallStatus.UnMute, CallQuality.Excellent,false));
                    Debug.LogError("++unmute status requested+++1");
                }
                // Optimisation starts only after the first local join, so mutes and evaluations
                // before it are not affected.
                shouldOptmize = true;
                _HandleAgoraServerNotRespondingAnalytics.Invoke(AGORA_RESPONSE_THRESHOLD);
                // This runs before _muteReason is reset, while it is still UserInitiated, so the
                // evaluation only records the local player as UnMute in _PeerActivityMap; neither
                // its pause branch nor its resume branch fires.
                if (_muteReason == MuteReason.UserInitiated)
                    EvaluateChannelAndOptimise(callEventObject.SetNewEventValues(0, CallStatus.UnMute, CallQuality.Excellent,true), playerIDMapping);
                _muteReason = MuteReason.none;
            }
            LudoLogger.LogAgoraChannelJoined();
        };

        // This delegate is called when a user leaves the Audio channel
        mRtcEngine.OnLeaveChannel = (RtcStats stats) =>
        {
            MiviVo.Error("OnLeaveChannel called for uid: " + 0);
            LudoLogger.LogAgoraChannelLeft();
        };

        // This delegate is called when a user rejoins the Audio channel
        mRtcEngine.OnReJoinChannelSuccess = (channelName, uid, elapsed) =>
        {
            MiviVo.Error("onrejoinChannelSuccess called for uid: " + uid);
            int TempPlayerID = playerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(uid - 1));
            MiviVo.Error("OnReJoinChannelSuccess called for player ID: " + TempPlayerID);
            if (TempPlayerID == 0)
            {
                if (_muteReason != MuteReason.Optimisation || shouldOptmize != true)
                {
                    SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(TempPlayerID, CallStatus.UnMute, CallQuality.Excellent, true));
                    
                } else
                    SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(TempPlayerID, CallStatus.UnMute, CallQuality.Excellent, false));         
            }
            LudoLogger.LogAgoraChannelJoined();
        };

        // Emits Disconnected for the local player, then EndCall tears the session down and emits
        // it a second time.
        mRtcEngine.OnConnectionLost = () =>
        {
            LudoLogger.LogAgoraConnectionLost();

            SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.Disconnected, CallQuality.Unknown, true));
            EndCall();
        };

        // Any audio-quality report counts as a sign that the service is alive and restarts the
        // watchdog.
        mRtcEngine.onUserAudioQuality = (uid, quality, delay, lost) => {
            MiviVo.Error("onUserAudioQuality called for uid: " + uid);
            _HandleAgoraServerNotRespondingAnalytics.Invoke(AGORA_RESPONSE_THRESHOLD);
        };

        // Runs on every Initialise, after the callbacks are bound.
        mRtcEngine.SetChannelProfile(CHANNEL_PROFILE.GAME_FREE_MODE);
    }

    /// <summary>
    /// Tears down the session. The engine branch needs BeginCall to have created SelfUserCallEvent
    /// and callEventObject. The engine object and mInitialized are kept, so the next BeginCall
    /// reuses the engine, while pending joins, the watchdog and the optimisation delay are
    /// cancelled.
    /// </summary>
    public void EndCall()
    {
        if (mRtcEngine != null)
        {
            mRtcEngine.LeaveChannel();
            SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.Disconnected, CallQuality.Unknown, true));
            StopAudioChatStatusConstantUpdater();
            AudioChatController.GetInstance().DisposeAll();
            delayForOptimization.Dispose();
            shouldOptmize = false;
        }
        Debug.LogError("------------end call done and rtc moved to null--------------");
        StopTimer();
        isAgoraAudioSessionActive = false;
        joinDelayDisposable.Dispose();
        joinChannel.Dispose();
    }

    /// <summary>
    /// Leaves the channel and reports Disconnected without cancelling timers, the watchdog or
    /// optimisation, so a pending scheduled join can still rejoin.
    /// </summary>
    public void ForceLeaveChannel()
    {
        if (mRtcEngine != null)
        {
            mRtcEngine.LeaveChannel();
            SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.Disconnected, CallQuality.Unknown, true));
        }
    }

    /// <summary>
    /// Always true for this handler; AudioChatManager only creates it when remote config enables
    /// chat.
    /// </summary>
    public bool IsChatEnabled()
    {
        return true;
    }

    /// <summary>
    /// Pumps the engine only after Initialise and while isAgoraAudioSessionActive is true.
    /// </summary>
    public void Poll()
    {
        if (mInitialized && isAgoraAudioSessionActive)
        {
            mRtcEngine.Poll();
        }
    }

    /// <summary>
    /// This function is called on Entering the game ie. All call status will be in connected state already
    /// </summary>
    /// <param name="_playerIDMapping"></param>
    /// <param name="PlayerStatus"></param>
    public void BeginCall(PlayerIDMapping _playerIDMapping, Dictionary<int, int> PlayerStatus, Action<int> onComplete)
    {
        // Seeds every player's status once a token arrives. With no PlayerStatus, a peer starts as
        // Mute when GetPlayerIdentity is true for its server ID and as Connecting otherwise, and
        // the local player starts as Connecting.
        System.Action UpdateUiActionOnConnection = () =>
        {
            foreach (KeyValuePair<int, int> ClientToServerMap in _playerIDMapping.GetClientToServerMapping())
            {
                int clientPlayerId = ClientToServerMap.Key;
                if (PlayerStatus == null)
                {
                    if (clientPlayerId != 0)
                    {
                        int serverPlayerId = ClientToServerMap.Value;
                        if (_playerIDMapping.GetPlayerIdentity(serverPlayerId))
                        {
                            OtherUserCallEvent.OnNext(callEventObject.SetNewEventValues(ClientToServerMap.Key, CallStatus.Mute, CallQuality.Unknown,true));
                            _PeerActivityMap[serverPlayerId] = CallStatus.Mute;
                        }
                        else
                        {
                            OtherUserCallEvent.OnNext(callEventObject.SetNewEventValues(ClientToServerMap.Key, CallStatus.Connecting, CallQuality.Unknown, true));
                            _PeerActivityMap[serverPlayerId] = CallStatus.Connecting;
                        }
                    }
                    else
                    {
                        SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(ClientToServerMap.Key, CallStatus.Connecting, CallQuality.Unknown, true));
                    }
                }
                else
                {
                    // PlayerStatus is keyed by server ID and must hold every server ID in the
                    // mapping, or the lookup throws KeyNotFoundException; its ints are cast
                    // straight to CallStatus.
                    int ServerPlayerId = ClientToServerMap.Value;
                    if (clientPlayerId != 0)
                    {
                        _PeerActivityMap[ServerPlayerId] = (CallStatus)PlayerStatus[ServerPlayerId];
                        OtherUserCallEvent.OnNext(callEventObject.SetNewEventValues(ClientToServerMap.Key, (CallStatus)PlayerStatus[ServerPlayerId], CallQuality.Unknown, true));
                    }
                    else
                    {
                        SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(ClientToServerMap.Key, (CallStatus)PlayerStatus[ServerPlayerId], CallQuality.Unknown, true));
                    }
                }
            }
        };

        // Used when the token comes back empty, so every player, the local one included, is
        // reported as Disconnected.
        System.Action UpdateUiActionOnDisconnection = () =>
        {
            foreach (KeyValuePair<int, int> ClientToServerMap in _playerIDMapping.GetClientToServerMapping())
            {
                int clientPlayerId = ClientToServerMap.Key;
                if (clientPlayerId != 0)
                {
                    OtherUserCallEvent.OnNext(callEventObject.SetNewEventValues(ClientToServerMap.Key, CallStatus.Disconnected, CallQuality.Unknown, true));
                }
                else
                {
                    SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(ClientToServerMap.Key, CallStatus.Disconnected, CallQuality.Unknown, true));
                }
            }
        };

        // The mapping, subjects and reusable event are set before onComplete runs, so a caller can
        // subscribe from inside onComplete.
        playerIDMapping = _playerIDMapping;

        OtherUserCallEvent = new Subject<CallEvent>();
        SelfUserCallEvent = new Subject<CallEvent>();
        callEventObject = new CallEvent(-1, CallStatus.None, CallQuality.Unknown);
        // onComplete always gets 1 and runs before the channel name and token are read, so it does
        // not mean the call is connected.
        onComplete(1);
        CreatedChannelName = PersistentDB.getInstance().Get<string>(C.Persistence.AGORA_SESSION_KEY, string.Empty, true);
        isTokenReceived = false;
        _PeerActivityMap = new Dictionary<int, CallStatus>();
        _muteReason = MuteReason.none;

        // An empty stored channel name ends BeginCall here, with no token request, no engine setup
        // and no status events.
        if (CreatedChannelName != string.Empty)
        {
            // The token arrives asynchronously. Initialise must run before anything that uses
            // mRtcEngine, and selfServerPlayerID must be set before JoinChannel builds the uid.
            AgoraHelper.GetToken(CreatedChannelName, (token) =>
            {
                if (token != string.Empty)
                {
                    isTokenReceived = true;

                    Initialise(token);
                    selfServerPlayerID = Convert.ToInt32(_playerIDMapping.GetServerFromClientPlayerID(0));
                    UpdateUiActionOnConnection();
                    // Optimisation stays off until OnJoinChannelSuccess turns it on.
                    shouldOptmize = false;
                    // Without audio permission the local player is reported as Disconnected and no
                    // join is attempted.
                    if (LPUnidux.LPStore.State.AudioChatPermissionState.isEnabled)
                        JoinChannel();
                    else
                        SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.Disconnected, CallQuality.Unknown, true));
                }
                else
                {
                    UpdateUiActionOnDisconnection();
                }
            });
        }
    }
    /// <summary>
    /// Only writes a log line: no call state is set up and onComplete is not invoked.
    /// </summary>
    public void BeginCallForRematch(PlayerIDMapping _playerIDMapping, Dictionary<int, int> PlayerStatus, Action<int> onComplete) {
        Debug.Log("begin rematch is called");
    }
    /// <summary>
    /// Muting stops the watchdog and records UserInitiated, which keeps optimisation from pausing
    /// or resuming the stream. Unmuting restarts the watchdog but leaves _muteReason as it is until
    /// the next local join resets it.
    /// </summary>
    public void SetMute(bool state)
    {
        if (state)
        {
            LudoLogger.LogAgoraMute();
            StopTimer();
            _muteReason = MuteReason.UserInitiated;
        }
        else
        {
            LudoLogger.LogAgoraUnMute();
            _HandleAgoraServerNotRespondingAnalytics.Invoke(AGORA_RESPONSE_THRESHOLD);
        }
        SetMuteState(state);
    }

    /// <summary>
    /// Same as SetMute but leaves _muteReason alone, so EvaluateChannelAndOptimise can pause and
    /// resume under its own Optimisation reason.
    /// </summary>
    public void SetMuteWithoutEvent(bool state)
    {
        Debug.Log("receiving focus lost here");
        if (state)
        {
            LudoLogger.LogAgoraMute();
            StopTimer();
        }
        else
        {
            LudoLogger.LogAgoraUnMute();
            _HandleAgoraServerNotRespondingAnalytics.Invoke(AGORA_RESPONSE_THRESHOLD);
        }
        SetMuteState(state);
    }

    /// <summary>
    /// Holds the pending unmute-and-rejoin sequence from SetMuteState; EndCall also cancels it.
    /// </summary>
    IDisposable joinChannel = Disposable.Empty;
    /// <summary>
    /// Both directions cancel any unfinished earlier sequence, so it cannot fire after this one,
    /// and then leave the channel. Unmuting rejoins only if a token was received; muting stays out
    /// of the channel and only updates the status events.
    /// </summary>
    private void SetMuteState(bool state)
    {

        // Without audio permission nothing changes, not even the pending timers.
        if (!LPUnidux.LPStore.State.AudioChatPermissionState.isEnabled)
            return;

        joinChannel.Dispose();
        leaveDisposable.Dispose();

        if (mRtcEngine == null)
            return;

        isAgoraAudioSessionActive = state;
        mRtcEngine.LeaveChannel();
        if(!state)
        {
            if (isTokenReceived)
            {
                // Connecting is emitted on a zero-length timer. After JOIN_FORCE_DELAY (0 s by
                // default) the engine rejoins with uid selfServerPlayerID + 1, so server ID 2
                // joins as uid 3, and the watchdog restarts.
                joinChannel = Observable.Timer(TimeSpan.FromSeconds(0))
                    .Do(_ =>
                    {

                        // During an optimisation pause with optimisation on, these status events
                        // are skipped entirely, so the pause produces no Connecting, Transition or
                        // Mute events.
                        if (_muteReason != MuteReason.Optimisation || shouldOptmize != true)
                        {
                            SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.Connecting, CallQuality.Unknown, true));
                        }
                    })
                    .ContinueWith(
                        Observable.Timer(TimeSpan.FromSeconds(AudioChatManager.JOIN_FORCE_DELAY))
                        .Do(_ =>
                        {

                            mRtcEngine.JoinChannel(CreatedChannelName, "joining channel", Convert.ToUInt32(selfServerPlayerID + 1));
                            isAgoraAudioSessionActive = true;
                            _HandleAgoraServerNotRespondingAnalytics.Invoke(AGORA_RESPONSE_THRESHOLD);
                        })
                    ).Subscribe();
            }
        }
        else
        {
            // On mute, Transition is emitted right away, then Mute after DISCONNECT_FORCE_DELAY
            // (1.2 s by default).
            leaveDisposable = Observable.Timer(TimeSpan.FromSeconds(0))
                .Do(_ =>
                {
                    if (_muteReason != MuteReason.Optimisation || shouldOptmize != true)
                    {
                        SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.Transition, CallQuality.Unknown, true));
                    }
                })
                .ContinueWith(
                    Observable.Timer(TimeSpan.FromSeconds(AudioChatManager.DISCONNECT_FORCE_DELAY))
                            .Do(_ =>
                            {
                                if (_muteReason != MuteReason.Optimisation || shouldOptmize != true)
                                {
                                    SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.Mute,CallQuality.Unknown,true));
                                }
                            })
                ).Subscribe();
        }
    }

    public Subject<CallEvent> GetOtherUserCallEventObserver()
    {
        return OtherUserCallEvent;
    }

    public Subject<CallEvent> GetSelfUserCallEventObserver()
    {
        return SelfUserCallEvent;
    }

    /// <summary>
    /// Emits Launch and waits the mode's matchmaking delay, 0 s in CLASSIC and 2 s in any other
    /// mode. It then leaves any current channel, emits Connecting and joins after JOIN_FORCE_DELAY.
    /// Nothing happens without permission or before a token arrives.
    /// </summary>
    public void JoinChannel()
    {

        if (!LPUnidux.LPStore.State.AudioChatPermissionState.isEnabled)
            return;

        if (isTokenReceived)
        {
            float matchMakingForceDelay = 0;
            if (LPUnidux.LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
                matchMakingForceDelay = AudioChatManager.MATCHMAKING_FORCE_DELAY_CLASSIC;
            else
                matchMakingForceDelay = AudioChatManager.MATCHMAKING_FORCE_DELAY_CRICKET;
            SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.Launch, CallQuality.Unknown, true));
            joinDelayDisposable = Observable.Timer(TimeSpan.FromSeconds(matchMakingForceDelay))
                .Do(_ =>
                {
                    
                    Debug.LogError("++unmute status requested+++0++fpre leave channel and rejoin again");
                    mRtcEngine.LeaveChannel();

                    SelfUserCallEvent.OnNext(callEventObject.SetNewEventValues(0, CallStatus.Connecting,CallQuality.Unknown, true));
                })
                .ContinueWith(
                        Observable.Timer(TimeSpan.FromSeconds(AudioChatManager.JOIN_FORCE_DELAY))
                        .Do(_ =>
                        {
                            
                            mRtcEngine.JoinChannel(CreatedChannelName, "joining channel", Convert.ToUInt32(selfServerPlayerID + 1));
                            isAgoraAudioSessionActive = true;
                            _HandleAgoraServerNotRespondingAnalytics.Invoke(AGORA_RESPONSE_THRESHOLD);
                        })
                    ).Subscribe();
        }
    }

    /// <summary>
    /// Starting again cancels the previous updater; a null action keeps the schedule running but
    /// does nothing on each tick.
    /// </summary>
    public void StartAudioChatStatusConstantUpdater(Action actionOnConstantUpdate)
    {
        _ConstantPingDisposable.Dispose();
        _ConstantPingDisposable = Observable.Timer(TimeSpan.FromSeconds(TimeIntervalInSecFirstTime))
            .Do(_ =>
            {
                if (actionOnConstantUpdate != null)
                    actionOnConstantUpdate();
            })
            .StartWith()
            .ContinueWith(
                Observable.Interval(TimeSpan.FromSeconds(TimeIntervalInSec))
                .Do(_ =>
                {
                    if (actionOnConstantUpdate != null)
                        actionOnConstantUpdate();
                })
            ).Subscribe();
    }

    public void StopAudioChatStatusConstantUpdater()
    {
        _ConstantPingDisposable.Dispose();
    }

    /// <summary>
    /// Stores the peer's new status under its server ID, then counts the peers (client ID not 0)
    /// whose stored status is anything but Mute, so Disconnected and Connecting count as active.
    /// For example, peers Mute, Mute, Connecting give 1, which lifts an optimisation pause. All
    /// three Mute give 0, which pauses the stream with reason Optimisation if nothing else has
    /// muted it.
    /// </summary>
    public void EvaluateChannelAndOptimise(CallEvent peerCallEvent, PlayerIDMapping playerIDMapping)
    {
        if (shouldOptmize == false)
        {
            return;
        }
        MiviVo.Error("----------evaluating channel for  optimisation-------------");
        int serverPlayerId = playerIDMapping.GetServerFromClientPlayerID(peerCallEvent.playerID);

        _PeerActivityMap[serverPlayerId] = peerCallEvent.status;
        // Get the map of playerID and active/inactive status.
        // Check if there is a single active player. If not then stop the audio stream else resume the audio stream.
        int activePeerCount = 0;
        foreach (KeyValuePair<int, int> ClientToServerMap in playerIDMapping.GetClientToServerMapping())
        {
            if (ClientToServerMap.Key != 0)
            {
                int serverID = ClientToServerMap.Value;
                // A peer missing from the map is logged and not counted as active.
                if (_PeerActivityMap.ContainsKey(serverID))
                {
                    if (_PeerActivityMap[serverID] != CallStatus.Mute) activePeerCount++;
                }
                else
                {
                    MiviVo.Error("incorrect player id mapping as this key should be present");
                }
            }
        }

        if (activePeerCount == 0)
        {
            MiviVo.Error("----------active peer 0------------"+_muteReason);
            // Pauses only when no reason is set, so a user mute is never relabelled and an
            // existing pause is not repeated.
            if (_muteReason == MuteReason.none)
            {
                _muteReason = MuteReason.Optimisation;
                SetMuteWithoutEvent(true);
                MiviVo.Error("----------channel paused for optimisation-------------");
            }
        }
        else
        {
            MiviVo.Error("----------active peer != 0------------" + _muteReason);
            // Resumes only a pause that this method made, so a user mute stays in place.
            if (_muteReason == MuteReason.Optimisation)
            {
                SetMuteWithoutEvent(false);
                MiviVo.Error("----------channel started for optimisation-------------");
            }
        }
    }
    /// <summary>
    /// Later evaluations return immediately and self status events are no longer suppressed, but an
    /// existing optimisation pause is not lifted here.
    /// </summary>
    public void StopEvaluationAndOptimization()
    {
        shouldOptmize = false;
        AudioChatController.GetInstance().DisposeAcitveUserListeners();
        Debug.LogError("+++++++ optimization stopped ++++++++");
    }
}
