/// <summary>
/// Games started today; kept in PersistentDB and reset on a new day.
/// </summary>
public class TodayGamesPlayed : DailyEventCounter
{
    public const string KEY_COUNT = "an-today-games-played";

    public TodayGamesPlayed(AnalyticsState state) : base(state, eAnalyticsEvent.GAME_START, KEY_COUNT)
    {
    }
}
