using TeldaLio;
using UniRx;

/// <summary>
/// Times this mode was selected (MODE_SELECTED with it as the current mode) since install; kept in PersistentDB.
/// </summary>
public class ModeCounter : EventProperty
{
    public const string KEY_PREFIX = "an-mode-selected-";

    private PersistentDB _pdb;
    private string _key;

    public ModeCounter(AnalyticsState state, ModesState.Modes mode)
    {
        _pdb = PersistentDB.getInstance();
        _key = KEY_PREFIX + mode.ToString().ToLower();

        state.AnalyticsEventsForEventPropertyBeforeEvent
            .Where(e => e == eAnalyticsEvent.MODE_SELECTED && state._CurrentMode == mode)
            .Do(e =>
            {
                _pdb.Set<int>(_key, _pdb.Get<int>(_key, 0) + 1);
            })
            .Subscribe();
    }

    public object GetValue()
    {
        return _pdb.Get<int>(_key, 0);
    }
}
