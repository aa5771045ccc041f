/// <summary>
/// Games won today; kept in PersistentDB and reset on a new day.
/// </summary>
public class DailyGamesWon : DailyEventCounter
{
    public const string KEY_COUNT = "an-daily-games-won";

    public DailyGamesWon(AnalyticsState state) : base(state, eAnalyticsEvent.GAME_WON, KEY_COUNT)
    {
    }
}
