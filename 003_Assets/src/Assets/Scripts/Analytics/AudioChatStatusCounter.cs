/*
 * Tracks audio chat time for analytics by reacting to events from the analytics state stream. Each
 * event flips the player-talking, other-talking, disconnected or not-in-mood state, and the
 * setters turn those flips into elapsed-second totals saved to PersistentDB. Time when both sides
 * talk at once is the talk time. That talk time also drives per-frame countdown timers, created at
 * game start, which fire install-day events and share-popup checkpoints. Each talk-time update
 * reports how much the counters grew since the previous report as user properties; lifetime totals
 * survive restarts, while session totals reset on GAME_START.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeldaLio;
using UnityEngine;
using UniRx;
using Zenject;

public class AudioChatStatusCounter : EventProperty
{
    /// <summary>
    /// Start stamps of the open mutual-talk, disconnection, talking-status and not-in-mood
    /// intervals; closing an interval adds the whole seconds since its stamp.
    /// </summary>
    private DateTime _player_talking_start;
    private DateTime _player_disconnection_start;
    private DateTime _player_status_talking_start;
    private DateTime _player_notinmood_start;

    /// <summary>
    /// Session copies of the stamps, so session totals can restart at GAME_START without touching
    /// lifetime totals.
    /// </summary>
    private DateTime _session_player_talking_start;
    private DateTime _session_player_status_talking_start;

    /// <summary>
    /// Lifetime totals in seconds; status and talk time start from PersistentDB, while disconnected
    /// and not-in-mood time start at zero in memory.
    /// </summary>
    private long _player_status_time;
    private long _player_talk_time;
    private long _player_disconnected_time;
    private long _player_notinmood_time;

    /// <summary>
    /// Session totals in seconds, zeroed at GAME_START.
    /// </summary>
    private long _session_player_status_time;
    private long _session_player_talk_time;

    /// <summary>
    /// Values last sent by UpdateUserProperty, which sends only the growth since these; talk uses
    /// the session total, the other three use lifetime totals.
    /// </summary>
    private long total_talk_time_logged_last_udpate;
    private long total_time_disconnected_logged_last_udpate;
    private long total_time_not_in_mood_logged_last_udpate;
    private long total_talking_status_time_logged_last_udpate;

    private List<CallDurationEntity> _talkTimeEventTriggerDurations;
    private long _elapsed_talking_time;

    private bool _player_talking;
    private bool _other_talking;
    private bool _isTalker;
    private bool _initForStart;
    public const string KEY_TALK_STATUS_TIME = "ac-total-talk-status-time";
    public const string KEY_TALK_TIME = "ac-total-talk-time";
    public const string KEY_TALK_STATUS = "ac-talk-status";
    public const string KEY_TALK_DISCONNECTED = "ac-talk-disconnected";
    public const string KEY_TALK_NOT_IN_MOOD = "ac-talk-notinmood";

    private PersistentDB _pdb;
    /// <summary>
    /// True pauses every countdown timer; recomputed after each chat event as not (player talking
    /// and other talking).
    /// </summary>
    private bool _pauseEventTrigger;

    private CompositeDisposable _eventTimerDisposable;
    [Inject] private SharePanelHandler _sharehandler;
    
    /// <summary>
    /// Set while a disconnection or not-in-mood interval is open, so a false call with no open
    /// interval adds nothing.
    /// </summary>
    private bool _DisconnectionStarted = false;
    private bool _NotInMoodStarted = false;
    public AudioChatStatusCounter(AnalyticsState state)
    {
        _player_talking = false;
        _other_talking = false;

        _pdb = PersistentDB.getInstance();

        _isTalker = _pdb.Get<bool>(KEY_TALK_STATUS, false);
        _player_status_time = _pdb.Get<long>(KEY_TALK_STATUS_TIME, 0L);
        // The status baseline starts at the persisted total, so the first report sends only time
        // gained since launch.
        total_talking_status_time_logged_last_udpate = _player_status_time;
        _player_talk_time = _pdb.Get<long>(KEY_TALK_TIME, 0L);

        _eventTimerDisposable = new CompositeDisposable();
        _eventTimerDisposable.Clear();

        // Do carries the handler, and the argument-less Subscribe is what starts the events
        // flowing through it.
        state.AnalyticsEventsForEventPropertyBeforeEvent
            .Do(value =>
            {
                switch (value)
                {
                    case eAnalyticsEvent.GAME_START:
                        _DisconnectionStarted = false;
                        _NotInMoodStarted = false;
                        _session_player_status_time = 0;
                        _session_player_talk_time = 0;

                        // Session talk time was just zeroed, so its reporting baseline must be
                        // too, or the next difference would come out negative.
                        total_talk_time_logged_last_udpate = 0;

                        // Recomputed from the current flags, since talk state can carry over from
                        // before the game started.
                        _pauseEventTrigger = !(_player_talking && _other_talking);

                        InitiateEventTriggers();

                        break;
                    case eAnalyticsEvent.AC_PLAYER_TALKING:
                        SetPlayerTalking(true);
                        // Talking ends any disconnection or not-in-mood interval, closing and
                        // saving it.
                        SetPlayerAudioDisconnection(false);
                        SetPlayerAudioNotInMood(false);
                        _pauseEventTrigger = !(_player_talking && _other_talking);
                        break;
                    case eAnalyticsEvent.AC_PLAYER_NOT_TALKING:
                        SetPlayerTalking(false);
                        _pauseEventTrigger = !(_player_talking && _other_talking);
                        break;
                    case eAnalyticsEvent.AC_OTHER_PLAYER_TALKING:
                        SetOtherPlayerTalking(true);
                        _pauseEventTrigger = !(_player_talking && _other_talking);
                        break;
                    case eAnalyticsEvent.AC_OTHER_PLAYER_NOT_TALKING:
                        SetOtherPlayerTalking(false);
                        _pauseEventTrigger = !(_player_talking && _other_talking);
                        break;
                    case eAnalyticsEvent.AC_PLAYER_AUDIO_DISCONNECTED:
                        // Disconnected and not-in-mood exclude each other: opening one closes the
                        // other.
                        SetPlayerAudioDisconnection(true);
                        SetPlayerAudioNotInMood(false);
                        _pauseEventTrigger = !(_player_talking && _other_talking);
                        break;
                    case eAnalyticsEvent.AC_PLAYER_AUDIO_NOT_IN_MOOD:
                        SetPlayerAudioNotInMood(true);
                        SetPlayerAudioDisconnection(false);
                        _pauseEventTrigger = !(_player_talking && _other_talking);
                        break;
                    case eAnalyticsEvent.GAME_COMPLETED:
                    case eAnalyticsEvent.GAME_QUIT:
                    case eAnalyticsEvent.FIRST_SESSION_MATCH_COMPLETE:
                    case eAnalyticsEvent.FIRST_SESSION_MATCH_QUIT:
                        // Pausing and then clearing stops the timers; cleared subscriptions are
                        // disposed, not completed, so their callbacks never run.
                        // SetPlayerTalking(false) closes the status interval and, if the other
                        // side still talks, the mutual interval.
                        _pauseEventTrigger = true;
                        SetPlayerTalking(false);
                        StopEventTriggers();
                        break;
                    case eAnalyticsEvent.APP_QUIT:
                        _pauseEventTrigger = true;
                        // The other side is stopped first: if the player is talking this closes
                        // the mutual interval once, and the following SetPlayerTalking(false) then
                        // sees the other side silent and does not count it again.
                        SetOtherPlayerTalking(false);
                        SetPlayerTalking(false);
                        StopEventTriggers();
                        SetPlayerAudioDisconnection(false);
                        SetPlayerAudioNotInMood(false);
                        break;
                }
            })
            .Subscribe();
    }

    /// <summary>
    /// Builds one countdown per checkpoint, measured in seconds of cumulative mutual talk, from
    /// remotely configured lists with 60/120 s and 60/180 s passed as defaults.
    /// </summary>
    private void InitiateEventTriggers()
    {
        _elapsed_talking_time = 0;

        List<long> talktimeCheckpoints = new List<long>() {1 * 60, 2 * 60 };
        List<long> talkTimePopupCheckpoints = new List<long>() { 1 * 60, 3 * 60 };
        talktimeCheckpoints = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get("poweruser_def", string.Empty, talktimeCheckpoints);
        talkTimePopupCheckpoints = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<List<long>>(SharePanelHandler.SHARE_POPUP_TRIGGER_LEVEL, SharePanelHandler.SHARE_POPUP_TAG, talkTimePopupCheckpoints);

        // Clearing first drops timers from a previous game, so a restart does not stack
        // duplicates.
        _eventTimerDisposable.Clear();
        foreach(long checkpoint in talktimeCheckpoints)
        {
            MiviVo.Info("<color=#ff00ffff>EVENT LOG:</color>InitiateEventTriggers::talktimeCheckpoints:" + checkpoint);
            // The name embeds the checkpoint, e.g. 60 gives af_talking_more_than_60s_on_d0, and
            // that name is also the PersistentDB key marking the event sent.
            string evtName = string.Format(LPAppsFlyerAnalytics.AF_TALKING_MORE_THAN_NS_ON_D0_EVENT, checkpoint);
            //Event already triggered before , no need to trigger again
            if (PersistentDB.getInstance().Has(evtName))
                continue;
            // Remaining seconds are relative to lifetime talk time: checkpoint 120 with 45 s
            // stored gives a 75 s timer. A passed checkpoint is negative and skipped, while
            // exactly zero completes on the first frame.
            long timeLimit = checkpoint - _player_talk_time;
            if (timeLimit < 0)
                continue;
            _eventTimerDisposable.Add(CreateTalkTimerObservable(timeLimit, ShouldEventTriggersPause, () =>
            {
                TriggerTalkTimerEvent(evtName, checkpoint);
            })
            .Subscribe());
        }
        // Popup checkpoints keep no sent flag, so each game start re-arms every one not yet passed
        // by lifetime talk time.
        foreach (long checkpoint in talkTimePopupCheckpoints)
        {            
            long timeLimit = checkpoint - _player_talk_time;
            if (timeLimit < 0)
                continue;
            _eventTimerDisposable.Add(CreateTalkTimerObservable(timeLimit, ShouldEventTriggersPause, () =>
            {
                TriggerSharePopupEvent(checkpoint);
            })
            .Subscribe());
        }
        MiviVo.Info("InitiateEventTriggers called");
    }

    private bool ShouldEventTriggersPause()
    {
        return _pauseEventTrigger;
    }

    /// <summary>
    /// Runs when a talk checkpoint timer completes. The attribution event and its sent flag happen
    /// only on user day 1 or less (1 when unset). On later days the flag is not written, so the
    /// timer is re-armed each game and only the TALKTIME_N part runs.
    /// </summary>
    private void TriggerTalkTimerEvent(string evtName, long checkpoint)
    {
        var userDays = PersistentDB.getInstance().Get<int>("user-days", 1);
        if (userDays <= 1)
        {
            MiviVo.Info("TriggerTalkTimerEvent ----- "+ evtName);
            PersistentDB.getInstance().Set<bool>(evtName, true);

            LPAppsFlyerAnalytics.GetInstance().SafeLogEvents(evtName, new Dictionary<string, string>()
            {
                { LPAppsFlyerAnalytics.AF_ONLINE_GAMES_STARTS_TILL_DATE_EVENT_PROPERTY, AnalyticsState.getInstance()._OnlineGameStartCounter.GetValue().ToString() },
                { LPAppsFlyerAnalytics.AF_ONLINE_GAME_COMPLETES_TILL_DATE_EVENT_PROPERTY, AnalyticsState.getInstance()._OnlineGameCompletedCounter.GetValue().ToString() }
            });
        }

        // Mutual talking is still in progress when a timer fires, so its elapsed span is folded
        // into the totals now and restarted.
        IntermediateUpdateTalkTime();

        AnalyticsState.getInstance()._talktimeCheckpoint = checkpoint; // Currently holds Checkpoint (NOT DURATION)
        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.TALKTIME_N);
    }

    private void TriggerSharePopupEvent(long checkpoint)
    {
        SharePanelHandler.GetInstance().SetLastChekPointReached(checkpoint);
    }
    /// <summary>
    /// Counts timeLimit down by Time.deltaTime on each frame that is not paused, so it follows
    /// Unity scaled time. TakeWhile completes once timeLeft reaches 0 or below, and DoOnCompleted
    /// then runs onComplete. Nothing runs until the result is subscribed, and each call has its own
    /// timeLeft.
    /// </summary>
    private IObservable<long> CreateTalkTimerObservable(long timeLimit, Func<bool> pause, System.Action onComplete)
    {
        float timeLeft = timeLimit;
        return Observable
        .EveryUpdate()
        .Do(_ =>
        {
            if (pause() == true)
            {
                return;
            }
            timeLeft -= Time.deltaTime;
        })
        .TakeWhile(_ => timeLeft > 0)
        .DoOnCompleted(onComplete);
    }

    private void StopEventTriggers()
    {
        _eventTimerDisposable.Clear();
    }

    /// <summary>
    /// Opening stamps the start; closing adds truncated whole seconds (2.9 s adds 2) and saves the
    /// total. A second true before a false restarts the stamp.
    /// </summary>
    private void SetPlayerAudioDisconnection( bool state)
    {
        if (state)
        {
            _player_disconnection_start = DateTime.Now;
            _DisconnectionStarted = true;
        }
        else if (_DisconnectionStarted)
        {
            _player_disconnected_time += (long)(DateTime.Now - _player_disconnection_start).TotalSeconds;
            _pdb.Set<long>(KEY_TALK_DISCONNECTED, _player_disconnected_time);
            _DisconnectionStarted = false;
        }
    }

    /// <summary>
    /// Same open/close pattern as SetPlayerAudioDisconnection, for not-in-mood time.
    /// </summary>
    private void SetPlayerAudioNotInMood(bool state)
    {
        if (state)
        {
            _player_notinmood_start = DateTime.Now;
            _NotInMoodStarted = true;
        }
        else if (_NotInMoodStarted)
        {
            _player_notinmood_time += (long)(DateTime.Now - _player_notinmood_start).TotalSeconds;
            _pdb.Set<long>(KEY_TALK_NOT_IN_MOOD, _player_notinmood_time);
            _NotInMoodStarted = false;
        }
    }

    /// <summary>
    /// Acts only on transitions; a repeated state just reassigns the flag. Silent to talking starts
    /// status time and, if the other side talks, mutual time; talking to silent closes status time
    /// and, if the other side talks, mutual time.
    /// </summary>
    private void SetPlayerTalking(bool state)
    {
        if (!_player_talking && state)
        {
            _player_status_talking_start = DateTime.Now;
            _session_player_status_talking_start = DateTime.Now;

            if (_other_talking)
                RegisterPlayerAsTalker();
        }
        else if (_player_talking && !state)
        {
            _player_status_time += (long)(DateTime.Now - _player_status_talking_start).TotalSeconds;
            _session_player_status_time += (long)(DateTime.Now - _session_player_status_talking_start).TotalSeconds;
            _pdb.Set<long>(KEY_TALK_STATUS_TIME, _player_status_time);

            // If other user is talking, store the current talking time
            if (_other_talking)
            {
                UpdateTalkTime();
            }
        }

        // Assigned last because the branches above compare against the old value.
        _player_talking = state;
    }

    /// <summary>
    /// The other side's own time is not counted; its changes only open or close mutual time while
    /// the player is talking.
    /// </summary>
    private void SetOtherPlayerTalking(bool state)
    {
        if (!_other_talking && state)
        {
            // If player is talking, register player as talker and start net talking time counter
            if(_player_talking)
                RegisterPlayerAsTalker();
        }
        else if (_other_talking && !state && _player_talking)
        {
            // Store net talking time on other guy not talking if the player is talking
            // Possibilities that the player is not talking and the other user stops talking also exists
            // We don't want to store the call duration in the second case
            UpdateTalkTime();
        }

        _other_talking = state;
    }

    /// <summary>
    /// Opens a mutual-talk interval; the talker flag is persisted, and nothing in this class sets
    /// it back to false.
    /// </summary>
    private void RegisterPlayerAsTalker()
    {
        _isTalker = true;
        _player_talking_start = DateTime.Now;
        _session_player_talking_start = DateTime.Now;
        _pdb.Set<bool>(KEY_TALK_STATUS, _isTalker);
    }

    /// <summary>
    /// Closes the mutual interval; the stamps are left as they are because the next
    /// RegisterPlayerAsTalker restamps them before they are read again.
    /// </summary>
    private void UpdateTalkTime()
    {
        _player_talk_time += (long)(DateTime.Now - _player_talking_start).TotalSeconds;
        _session_player_talk_time += (long)(DateTime.Now - _session_player_talking_start).TotalSeconds;
        _pdb.Set<long>(KEY_TALK_TIME, _player_talk_time);

        UpdateUserProperty();
    }

    /// <summary>
    /// Unlike UpdateTalkTime, this restamps both starts so no span is counted twice: talk from 0 s,
    /// a checkpoint at 60 s adds 60, and closing at 90 s adds 30, for 90 rather than 150.
    /// </summary>
    private void IntermediateUpdateTalkTime()
    {
        _player_talk_time += (long)(DateTime.Now - _player_talking_start).TotalSeconds;
        _player_talking_start = DateTime.Now;

        _session_player_talk_time += (long)(DateTime.Now - _session_player_talking_start).TotalSeconds;
        _session_player_talking_start = DateTime.Now;
        _pdb.Set<long>(KEY_TALK_TIME, _player_talk_time);

        UpdateUserProperty();
    }

    /// <summary>
    /// Sends each counter's growth since the last call and moves the baseline up: session talk 90
    /// with 60 last logged adds 30. Not-in-mood and disconnection time reach analytics only through
    /// here, at talk-time updates. Differences are cast to int.
    /// </summary>
    private void UpdateUserProperty()
    {
        long talk_time_session = GetSessionTalkingTime();
        long difference_talk_time_session = talk_time_session - total_talk_time_logged_last_udpate;
        total_talk_time_logged_last_udpate = talk_time_session;
        AnalyticsProxy.AddUserProperty(AnalyticsConstant.UserProperty.AC_TALK_TIME, (int)difference_talk_time_session);

        long talk_not_in_mood_time_session = GetNotInMoodStatusTime();
        long difference_talk_not_in_mood_time_session = talk_not_in_mood_time_session - total_time_not_in_mood_logged_last_udpate;
        total_time_not_in_mood_logged_last_udpate = talk_not_in_mood_time_session;
        AnalyticsProxy.AddUserProperty(AnalyticsConstant.UserProperty.AC_TALK_NOT_IN_MOOD_TIME, (int)difference_talk_not_in_mood_time_session);

        long talk_disconnection_time_session = GetDisconnectedStatusTime();
        long difference_talk_disconnection_time_session = talk_disconnection_time_session - total_time_disconnected_logged_last_udpate;
        total_time_disconnected_logged_last_udpate = talk_disconnection_time_session;
        AnalyticsProxy.AddUserProperty(AnalyticsConstant.UserProperty.AC_TALK_DISCONNECTION_TIME, (int)difference_talk_disconnection_time_session);

        long talk_status_time_session = GetTalkingStatusTime();
        long difference_talk_status_time_session = talk_status_time_session - total_talking_status_time_logged_last_udpate;
        total_talking_status_time_logged_last_udpate = talk_status_time_session;
        AnalyticsProxy.AddUserProperty(AnalyticsConstant.UserProperty.AC_TALK_STATUS_TIME, (int)difference_talk_status_time_session);
    }

    public bool GetTalking()
    {
        return _isTalker;
    }

    /// <returns> Net talking seconds</returns>
    public long GetTalkingTime()
    {
        return _player_talk_time;
    }
    public long GetSessionTalkingTime()
    {
        return _session_player_talk_time;
    }

    /// <returns> Total time the player was in talking state</returns>
    public long GetTalkingStatusTime()
    {
        return _player_status_time;
    }

    public long GetSessionTalkingStatusTime()
    {
        return _session_player_status_time;
    }

    public long GetDisconnectedStatusTime()
    {
        return _player_disconnected_time;
    }

    public long GetNotInMoodStatusTime()
    {
        return _player_notinmood_time;
    }
    /// <summary>
    /// Returns a constant 0; the counters are read through the getters above.
    /// </summary>
    public object GetValue()
    {
        return 0;
    }
}
