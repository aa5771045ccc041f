// Stand-in for the IronSource ads SDK (global IronSource, IronSourceEvents...): no ads shown; loads succeed and a show reports a completed view through the IronSourceEvents callbacks on the main thread.
using System;
using UnityEngine;

public class IronSourceError
{
    readonly int code;
    readonly string description;

    public IronSourceError(int errorCode, string errorDescription) { code = errorCode; description = errorDescription; }
    public int getCode() { return code; }
    public string getDescription() { return description; }
    public int getErrorCode() { return code; }
    public override string ToString() { return code + " : " + description; }
}

public class IronSourcePlacement
{
    readonly string placementName;
    readonly string rewardName;
    readonly int rewardAmount;

    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        this.placementName = placementName;
        this.rewardName = rewardName;
        this.rewardAmount = rewardAmount;
    }

    public string getPlacementName() { return placementName; }
    public string getRewardName() { return rewardName; }
    public int getRewardAmount() { return rewardAmount; }
    public override string ToString() { return placementName + " : " + rewardName + " : " + rewardAmount; }
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");
    public static readonly IronSourceBannerSize LARGE = new IronSourceBannerSize("LARGE");
    public static readonly IronSourceBannerSize RECTANGLE = new IronSourceBannerSize("RECTANGLE");
    public static readonly IronSourceBannerSize SMART = new IronSourceBannerSize("SMART");

    public string Description { get; private set; }
    public IronSourceBannerSize(string description) { Description = description; }
}

public enum IronSourceBannerPosition { TOP = 1, BOTTOM = 2 }

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
    public const string OFFERWALL = "offerwall";
    public const string BANNER = "banner";
}

public static class IronSourceEvents
{
    public static event Action onBannerAdLoadedEvent;
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;
    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    internal static void BannerLoaded() { onBannerAdLoadedEvent?.Invoke(); }
    internal static void BannerLoadFailed(IronSourceError e) { onBannerAdLoadFailedEvent?.Invoke(e); }
    internal static void InterstitialReady() { onInterstitialAdReadyEvent?.Invoke(); }
    internal static void InterstitialLoadFailed(IronSourceError e) { onInterstitialAdLoadFailedEvent?.Invoke(e); }
    internal static void InterstitialShown()
    {
        onInterstitialAdOpenedEvent?.Invoke();
        onInterstitialAdShowSucceededEvent?.Invoke();
        onInterstitialAdClosedEvent?.Invoke();
    }
    internal static void InterstitialShowFailed(IronSourceError e) { onInterstitialAdShowFailedEvent?.Invoke(e); }
    internal static void RewardedAvailability(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }
    internal static void RewardedShown(IronSourcePlacement placement)
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdStartedEvent?.Invoke();
        onRewardedVideoAdEndedEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
        onRewardedVideoAdClosedEvent?.Invoke();
    }
    internal static void RewardedShowFailed(IronSourceError e) { onRewardedVideoAdShowFailedEvent?.Invoke(e); }
}

public class IronSource
{
    static readonly IronSource agent = new IronSource();

    bool initialized;
    bool interstitialReady;
    bool bannerLoaded;

    public static IronSource Agent { get { return agent; } }

    public void init(string appKey) { init(appKey, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.BANNER); }
    public void init(string appKey, params string[] adUnits)
    {
        Debug.Log("IronSource.init " + appKey + " [" + string.Join(",", adUnits) + "]");
        initialized = true;
        Engine.Post(() => IronSourceEvents.RewardedAvailability(true));
    }

    public void onApplicationPause(bool isPaused) { Debug.Log("IronSource.onApplicationPause " + isPaused); }
    public void setAdaptersDebug(bool enabled) { Debug.Log("IronSource.setAdaptersDebug " + enabled); }
    public void validateIntegration() { Debug.Log("IronSource.validateIntegration"); }
    public void setUserId(string userId) { Debug.Log("IronSource.setUserId " + userId); }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        Debug.Log("IronSource.loadBanner " + size.Description + " " + position);
        bannerLoaded = initialized;
        if (initialized) Engine.Post(IronSourceEvents.BannerLoaded);
        else Engine.Post(() => IronSourceEvents.BannerLoadFailed(NotInitialized()));
    }
    public void displayBanner() { Debug.Log("IronSource.displayBanner" + (bannerLoaded ? "" : " (none loaded)")); }
    public void hideBanner() { Debug.Log("IronSource.hideBanner"); }
    public void destroyBanner() { Debug.Log("IronSource.destroyBanner"); bannerLoaded = false; }

    public void loadInterstitial()
    {
        Debug.Log("IronSource.loadInterstitial");
        interstitialReady = initialized;
        if (initialized) Engine.Post(IronSourceEvents.InterstitialReady);
        else Engine.Post(() => IronSourceEvents.InterstitialLoadFailed(NotInitialized()));
    }
    public bool isInterstitialReady() { return interstitialReady; }
    public void showInterstitial() { showInterstitial("DefaultInterstitial"); }
    public void showInterstitial(string placementName)
    {
        Debug.Log("IronSource.showInterstitial " + placementName + (interstitialReady ? "" : " (not ready)"));
        if (!interstitialReady)
        {
            Engine.Post(() => IronSourceEvents.InterstitialShowFailed(new IronSourceError(509, "Show Fail - No ads to show")));
            return;
        }
        interstitialReady = false;
        Engine.Post(IronSourceEvents.InterstitialShown);
    }

    public bool isRewardedVideoAvailable() { return initialized; }
    public void showRewardedVideo() { showRewardedVideo("DefaultRewardedVideo"); }
    public void showRewardedVideo(string placementName)
    {
        Debug.Log("IronSource.showRewardedVideo " + placementName + (initialized ? "" : " (not available)"));
        if (!initialized)
        {
            Engine.Post(() => IronSourceEvents.RewardedShowFailed(new IronSourceError(509, "Show Fail - No ads to show")));
            return;
        }
        var placement = new IronSourcePlacement(placementName, "Virtual Item", 1);
        Engine.Post(() => IronSourceEvents.RewardedShown(placement));
    }

    static IronSourceError NotInitialized() { return new IronSourceError(508, "Init failure of the mediation/network: not initialized"); }
}
