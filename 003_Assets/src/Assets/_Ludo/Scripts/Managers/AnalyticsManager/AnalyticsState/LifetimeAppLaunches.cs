using TeldaLio;
using UniRx;

/// <summary>
/// Launches of the app (one a SPLASH) since install; kept in PersistentDB.
/// </summary>
public class LifetimeAppLaunches : EventProperty
{
    public const string KEY_COUNT = "an-lifetime-app-launches";

    private PersistentDB _pdb;

    public LifetimeAppLaunches(AnalyticsState state)
    {
        _pdb = PersistentDB.getInstance();

        state.AnalyticsEventsForEventPropertyBeforeEvent
            .Where(value => value == eAnalyticsEvent.SPLASH)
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
