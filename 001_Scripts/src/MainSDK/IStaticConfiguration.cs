namespace TeldaLio
{
    /// <summary>
    /// The build's fixed settings: the server's base url, the store ids and the push-notification environment.
    /// </summary>
    public interface IStaticConfiguration
    {
        string getBaseUrl();
        string getAndroidApplicationId();
        string getIOSApplicationId();
        string getPNEnv();
    }
}
