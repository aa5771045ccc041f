using System;
using TeldaLio;
using UniRx;

/// <summary>
/// Launches of the app (one a SPLASH) today; kept in PersistentDB and reset on a new day.
/// </summary>
public class DailyLaunches : EventProperty
{
    public const string KEY_COUNT = "an-daily-launches";
    public const string KEY_DAY = "an-daily-launches-day";

    private PersistentDB _pdb;

    public DailyLaunches(AnalyticsState state)
    {
        _pdb = PersistentDB.getInstance();

        state.AnalyticsEventsForEventPropertyBeforeEvent
            .Where(value => value == eAnalyticsEvent.SPLASH)
            .Do(value =>
            {
                int count = (int)GetValue() + 1;
                _pdb.Set<string>(KEY_DAY, DateTime.Now.ToString("yyyy-MM-dd"));
                _pdb.Set<int>(KEY_COUNT, count);
            })
            .Subscribe();
    }

    public object GetValue()
    {
        if (_pdb.Get<string>(KEY_DAY, string.Empty) != DateTime.Now.ToString("yyyy-MM-dd"))
        {
            return 0;
        }
        return _pdb.Get<int>(KEY_COUNT, 0);
    }
}
