using TeldaLio;

/// <summary>
/// Coins claimed for free (ad-watch rewards, added through Update) since install; kept in PersistentDB.
/// </summary>
public class FreeCoinsClaimedCounter : EventProperty
{
    public const string KEY_FREE_COINS_CLAIMED = "an-free-coins-claimed";

    private PersistentDB _pdb;

    public FreeCoinsClaimedCounter(AnalyticsState state)
    {
        _pdb = PersistentDB.getInstance();
    }

    public void Update(long amount)
    {
        _pdb.Set<long>(KEY_FREE_COINS_CLAIMED, _pdb.Get<long>(KEY_FREE_COINS_CLAIMED, 0L) + amount);
    }

    public object GetValue()
    {
        return (int)_pdb.Get<long>(KEY_FREE_COINS_CLAIMED, 0L);
    }
}
