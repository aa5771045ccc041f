namespace TeldaLio
{
    /// <summary>
    /// The game's analytics settings: the Amplitude key, whether the SDK logs, and the user property that carries the mmid.
    /// </summary>
    public interface IAnalyticsConfig
    {
        string getAmplitudeApiKey();
        bool isLogging();
        string getMMIDPropertyKey();
    }
}
