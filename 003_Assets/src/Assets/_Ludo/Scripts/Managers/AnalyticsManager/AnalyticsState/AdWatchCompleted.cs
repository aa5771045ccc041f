using TeldaLio;

/// <summary>
/// Ad watches completed since install, as kept in PersistentDB. No analytics event reports an ad watch, so nothing adds to it yet.
/// </summary>
public class AdWatchCompleted : EventProperty
{
    public const string KEY_AD_WATCH_COMPLETED = "an-ad-watch-completed";

    private PersistentDB _pdb;

    public AdWatchCompleted(AnalyticsState state)
    {
        _pdb = PersistentDB.getInstance();
    }

    public object GetValue()
    {
        return _pdb.Get<int>(KEY_AD_WATCH_COMPLETED, 0);
    }
}
