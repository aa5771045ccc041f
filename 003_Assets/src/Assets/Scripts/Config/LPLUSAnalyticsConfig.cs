using TeldaLio;
using UnityEngine;

public class LPLUSAnalyticsConfig : IAnalyticsConfig
{
    private static LPLUSAnalyticsConfig instance = null;
    private LPLUSAnalyticsConfig(){

    }

    public static LPLUSAnalyticsConfig getInstance(){
        if(instance == null){
            instance = new LPLUSAnalyticsConfig();
        }

        return instance;
    }

    // The build's Amplitude key is not part of the scripts.
    public string getAmplitudeApiKey()
    {
        return string.Empty;
    }

    public bool isLogging()
    {
        return Debug.isDebugBuild;
    }

    public string getMMIDPropertyKey()
    {
        return "mmid";
    }
}
