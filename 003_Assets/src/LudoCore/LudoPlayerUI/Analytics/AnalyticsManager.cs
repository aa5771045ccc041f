/*
 * Turns each game analytics event published on AnalyticsState's event stream into calls to the
 * analytics, Firebase and AppsFlyer loggers. The private constructor gathers the shared state and
 * logger singletons, then subscribes once to the stream. For every event, the subscriber first
 * notifies a "before" subject, then runs DoAnalytics, then notifies an "after" subject.
 * DoAnalytics refreshes user properties and lets HandlePowerUsers emit derived events, and then,
 * per event, logs a built event, logs a Firebase name, or bumps a counter in the shared state.
 * PersistentDB keeps flags so that each talktime checkpoint is sent only while its flag is unset,
 * and it records the match count at the first human match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using TeldaLio;

/// <summary>
/// Reached only through getInstance, because the constructor is private, so the event subscription
/// in the constructor is made once per process; a second instance would subscribe again and handle
/// every event twice.
/// </summary>
public class AnalyticsManager 
{
    /// <summary>
    /// Stays null until the first getInstance call, which builds the instance and with it the
    /// stream subscription.
    /// </summary>
    private static AnalyticsManager _instance = null;
    /// <summary>
    /// Shared analytics state: the source of the event stream, the before and after subjects, the
    /// event counters and the talktime checkpoint that the builders read.
    /// </summary>
    private AnalyticsState _state = null;
    private LPAnalytics _LPAnalytics = null;

	/// <summary>
	/// PersistentDB key holding the online game start counter value captured at the first
	/// GAME_START_WITH_HUMAN; it is written once and never overwritten here.
	/// </summary>
	public const string KEY_NO_OF_MATCHES_FIRST_HUMAN = "first-human-matches";
	/// <summary>
	/// Prefix for per-checkpoint flags in PersistentDB; a checkpoint whose ToString gives "5"
	/// yields the key "talktime-5".
	/// </summary>
	public const string TALKTIME_SUFFIX_KEY = "talktime-";
    private Analytics.LPFirebaseAnalytics _LPFirebaseAnalytics = null;

    /// <summary>
    /// The order matters: _state must be assigned before InstantiateEventSubscriber runs, because
    /// the subscriber reads _state.AnalyticsEvents and the handler uses all three fields.
    /// </summary>
    private AnalyticsManager()
    {
        MiviVo.Warning("AnalyticsManager()");
        _state = AnalyticsState.getInstance();
        _LPAnalytics = LPAnalytics.getInstance();
        _LPFirebaseAnalytics = Analytics.LPFirebaseAnalytics.GetInstance();
        InstantiateEventSubscriber();
    }

    /// <summary>
    /// The first call constructs the manager, which also starts event handling, so nothing is
    /// logged until some code calls this at least once.
    /// </summary>
    public static AnalyticsManager getInstance()
    {
        if (_instance == null)
        {
            _instance = new AnalyticsManager();
        }

        return _instance;
    }

    /// <summary>
    /// Do attaches the handler as a side effect, and the empty Subscribe call activates it. The
    /// subscription object is not stored, so handling lasts as long as the source stream does.
    /// </summary>
    private void InstantiateEventSubscriber()
    {
        MiviVo.Debug("InstantiateEventSubscriber called");
        _state.AnalyticsEvents.Do(
            (eAnalyticsEvent eventname)=> {
                // The try wraps all three steps for one event. An exception skips the remaining
                // steps for that event only, and because it is caught inside the lambda, the
                // stream is not terminated and later events are still handled.
                try{
                    MiviVo.Debug("<color=#ff00ffff>EVENT LOG:</color>InstantiateEventSubscriber:: event " + eventname);
                    /** event pipelining components just takes a step ahead to summary
                     *  event propertyes which lies in base of event and event propertyes
                     *  pipelining is done to ensure that each events has summary propertyes
                     *  in proper way. Summary events are inserted before sending these agragated 
                     *  properties             
                     * */
                    _state.AnalyticsEventsForEventPropertyBeforeEvent.OnNext(eventname);
                    // Runs between the two notifications, so the after subject fires only when
                    // DoAnalytics returns normally.
                    DoAnalytics(eventname);
                    _state.AnalyticsEventsForEventPropertyAfterEvent.OnNext(eventname);
                }
                catch(Exception e)
                {
                    // Only the exception message goes to Unity's console through Debug.Log, not
                    // through MiviVo like the other log lines here.
                    Debug.Log("Analytics Manager exception:" + e.Message);
                }
            }).Subscribe();

    }

    /// <summary>
    /// Calls UpdateUserProperty and HandlePowerUsers before the switch for every event, so derived
    /// events are emitted before this event's own logging. Many cases call UpdateUserProperty a
    /// second time just before logging. Events with no case, or with an empty case, get only those
    /// two common steps.
    /// </summary>
    private void DoAnalytics(eAnalyticsEvent eventname)
    {
        _LPAnalytics.UpdateUserProperty();
        HandlePowerUsers(eventname);

        // The cases fall into three kinds: LogEvent with an EventBuilder result built from _state,
        // Firebase SafeLogEvents with an event name plus an error event name, and plain counter
        // increments that send nothing.
        switch(eventname)
        {
            case eAnalyticsEvent.JUST_BEFORE_GAME_LAUNCH:
                _LPAnalytics.SetFirstLaunchOneTimeProperties();
                break;
            case eAnalyticsEvent.GAME_LAUNCH:
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.GameLaunch(_state));
                break;
            case eAnalyticsEvent.MODE_SELECTED:
                // The Firebase name is the prefix plus the current mode, lowercased, read from the
                // store when the event is handled rather than when it was published.
                _LPFirebaseAnalytics
                    .SafeLogEvents(
                        AnalyticsConstant.FireBaseEvents.Mode_SELECTED + LPUnidux.LPStore.State.Mode.CurrentMode.ToString().ToLower(),
                        AnalyticsConstant.FireBaseEvents.ERROR_MODE_SELECTION);
                break;
            case eAnalyticsEvent.CHOICE_SELECTED:
                // The suffix is the current choice as its lowercased enum text, read from the
                // store at handling time.
                _LPFirebaseAnalytics
                    .SafeLogEvents(
                        AnalyticsConstant.FireBaseEvents.CHOICE_SELECTED + LPUnidux.LPStore.State.Choice.CurrentChoice.ToString().ToLower(),
                        AnalyticsConstant.FireBaseEvents.ERROR_CHOICE_SELECTED);
                break;
            case eAnalyticsEvent.ONLINE_CHOICE_SELECTED:
                _LPFirebaseAnalytics
                    .SafeLogEvents(
                        AnalyticsConstant.FireBaseEvents.ONLINE_CHOICE_SELECTED,
                        AnalyticsConstant.FireBaseEvents.ERROR_CHOICE_SELECTED);
                break;

            // These empty cases do nothing beyond the common user-property refresh and power-user
            // handling at the top of the method.
            case eAnalyticsEvent.CHOICE_DETAIL_SELECTED:
                break;
            case eAnalyticsEvent.TABLE_DOES_NOT_EXIST:
                break;
            case eAnalyticsEvent.ENTER_HOME_SCREEN:
                break;
            case eAnalyticsEvent.FB_LOGIN_INITIATED:
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.FbLoginInitiate(_state));
                _LPFirebaseAnalytics
                    .SafeLogEvents(
                        AnalyticsConstant.FireBaseEvents.FBLOGIN_INITIATED,
                        AnalyticsConstant.FireBaseEvents.ERROR_FBLOGIN_INITIATED);
                break;
            case eAnalyticsEvent.FB_LOGIN_COMPLETED:
                _LPAnalytics.UpdateUserProperty();
	            _LPAnalytics.LogEvent(EventBuilder.FbLoginComplete(_state));
                _LPFirebaseAnalytics
                    .SafeLogEvents(
                        AnalyticsConstant.FireBaseEvents.FBLOGIN_COMPLETED,
                        AnalyticsConstant.FireBaseEvents.ERROR_FBLOGIN_COMPLETED);
                break;
            case eAnalyticsEvent.ENTER_HOME_CHOICE:
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.EnterHomeScreenChoiceSelect(_state));
                break;
	        case eAnalyticsEvent.GAME_INITIATED:
		        // Stores the local time of initiation in the shared state before GameInitiate is
		        // built, so the builder and later events can use it.
		        _state._GameInitiateTime = System.DateTime.Now;
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.GameInitiate(_state));
                _LPFirebaseAnalytics
                    .SafeLogEvents(
                        AnalyticsConstant.FireBaseEvents.GAME_INTIALIZED,
                        AnalyticsConstant.FireBaseEvents.ERROR_GAME_INTIALIZED);
		        break;

            case eAnalyticsEvent.MATCH_FOUND:
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.MatchFound(_state));
                _LPFirebaseAnalytics
                    .SafeLogEvents(
                        AnalyticsConstant.FireBaseEvents.MATCH_FOUND,
                        AnalyticsConstant.FireBaseEvents.ERROR_MATCH_FOUND);
                break;

            case eAnalyticsEvent.GAME_START:
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.GameStart(_state));
                break;

            case eAnalyticsEvent.DICE_ROLL:
                // The counter cases only increment the value in the shared state and send nothing
                // here. The accumulated counts are left in _state for other code to read.
                _state._eventCounters[eAnalyticsEvent.DICE_ROLL]++;
                break;

            case eAnalyticsEvent.FIRST_DICE_ROLL:
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.FirstDiceRoll(_state));
                break;

            case eAnalyticsEvent.CUT_OTHER:
                _state._eventCounters[eAnalyticsEvent.CUT_OTHER]++;
                break;

            case eAnalyticsEvent.CUT_SELF:
                _state._eventCounters[eAnalyticsEvent.CUT_SELF]++;
                break;

            case eAnalyticsEvent.HOME_SELF:
                _state._eventCounters[eAnalyticsEvent.HOME_SELF]++;
                break;

            case eAnalyticsEvent.HOME_STRETCH_SELF:
                _state._eventCounters[eAnalyticsEvent.HOME_STRETCH_SELF]++;
                break;

            case eAnalyticsEvent.FIRST_TOKEN_MOVE:
                _state._eventCounters[eAnalyticsEvent.FIRST_TOKEN_MOVE]++;
                break;

            // No counter or log for token unlock, unlike the neighbouring gameplay events.
            case eAnalyticsEvent.TOKEN_UNLOCK:
                break;

            case eAnalyticsEvent.FREEHIT_INITATED:
                _state._eventCounters[eAnalyticsEvent.FREEHIT_INITATED]++;
                break;

            case eAnalyticsEvent.FREEHIT_SCORE:
                _state._eventCounters[eAnalyticsEvent.FREEHIT_SCORE]++;
                break;

                case eAnalyticsEvent.ALL_OUT_SELF:
                _state._eventCounters[eAnalyticsEvent.ALL_OUT_SELF]++;
                break;

            case eAnalyticsEvent.TIE_BREAKER:
                _state._eventCounters[eAnalyticsEvent.TIE_BREAKER]++;
                break;

            case eAnalyticsEvent.DOUBLE_SIX_SELF:
                _state._eventCounters[eAnalyticsEvent.DOUBLE_SIX_SELF]++;
                break;

            case eAnalyticsEvent.SCORE_MILESTONE:
                _state._eventCounters[eAnalyticsEvent.SCORE_MILESTONE]++;
                break;

            case eAnalyticsEvent.TOKEN_CANT_MOVE:
                _state._eventCounters[eAnalyticsEvent.TOKEN_CANT_MOVE]++;
                break;

            case eAnalyticsEvent.HOME_STRETCH_OPEN:
                break;

            case eAnalyticsEvent.EMOJI_SELF:
                break;

            case eAnalyticsEvent.CANT_ENTER_HOME_STRETCH:
                break;

            // Sent only if the current checkpoint's flag in PersistentDB is not yet set; see
            // HandleRepetation.
            case eAnalyticsEvent.TALKTIME_N:
                HandleRepetation(_state, () =>
                {
                    _LPAnalytics.UpdateUserProperty();
                    _LPAnalytics.LogEvent(EventBuilder.TalktimeN(_state));
                    // TalktimeN is built a second time only to take its event name, which is
                    // lowercased for Firebase, so both loggers get the same checkpoint's event.
                    string firebaseTalkTimeEvent = EventBuilder.TalktimeN(_state).eventname.ToLower();
                    _LPFirebaseAnalytics.
                        SafeLogEvents(
                            firebaseTalkTimeEvent,
                            AnalyticsConstant.FireBaseEvents.ERROR_IN_SENDING_TALKTIME_N );
                });
                break;

            case eAnalyticsEvent.GAME_SERVER_NOT_RESPONDING:
                _LPFirebaseAnalytics
                    .SafeLogEvents(
                        AnalyticsConstant.FireBaseEvents.GAME_SERVER_NOT_RESPONDING,
                        AnalyticsConstant.FireBaseEvents.ERROR_GAME_SERVER_NOT_RESPONDING);
                break;

            case eAnalyticsEvent.GAME_COMPLETED:
                _LPAnalytics.UpdateUserProperty();                
                _LPAnalytics.LogEvent(EventBuilder.GameComplete(_state));
                _LPFirebaseAnalytics
                    .SafeLogEvents(
                        AnalyticsConstant.FireBaseEvents.GAME_COMPLETED,
                        AnalyticsConstant.FireBaseEvents.ERROR_GAME_COMPLETED);
                break;

            // Win and loss only refresh user properties; no event is sent for them here.
            case eAnalyticsEvent.GAME_WON:
                _LPAnalytics.UpdateUserProperty();
                break;

            case eAnalyticsEvent.GAME_LOST:
                _LPAnalytics.UpdateUserProperty();
                break;

            case eAnalyticsEvent.GAME_QUIT:
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.GameQuit(_state));
                _LPFirebaseAnalytics
                    .SafeLogEvents(
                        AnalyticsConstant.FireBaseEvents.GAME_QUIT,
                        AnalyticsConstant.FireBaseEvents.ERROR_GAME_QUIT);
                // GAME_QUIT also goes to AppsFlyer with no parameters, whatever the current
                // choice; the online-only quit handling is in HandlePowerUsers.
                LPAppsFlyerAnalytics.GetInstance().SafeLogEvents(LPAppsFlyerAnalytics.AF_GAME_QUIT_EVENT, new Dictionary<string, string>());
                break;

            case eAnalyticsEvent.GAME_DISCONNECTED_INGAME:
                _LPAnalytics.UpdateUserProperty();
                _LPFirebaseAnalytics
                    .SafeLogEvents(
                        AnalyticsConstant.FireBaseEvents.NO_INTERNET_CONNECTION,
                        AnalyticsConstant.FireBaseEvents.ERROR_NO_INTERNET_CONNECTION);
                break;

            case eAnalyticsEvent.GAME_COMPLETION_REMATCH:
                _LPAnalytics.UpdateUserProperty();
                _LPFirebaseAnalytics
                    .SafeLogEvents(
                        AnalyticsConstant.FireBaseEvents.REMATCH_TRIGGERED,
                        AnalyticsConstant.FireBaseEvents.ERROR_REMATCH_TRIGGERED);
                break;

            case eAnalyticsEvent.GAME_COMPLETION_HOME:
                _LPAnalytics.UpdateUserProperty();
                break;

            case eAnalyticsEvent.APP_QUIT:
                _LPAnalytics.UpdateUserProperty();
                break;

            case eAnalyticsEvent.AGORA_SERVER_NOT_RESPONDING:
                _LPAnalytics.UpdateUserProperty();
                _LPFirebaseAnalytics
                    .SafeLogEvents(
                        AnalyticsConstant.FireBaseEvents.AGORA_SERVER_NOT_RESPONDING,
                        AnalyticsConstant.FireBaseEvents.ERROR_AGORA_SERVER_NOT_RESPONDING);
                break;

            case eAnalyticsEvent.ANDROID_PERMISSION_FLOW:
                _LPFirebaseAnalytics
                    .SafeLogEvents(
                        AnalyticsConstant.FireBaseEvents.ANDROID_PERISSION_FLOW,
                        AnalyticsConstant.FireBaseEvents.ERROR_ANDROID_PERISSION_FLOW);
                break;

            case eAnalyticsEvent.AUDIOCHAT_PERMISSION_RESULT:
                _LPFirebaseAnalytics
                    .SafeLogEvents(
                        AnalyticsConstant.FireBaseEvents.AUDIOCHAT_PERMISSION_RESULT + LPUnidux.LPState.AudioChatPermissionState.isEnabled.ToString().ToLower(),
                        AnalyticsConstant.FireBaseEvents.ERROR_AUDIOCHAT_PERMISSION_RESULT);
                break;

            case eAnalyticsEvent.FTUE_INTRO_INITIATED:
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.FTUE_intro_initiated(_state));
                break;

            case eAnalyticsEvent.FTUE_WAITING_INITIATED:
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.FTUE_waiting_initiated(_state));
                break;

            case eAnalyticsEvent.FTUE_MATCHMAKING_INITIATED:
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.FTUE_matchmaking_initiated(_state));
                break;
            case eAnalyticsEvent.FTUE_APOLOGY_INITIATED:
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.FTUE_apology_initiated(_state));
                break;

            case eAnalyticsEvent.FIRST_SESSION_MATCH_STARTED:
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.FirstSessionMatchStarted(_state));
                break;
            case eAnalyticsEvent.FIRST_SESSION_MATCH_FAILED:
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.FirstSessionMatchFailed(_state));
                break;

            case eAnalyticsEvent.FIRST_SESSION_MATCH_COMPLETE:
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.FirstSessionMatchComplete(_state));
                break;

                case eAnalyticsEvent.FIRST_SESSION_MATCH_QUIT:
                _LPAnalytics.UpdateUserProperty();
                _LPAnalytics.LogEvent(EventBuilder.FirstSessionMatchQuit(_state));
                break;
            // The only logging case without a UpdateUserProperty call of its own, so it relies on
            // the refresh at the top of the method.
            case eAnalyticsEvent.SHARE_CLICKED:
                _LPAnalytics.LogEvent(EventBuilder.ShareClicked(_state));
                break;
        }
    }

    /// <summary>
    /// Emits derived events through NextAnalyticEvent, depending on the choice in the store. For
    /// GAME_START, ONLINE_MULTIPLAYER leads to ONLINE_GAME_START, while NONE or VS_COMPUTER lead to
    /// OFFLINE_GAME_START, and any other choice emits nothing. GAME_QUIT and GAME_COMPLETED emit
    /// only for online play.
    /// </summary>
    private void HandlePowerUsers(eAnalyticsEvent e)
    {
        switch (e)
        {
            case eAnalyticsEvent.GAME_START:
                if (LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
                {
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.ONLINE_GAME_START);
                    // The counter is read after NextAnalyticEvent returns, and its value is sent
                    // as a string property on the AppsFlyer online start event.
                    LPAppsFlyerAnalytics.GetInstance().SafeLogEvents(
                        LPAppsFlyerAnalytics.AF_ONLINE_GAME_START_EVENT,
                        new Dictionary<string, string>
                        {
                            { LPAppsFlyerAnalytics.AF_ONLINE_GAME_START_COUNTER_EVENT_PROPERTY, AnalyticsState.getInstance()._OnlineGameStartCounter.GetValue().ToString() },
                        });
                }
                else if (LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.NONE || LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.VS_COMPUTER)
                {
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.OFFLINE_GAME_START);
                    // The offline start goes to AppsFlyer with an empty property set and no
                    // counter.
                    LPAppsFlyerAnalytics.GetInstance().SafeLogEvents(LPAppsFlyerAnalytics.AF_OFFLINE_GAME_START_EVENT, new Dictionary<string, string> { });
                }
                break;

            case eAnalyticsEvent.GAME_QUIT:
                // Only online quits produce a derived event; offline quits send nothing extra from
                // here.
                if (LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
                {
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.ONLINE_GAME_QUIT);
                }
				break;

            case eAnalyticsEvent.GAME_COMPLETED:
                if (LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
                {
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.ONLINE_GAME_COMPLETED);
                    // Sends the online completed counter, read after the derived event is emitted,
                    // as a string property.
                    LPAppsFlyerAnalytics.GetInstance().SafeLogEvents(
                        LPAppsFlyerAnalytics.AF_ONLINE_GAME_COMPLETE_EVENT,
                        new Dictionary<string, string>
                        {
                            { LPAppsFlyerAnalytics.AF_ONLINE_GAMES_COMPLETE_COUNTER_EVENT_PROPERTY, AnalyticsState.getInstance()._OnlineGameCompletedCounter.GetValue().ToString() },
                        });
                }
                break;

            case eAnalyticsEvent.GAME_START_WITH_HUMAN:
                // The existence check keeps the first recorded value. With a counter of 7 at the
                // first human match, 7 stays stored even after later matches raise the counter.
                if (!PersistentDB.getInstance().Has(KEY_NO_OF_MATCHES_FIRST_HUMAN))
                {
                    long val = AnalyticsState.getInstance()._OnlineGameStartCounter.GetValue();
                    PersistentDB.getInstance().Set(KEY_NO_OF_MATCHES_FIRST_HUMAN, val);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Builds the checkpoint key, reads its flag with false as the default, runs the action only
    /// when the flag is false, and then stores true. If the action throws, the Set is skipped, so
    /// the flag stays false and a later event for the same checkpoint tries again.
    /// </summary>
    private void HandleRepetation(AnalyticsState state, System.Action onNoRepetation)
    {
        string key = TALKTIME_SUFFIX_KEY + state._talktimeCheckpoint.ToString();
        bool isEventSentBefore = PersistentDB.getInstance().Get(key, false);
        if (!isEventSentBefore)
        {
            onNoRepetation.Invoke();
            PersistentDB.getInstance().Set(key, true);
        }
    }

    /// <summary>
    /// Returns autoplay moves as a percentage of human moves from the stored counts. For example, 3
    /// autoplay and 12 human moves give 25, and 15 autoplay and 10 human give 150, so results above
    /// 100 are possible. When the human count is 0, it logs an error and returns -1 instead.
    /// </summary>
    internal float GetAutoPlayVsHumanMovePercent()
    {
        float AutoplayToHumanRatio = 0;
        // Both counts default to 0 when their keys were never stored, so a fresh install takes the
        // -1 path.
        int intAutoplayCount = PersistentDB.getInstance().Get<int>("autoplay_moves_count", 0);
        int intHumanCount = PersistentDB.getInstance().Get<int>("human_moves_count", 0);

        if (intHumanCount != 0)
            AutoplayToHumanRatio = ((float)intAutoplayCount / (float)intHumanCount) * 100;
        else
        {
            MiviVo.Error("Divide by zero in GetAutoPlayVsHumanMovePercent");
            AutoplayToHumanRatio = -1;

        }
        return AutoplayToHumanRatio;       
    }
}
