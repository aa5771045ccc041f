using System;
using System.Collections.Generic;
using TeldaLio;

/// <summary>
/// The free-coin ad reward: a rewarded video can be watched for coins once per interval (an hour unless CoMa says
/// otherwise); the amount climbs CoMa's ad reward ladder with each reward claimed. The next reward time and the
/// count of rewards are kept in the PersistentDB.
/// </summary>
public class LPAdManager
{
    private static LPAdManager _Instance = null;

    public static string NEXT_REWARD_TS_KEY = "lp_ad_next_reward_ts";
    public static string REWARDS_CLAIMED_KEY = "lp_ad_rewards_claimed";
    public static long DEFAULT_AD_INTERVAL_SECONDS = 3600;
    public static List<long> DEFAULT_AD_REWARD_LADDER = new List<long> { 50 };

    private LPAdManager()
    {
    }

    public static LPAdManager getInstance()
    {
        if (_Instance == null)
        {
            _Instance = new LPAdManager();
        }
        return _Instance;
    }

    private CoMaClient GetComa()
    {
        return CoMaClient.getInstance(UniversalStaticConfiguration.getInstance());
    }

    public RewardState GetHourlyRewardState()
    {
        return GetNextRewardTimeLeft() <= 0 ? RewardState.Available : RewardState.NotAvailable;
    }

    // Seconds until the next ad reward can be claimed; 0 when it can be now.
    public long GetNextRewardTimeLeft()
    {
        long nextRewardTs = PersistentDB.getInstance().Get<long>(NEXT_REWARD_TS_KEY, 0);
        return Math.Max(0, nextRewardTs - Utilities.LocalCurrentEpochInSeconds());
    }

    public long GetAdWatchReward()
    {
        List<long> ladder = GetComa().Get<List<long>>(ComaStrings.AD_REWARD_LADDER, string.Empty, null);
        if (ladder == null || ladder.Count == 0)
        {
            ladder = DEFAULT_AD_REWARD_LADDER;
        }
        int claimed = PersistentDB.getInstance().Get<int>(REWARDS_CLAIMED_KEY, 0);
        return ladder[Math.Min(claimed, ladder.Count - 1)];
    }

    // Shows a rewarded video; onRewarded runs once it was watched to the end.
    public void ShowRewardedVideo(Action onRewarded)
    {
        MMAdManager.Instance.ShowRewardedVideo(onRewarded);
    }

    // The reward was credited: the next one waits for the interval.
    public void UpdateSuccessfulAdwatch()
    {
        long interval = GetComa().Get<long>(ComaStrings.AD_INTERVAL, string.Empty, DEFAULT_AD_INTERVAL_SECONDS);
        PersistentDB db = PersistentDB.getInstance();
        db.Set<int>(REWARDS_CLAIMED_KEY, db.Get<int>(REWARDS_CLAIMED_KEY, 0) + 1);
        db.Set<long>(NEXT_REWARD_TS_KEY, Utilities.LocalCurrentEpochInSeconds() + interval);
    }
}
