/*
 * Wraps Crashlytics behind a lazily created singleton. The first GetInstance call registers a
 * callback that sets the user identifier once the mmid loads, logging any failure. The other
 * methods pass log lines, key-values and custom exceptions straight through.
 */
using System;
using Fabric.Crashlytics;
using TeldaLio;

namespace Analytics
{
    public class LPFabricCrashlytics
    {
        private static LPFabricCrashlytics _instance;
        
        public static LPFabricCrashlytics GetInstance()
        {
            if (_instance == null)
            {
                _instance = new LPFabricCrashlytics();
                // Initialize runs only for the first instance, so the identifier callback is
                // registered once.
                _instance.Initialize();
            }
            return _instance;
        }
        
        private void Initialize()
        {
            MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).PostMMIDAndSecretLoaded((mmid, mmsecret) =>
            {
                try
                {
                    Crashlytics.SetUserIdentifier(mmid);
                }
                catch (Exception ex)
                {
                    MiviVo.Error("LPFabricCrashlytics - SetUserIdentifier failed: ", ex.Message);
                }
            });
        }

        public void Log(string value)
        {
            Crashlytics.Log(value);
        }
        
        public void LogKeyValue(string key, string value)
        {
            Crashlytics.SetKeyValue(key, value);
        }

        public void LogException(string name, string reason, string details)
        {
            Crashlytics.RecordCustomException(name, reason, details);
        }
    }
}
