using TeldaLio;

/// <summary>
/// Forgets the last online session (mode, choice, player setup, time, session and player ids) once it is over,
/// so the next start does not offer to resume it.
/// </summary>
public static class PersistenceManagement
{
    private static string[] LAST_SESSION_KEYS =
    {
        C.Persistence.KEY_MY_LAST_CHOICE,
        C.Persistence.KEY_MY_LAST_PLAYER_CHOICE,
        C.Persistence.KEY_MY_LAST_MODE,
        C.Persistence.KEY_LAST_SESSION_TS,
        C.Persistence.KEY_LAST_IS_PRIVATE,
        C.Persistence.KEY_SESSION_ID,
        C.Persistence.KEY_MY_SERVER_PLAYER_ID
    };

    public static void ClearLastSessionData()
    {
        PersistentDB db = PersistentDB.getInstance();
        foreach (string key in LAST_SESSION_KEYS)
        {
            if (db.Has(key))
            {
                db.Delete(key);
            }
        }
        PersistentSessionManager._Instance = null;
        MiviVo.Info("Last session data cleared");
    }
}
