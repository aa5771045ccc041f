/// <summary>
/// Games started since install; kept in PersistentDB.
/// </summary>
public class TotalGamesPlayed : LifetimeEventCounter
{
    public const string KEY_COUNT = "an-total-games-played";

    public TotalGamesPlayed(AnalyticsState state) : base(state, eAnalyticsEvent.GAME_START, KEY_COUNT)
    {
    }
}
