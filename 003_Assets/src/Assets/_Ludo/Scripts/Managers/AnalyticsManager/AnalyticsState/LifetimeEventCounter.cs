using TeldaLio;
using UniRx;

/// <summary>
/// Times an event was published since install; kept in PersistentDB under its key.
/// </summary>
public abstract class LifetimeEventCounter : EventProperty
{
    private PersistentDB _pdb;
    private string _key;

    protected LifetimeEventCounter(AnalyticsState state, eAnalyticsEvent eventName, string key)
    {
        _pdb = PersistentDB.getInstance();
        _key = key;

        state.AnalyticsEventsForEventPropertyBeforeEvent
            .Where(value => value == eventName)
            .Do(value =>
            {
                _pdb.Set<int>(_key, _pdb.Get<int>(_key, 0) + 1);
            })
            .Subscribe();
    }

    public object GetValue()
    {
        return _pdb.Get<int>(_key, 0);
    }
}
