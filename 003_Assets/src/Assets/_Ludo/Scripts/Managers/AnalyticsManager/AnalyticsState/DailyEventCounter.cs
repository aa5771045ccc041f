using System;
using TeldaLio;
using UniRx;

/// <summary>
/// Times an event was published today; kept in PersistentDB under its key and reset on a new day.
/// </summary>
public abstract class DailyEventCounter : EventProperty
{
    private PersistentDB _pdb;
    private string _key;
    private string _dayKey;

    protected DailyEventCounter(AnalyticsState state, eAnalyticsEvent eventName, string key)
    {
        _pdb = PersistentDB.getInstance();
        _key = key;
        _dayKey = key + "-day";

        state.AnalyticsEventsForEventPropertyBeforeEvent
            .Where(value => value == eventName)
            .Do(value =>
            {
                int count = (int)GetValue() + 1;
                _pdb.Set<string>(_dayKey, DateTime.Now.ToString("yyyy-MM-dd"));
                _pdb.Set<int>(_key, count);
            })
            .Subscribe();
    }

    public object GetValue()
    {
        if (_pdb.Get<string>(_dayKey, string.Empty) != DateTime.Now.ToString("yyyy-MM-dd"))
        {
            return 0;
        }
        return _pdb.Get<int>(_key, 0);
    }
}
