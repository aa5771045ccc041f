using TeldaLio;
using UniRx;

/// <summary>
/// Games lost since install; kept in PersistentDB.
/// </summary>
public class LifetimeGamesLost : EventProperty
{
    public const string KEY_COUNT = "an-lifetime-games-lost";

    private PersistentDB _pdb;

    public LifetimeGamesLost(AnalyticsState state)
    {
        _pdb = PersistentDB.getInstance();

        state.AnalyticsEventsForEventPropertyBeforeEvent
            .Where(value => value == eAnalyticsEvent.GAME_LOST)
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
