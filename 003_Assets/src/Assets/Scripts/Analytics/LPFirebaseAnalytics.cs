using System;
using Firebase.Analytics;
using TeldaLio;
using Zenject;

namespace Analytics
{
    public class LPFirebaseAnalytics : IInitializable
    {
        private static LPFirebaseAnalytics _Instance;
        
        public static LPFirebaseAnalytics GetInstance()
        {
            if (_Instance != null) return _Instance;
            _Instance = new LPFirebaseAnalytics();
            return _Instance;
        }

        public void Initialize()
        {
            MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).PostMMIDAndSecretLoaded((mmid, mmsecret) =>
            {
                try
                {
                    FirebaseAnalytics.SetUserProperty("latest_mmid", mmid);
                }
                catch (Exception ex)
                {
                    MiviVo.Error("Firebase analytics init failed: ", ex.Message);
                }
            });
        }

        public void SafeLogEvents(string message, string failMessage)
        {
            try
            {
                
#if UNITY_IOS
                if (string.IsNullOrEmpty(message))
                {
                    return;
                }

                /*
					https://firebase.google.com/docs/analytics/ios/events (under Event name character restrictions)
					The following single-quote-marked switches require two underscores in their names:
					ad_reward_
				    firebase_
					google_
					ga_																
                */
                message = message.Replace("ad_reward", "adreward");
                message = message.Replace("firebase_", "firebase");
                message = message.Replace("google_", "google");
                message = message.Replace("ga_", "ga");
#endif
                
                FirebaseAnalytics.LogEvent(message);
            }
            catch (Exception e)
            {
                MiviVo.Error("FIREBASE LOGGING ERROR: " + e);
                MiviVo.Error(failMessage);
            }
        }
    }
}
