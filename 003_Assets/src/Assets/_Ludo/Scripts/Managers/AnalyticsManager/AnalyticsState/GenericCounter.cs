using TeldaLio;
using UniRx;

/// <summary>
/// Times the given event was published since install; kept in PersistentDB.
/// </summary>
public class GenericCounter : EventProperty
{
    public const string KEY_PREFIX = "an-event-count-";

    private PersistentDB _pdb;
    private string _key;

    public GenericCounter(AnalyticsState state, eAnalyticsEvent eventName)
    {
        _pdb = PersistentDB.getInstance();
        _key = KEY_PREFIX + eventName.ToString().ToLower();

        state.AnalyticsEventsForEventPropertyBeforeEvent
            .Where(value => value == eventName)
            .Do(value =>
            {
                _pdb.Set<long>(_key, GetValue() + 1);
            })
            .Subscribe();
    }

    public long GetValue()
    {
        return _pdb.Get<long>(_key, 0L);
    }

    object EventProperty.GetValue()
    {
        return GetValue();
    }
}
