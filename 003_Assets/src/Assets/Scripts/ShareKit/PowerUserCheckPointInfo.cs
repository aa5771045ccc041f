/*
 * Tracks two persistent flags for one power-user checkpoint: whether it was reached and whether it
 * was handled. Both keys are derived from the checkpoint value, and Initialize must run before the
 * getters or setters.
 */
using TeldaLio;

public class PowerUserCheckPointInfo 
{
    public long _checkpoint;

   private string _persistanceReachedKey;
   private string _perisistanceHandledKey;

   public void Initialize(long checkpoint)
    { 
        _checkpoint = checkpoint;
        var prefix = SharePanelHandler.SHARE_PANEL_POWER_USER;
        // For checkpoint 500 the keys become prefix_500 and prefix_500_SHOWN, so each checkpoint
        // has its own pair.
        _persistanceReachedKey = prefix + "_" + checkpoint;
        _perisistanceHandledKey = prefix + "_" + checkpoint + "_SHOWN";

        // A flag is seeded with false only when missing, so a true value stored in an earlier
        // session survives re-initialization.
        if (!PersistentDB.getInstance().Has(_persistanceReachedKey, true))
        {
            PersistentDB.getInstance().Set(_persistanceReachedKey, false, true);
        }

        if (!PersistentDB.getInstance().Has(_perisistanceHandledKey, true))
        {
            PersistentDB.getInstance().Set(_perisistanceHandledKey, false, true);
        }
    }

    public bool IsReachedAlready ()
    {
        return PersistentDB.getInstance().Get<bool>(_persistanceReachedKey, false, true);
    }

    public bool IsHandledAlready ()
    {
        return PersistentDB.getInstance().Get<bool>(_perisistanceHandledKey, false, true);
    }

    public void SetReachedAlready ()
    {
        PersistentDB.getInstance().Set(_persistanceReachedKey, true, true);
    }

    public void SetHandledAlready ()
    {
        PersistentDB.getInstance().Set(_perisistanceHandledKey, true, true);
    }

}
