using TeldaLio;

/// <summary>
/// Forgets the last online session (mode, choice, player setup, time, private or not) once it is over,
/// so the next start does not offer to resume it. The session and server player ids stay: a rematch asks for the
/// old session by its id, and each new game writes both again.
/// </summary>
public static class PersistenceManagement
{
    private static string[] LAST_SESSION_KEYS =
    {
        C.Persistence.KEY_MY_LAST_CHOICE,
        C.Persistence.KEY_MY_LAST_PLAYER_CHOICE,
        C.Persistence.KEY_MY_LAST_MODE,
        C.Persistence.KEY_LAST_SESSION_TS,
        C.Persistence.KEY_LAST_IS_PRIVATE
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
