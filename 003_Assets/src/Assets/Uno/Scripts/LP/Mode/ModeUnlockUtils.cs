using TeldaLio;

/// <summary>
/// Whether a game mode can be chosen on the mode screen. Cricket and Classic can be locked from remote config
/// (CoMa "unlock_cricket", "unlock_classic"); a mode stays open when the config says nothing.
/// </summary>
public static class ModeUnlockUtils
{
    public static bool IsModeUnlocked(ModesState.Modes mode)
    {
        string key;
        if (mode == ModesState.Modes.CRICKET)
        {
            key = ComaStrings.UNLOCK_CRICKET;
        }
        else if (mode == ModesState.Modes.CLASSIC)
        {
            key = ComaStrings.UNLOCK_CLASSIC;
        }
        else
        {
            return true;
        }
        return CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<bool>(key, string.Empty, true);
    }
}
