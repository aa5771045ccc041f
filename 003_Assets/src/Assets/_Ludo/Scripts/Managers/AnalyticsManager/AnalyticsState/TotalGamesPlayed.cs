using TeldaLio;
using UniRx;

/// <summary>
/// Games started since install; kept in PersistentDB.
/// </summary>
public class TotalGamesPlayed : EventProperty
{
    public const string KEY_COUNT = "an-total-games-played";

    private PersistentDB _pdb;

    public TotalGamesPlayed(AnalyticsState state)
    {
        _pdb = PersistentDB.getInstance();

        state.AnalyticsEventsForEventPropertyBeforeEvent
            .Where(value => value == eAnalyticsEvent.GAME_START)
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
