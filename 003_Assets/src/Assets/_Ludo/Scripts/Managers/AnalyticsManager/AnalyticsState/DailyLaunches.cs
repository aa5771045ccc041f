/// <summary>
/// Launches of the app (one a SPLASH) today; kept in PersistentDB and reset on a new day.
/// </summary>
public class DailyLaunches : DailyEventCounter
{
    public const string KEY_COUNT = "an-daily-launches";

    public DailyLaunches(AnalyticsState state) : base(state, eAnalyticsEvent.SPLASH, KEY_COUNT)
    {
    }
}
