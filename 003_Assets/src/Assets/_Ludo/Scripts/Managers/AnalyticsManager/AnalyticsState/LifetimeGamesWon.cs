using TeldaLio;
using UniRx;

/// <summary>
/// Games won since install; kept in PersistentDB.
/// </summary>
public class LifetimeGamesWon : EventProperty
{
    public const string KEY_COUNT = "an-lifetime-games-won";

    private PersistentDB _pdb;

    public LifetimeGamesWon(AnalyticsState state)
    {
        _pdb = PersistentDB.getInstance();

        state.AnalyticsEventsForEventPropertyBeforeEvent
            .Where(value => value == eAnalyticsEvent.GAME_WON)
            .Do(value =>
            {
                _pdb.Set<int>(KEY_COUNT, _pdb.Get<int>(KEY_COUNT, 0) + 1);
            })
            .Subscribe();
    }

    public object GetValue()
    {
        return _pdb.Get<int>(KEY_COUNT, 0);
    }
}
