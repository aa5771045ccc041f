/// <summary>
/// Launches of the app (one a SPLASH) since install; kept in PersistentDB.
/// </summary>
public class LifetimeAppLaunches : LifetimeEventCounter
{
    public const string KEY_COUNT = "an-lifetime-app-launches";

    public LifetimeAppLaunches(AnalyticsState state) : base(state, eAnalyticsEvent.SPLASH, KEY_COUNT)
    {
    }
}
