using System;

namespace TeldaLio
{
    /// <summary>
    /// The ads of the game over IronSource: the top banner, interstitials (their outcome told through the
    /// OnInterstitial* actions the caller sets) and rewarded videos. Made once by the project context.
    /// </summary>
    public class MMAdManager
    {
        public static MMAdManager Instance = null;

        public static string IRONSOURCE_APP_KEY = "YOUR_IRONSOURCE_APP_KEY";

        public Action OnInterstitialLoadSuccess { get; set; }
        public Action OnInterstitialLoadFailure { get; set; }
        public Action OnInterstitialAdShowSuccess { get; set; }
        public Action OnInterstitialAdShowFailure { get; set; }

        private bool IsInitialized = false;
        private bool IsBannerShown = false;
        private Action OnRewardedVideoRewarded = null;

        public MMAdManager()
        {
            Instance = this;
        }

        public void Initialize()
        {
            if (IsInitialized)
            {
                return;
            }
            IsInitialized = true;

            IronSourceEvents.onBannerAdLoadedEvent += () =>
            {
                IronSource.Agent.displayBanner();
            };
            IronSourceEvents.onBannerAdLoadFailedEvent += error =>
            {
                IsBannerShown = false;
                MiviVo.Warning("MMAdManager: banner failed to load: ", error);
            };
            IronSourceEvents.onInterstitialAdReadyEvent += () => Invoke(OnInterstitialLoadSuccess);
            IronSourceEvents.onInterstitialAdLoadFailedEvent += error =>
            {
                MiviVo.Warning("MMAdManager: interstitial failed to load: ", error);
                Invoke(OnInterstitialLoadFailure);
            };
            IronSourceEvents.onInterstitialAdShowSucceededEvent += () => Invoke(OnInterstitialAdShowSuccess);
            IronSourceEvents.onInterstitialAdShowFailedEvent += error =>
            {
                MiviVo.Warning("MMAdManager: interstitial failed to show: ", error);
                Invoke(OnInterstitialAdShowFailure);
            };
            IronSourceEvents.onRewardedVideoAdRewardedEvent += placement =>
            {
                Action onRewarded = OnRewardedVideoRewarded;
                OnRewardedVideoRewarded = null;
                Invoke(onRewarded);
            };
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += error =>
            {
                OnRewardedVideoRewarded = null;
                MiviVo.Warning("MMAdManager: rewarded video failed to show: ", error);
            };

            IronSource.Agent.init(IRONSOURCE_APP_KEY);
            IronSource.Agent.validateIntegration();
        }

        public void SetDebugModeForIronSource(bool value)
        {
            IronSource.Agent.setAdaptersDebug(value);
        }

        public void ShowBannerAdTop()
        {
            if (IsBannerShown)
            {
                IronSource.Agent.displayBanner();
                return;
            }
            IsBannerShown = true;
            IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.TOP);
        }

        public void LoadInterstitial()
        {
            IronSource.Agent.loadInterstitial();
        }

        public void ShowInterstitial()
        {
            IronSource.Agent.showInterstitial();
        }

        // Shows a rewarded video; onRewarded runs when IronSource says it was watched to the end.
        public void ShowRewardedVideo(Action onRewarded)
        {
            if (!IronSource.Agent.isRewardedVideoAvailable())
            {
                MiviVo.Warning("MMAdManager: no rewarded video available");
                return;
            }
            OnRewardedVideoRewarded = onRewarded;
            IronSource.Agent.showRewardedVideo();
        }

        private static void Invoke(Action action)
        {
            if (action == null)
            {
                return;
            }
            try
            {
                action();
            }
            catch (Exception e)
            {
                MiviVo.Error(e);
            }
        }
    }
}
