/*
 * Requests local notifications by writing marker entries into PersistentDB under specific tags,
 * for a free-coin reminder, a test notification and eight retention notifications. Initialize
 * hooks MMWrapperBS.OnComaDone, which runs the local notification scheduler over the active list
 * and tag and then obtains the CoMaClient. The free-coin path keeps a start checkpoint and an
 * elapsed value in epoch seconds, so a rescheduled notification can carry over time that has
 * already passed. CreateNewFreeCoinNotification reads _cm, so it depends on OnComaDone having
 * fired first.
 */
using System;
using Zenject;
using UnityEngine;
using TeldaLio;

public class NotificationManager : IInitializable
{
    #region variables declaration

    static string ACTIVE_NOTIFICATION_LIST = "active-notifications-list";
    static string ACTIVE_NOTIFICATION_TAG = "active-notification";
    static string LAST_FREE_COIN_NOTIFICATION_EPOCH_SECONDS = "last-free-coin-notification-epoch-seconds";
    static string FREE_COIN_NOTIFICATION_ELAPSED_EPOCH_SECONDS = "free-coin-notification-elapsed-epoch-seconds";
    static string TIME_TO_FREE_NOTIFICATION = "time_to";
    /// <summary>
    /// Fallback passed to the config lookup when no "time_to" value exists for the free-coin tag.
    /// </summary>
    static long DEFAULT_SCHEDULE_FREE_COIN_NOTIFICATION = 240;

    //free coin notification
    static string FREE_COIN_NOTIFICATION_KEY = "free-coin-notification-key";
    static string FREE_NOTIFICATION_TAG = "free-coin-notification-tag";
    static string ACTIVE_FREE_NOTIFICATION_TAG = "notif_test1";

    //instant notification
    static string TEST_NOTIFICATION_KEY = "test-notification-key";
    static string TEST_NOTIFICATION_TAG = "test-notification-TAG";
    static string ACTIVE_TEST_NOTIFICATION_TAG = "notif_test2";

    static string D1_RETENTION_STATE_KEY = "d1_retention_state_key";
    static string D2_RETENTION_STATE_KEY = "d2_retention_state_key";
    static string D3_RETENTION_STATE_KEY = "d3_retention_state_key";
    static string D5_RETENTION_STATE_KEY = "d5_retention_state_key";
    static string D7_RETENTION_STATE_KEY = "d7_retention_state_key";
    static string D10_RETENTION_STATE_KEY = "d10_retention_state_key";
    static string D14_RETENTION_STATE_KEY = "d14_retention_state_key";
    static string D20_RETENTION_STATE_KEY = "d20_retention_state_key";

    static string D1_RETENTION_STATE_TAG = "d1_retention_state_tag";
    static string D2_RETENTION_STATE_TAG = "d2_retention_state_tag";
    static string D3_RETENTION_STATE_TAG = "d3_retention_state_tag";
    static string D5_RETENTION_STATE_TAG = "d5_retention_state_tag";
    static string D7_RETENTION_STATE_TAG = "d7_retention_state_tag";
    static string D10_RETENTION_STATE_TAG = "d10_retention_state_tag";
    static string D14_RETENTION_STATE_TAG = "d14_retention_state_tag";
    static string D20_RETENTION_STATE_TAG = "d20_retention_state_tag";

    static string D1_RETENTION_SCHEDULE_TAG = "d1_retention_schedule_tag";
    static string D2_RETENTION_SCHEDULE_TAG = "d2_retention_schedule_tag";
    static string D3_RETENTION_SCHEDULE_TAG = "d3_retention_schedule_tag";
    static string D5_RETENTION_SCHEDULE_TAG = "d5_retention_schedule_tag";
    static string D7_RETENTION_SCHEDULE_TAG = "d7_retention_schedule_tag";
    static string D10_RETENTION_SCHEDULE_TAG = "d10_retention_schedule_tag";
    static string D14_RETENTION_SCHEDULE_TAG = "d14_retention_schedule_tag";
    static string D20_RETENTION_SCHEDULE_TAG = "d20_retention_schedule_tag";

    private CoMaClient _cm;
    private static int PLACEHOLDER_KEY_FREE_COIN;
    private static Action boq;

    #endregion


    public void Initialize()
    {
        MMWrapperBS.OnComaDone -= () =>{ LocalNotificationManager.LocalNotificationScheduler(UniversalStaticConfiguration.getInstance(), ACTIVE_NOTIFICATION_LIST, ACTIVE_NOTIFICATION_TAG); };
        
        // Each time the sync completes, pending notifications are scheduled from the active list
        // and tag, and the config client used by the free-coin code is fetched.
        MMWrapperBS.OnComaDone += () =>
        {
            LocalNotificationManager.LocalNotificationScheduler(UniversalStaticConfiguration.getInstance(), ACTIVE_NOTIFICATION_LIST, ACTIVE_NOTIFICATION_TAG);
            Debug.LogError("coma sync done");
            _cm = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance());
        };
    }

    public void ReScheduleFreeCoinNotification()
    {
        // Defaults to 0 when no checkpoint was saved, so in that case the elapsed value equals the
        // full current epoch count.
        long lastFreeCoinNotificationEpoch = PersistentDB.getInstance().Get<long>(LAST_FREE_COIN_NOTIFICATION_EPOCH_SECONDS, 0, true, "DEFAULT");
        long currentEpoch = GetEpochTimeForCurrent();
        // For example, a checkpoint of 1000 and a current time of 1600 give 600. That value is
        // stored while the checkpoint stays at 1000.
        long elapsedEpochForCurrentNotification = currentEpoch - lastFreeCoinNotificationEpoch;
        
        Debug.LogError("elapsedEpochForCurrentNotification = " + elapsedEpochForCurrentNotification);
        
        // Passing false keeps the original checkpoint, so repeated reschedules keep measuring from
        // the same start.
        CreateNewFreeCoinNotification(elapsedEpochForCurrentNotification, false);
    }
    
    /// <summary>
    /// With the defaults (elapsed 0, reset true), this starts a fresh cycle whose checkpoint is the
    /// current time.
    /// </summary>
    public void CreateNewFreeCoinNotification(long elapsedTime = 0, bool resetStartTime = true)
    {
        //save the time that has passed
        PersistentDB.getInstance().Set<long>(FREE_COIN_NOTIFICATION_ELAPSED_EPOCH_SECONDS, elapsedTime, true, ACTIVE_FREE_NOTIFICATION_TAG);
        
        if (resetStartTime)
        {
            // save epoch time as checkpoint
            long currentEpoch = GetEpochTimeForCurrent();
            PersistentDB.getInstance().Set<long>(LAST_FREE_COIN_NOTIFICATION_EPOCH_SECONDS, currentEpoch, true, "DEFAULT");
        }

        //create notification
        PersistentDB.getInstance().Set<string>(FREE_COIN_NOTIFICATION_KEY, "value", true, FREE_NOTIFICATION_TAG);
        
        // The value is only read and logged here. It is not used to schedule anything in this
        // method.
        var timeTo = _cm.Get<long>(TIME_TO_FREE_NOTIFICATION, ACTIVE_FREE_NOTIFICATION_TAG, DEFAULT_SCHEDULE_FREE_COIN_NOTIFICATION);
        Debug.LogError("start_notification_timeTo = " + timeTo);
    }

    public void CreateInstantNotification()
    {
        PersistentDB.getInstance().Set<string>(TEST_NOTIFICATION_KEY, "value", true, TEST_NOTIFICATION_TAG);
    }
    
    /// <summary>
    /// Writes one marker per retention day (1, 2, 3, 5, 7, 10, 14 and 20), each under its own tag.
    /// </summary>
    public void ScheduleNotificationsForRetention()
    {
        //D1 notification
        PersistentDB.getInstance().Set<string>(D1_RETENTION_STATE_KEY, "value", true, D1_RETENTION_STATE_TAG);
        
        //D2 notification
        PersistentDB.getInstance().Set<string>(D2_RETENTION_STATE_KEY, "value", true, D2_RETENTION_STATE_TAG);
        
        //D3 notification
        PersistentDB.getInstance().Set<string>(D3_RETENTION_STATE_KEY, "value", true, D3_RETENTION_STATE_TAG);
        
        //D5 notification
        PersistentDB.getInstance().Set<string>(D5_RETENTION_STATE_KEY, "value", true, D5_RETENTION_STATE_TAG);
        
        //D7 notification
        PersistentDB.getInstance().Set<string>(D7_RETENTION_STATE_KEY, "value", true, D7_RETENTION_STATE_TAG);
        
        //D10 notification
        PersistentDB.getInstance().Set<string>(D10_RETENTION_STATE_KEY, "value", true, D10_RETENTION_STATE_TAG);
        
        //D14 notification
        PersistentDB.getInstance().Set<string>(D14_RETENTION_STATE_KEY, "value", true, D14_RETENTION_STATE_TAG);
        
        //D20 notification
        PersistentDB.getInstance().Set<string>(D20_RETENTION_STATE_KEY, "value", true, D20_RETENTION_STATE_TAG);
        
        Debug.LogError("All daily retantion notifications scheduled");
    }

    private long GetEpochTimeForCurrent()
    {
        // The epoch is built as local time and compared with DateTime.Now. The result therefore
        // counts local wall-clock seconds, which differ from a UTC Unix timestamp by the local
        // offset. The values stay consistent with each other because they all come from this
        // method.
        DateTime epochStart = new DateTime(1970,1,1,0,0,0,DateTimeKind.Local);
        var epoch = (long)(DateTime.Now - epochStart).TotalSeconds;
        return epoch;
    }
}
