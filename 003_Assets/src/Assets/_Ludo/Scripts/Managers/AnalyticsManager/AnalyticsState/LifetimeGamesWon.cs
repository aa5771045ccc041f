/// <summary>
/// Games won since install; kept in PersistentDB.
/// </summary>
public class LifetimeGamesWon : LifetimeEventCounter
{
    public const string KEY_COUNT = "an-lifetime-games-won";

    public LifetimeGamesWon(AnalyticsState state) : base(state, eAnalyticsEvent.GAME_WON, KEY_COUNT)
    {
    }
}
