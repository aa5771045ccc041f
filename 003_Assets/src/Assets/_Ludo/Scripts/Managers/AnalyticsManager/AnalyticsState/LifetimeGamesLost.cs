/// <summary>
/// Games lost since install; kept in PersistentDB.
/// </summary>
public class LifetimeGamesLost : LifetimeEventCounter
{
    public const string KEY_COUNT = "an-lifetime-games-lost";

    public LifetimeGamesLost(AnalyticsState state) : base(state, eAnalyticsEvent.GAME_LOST, KEY_COUNT)
    {
    }
}
