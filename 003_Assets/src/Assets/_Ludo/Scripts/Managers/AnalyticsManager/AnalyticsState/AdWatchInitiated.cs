using TeldaLio;

/// <summary>
/// Ad watches initiated since install, as kept in PersistentDB. No analytics event reports an ad watch, so nothing adds to it yet.
/// </summary>
public class AdWatchInitiated : EventProperty
{
    public const string KEY_AD_WATCH_INITIATED = "an-ad-watch-initiated";

    private PersistentDB _pdb;

    public AdWatchInitiated(AnalyticsState state)
    {
        _pdb = PersistentDB.getInstance();
    }

    public object GetValue()
    {
        return _pdb.Get<int>(KEY_AD_WATCH_INITIATED, 0);
    }
}
