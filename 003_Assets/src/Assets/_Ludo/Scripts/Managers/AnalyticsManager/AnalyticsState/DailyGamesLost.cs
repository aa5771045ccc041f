/// <summary>
/// Games lost today; kept in PersistentDB and reset on a new day.
/// </summary>
public class DailyGamesLost : DailyEventCounter
{
    public const string KEY_COUNT = "an-daily-games-lost";

    public DailyGamesLost(AnalyticsState state) : base(state, eAnalyticsEvent.GAME_LOST, KEY_COUNT)
    {
    }
}
