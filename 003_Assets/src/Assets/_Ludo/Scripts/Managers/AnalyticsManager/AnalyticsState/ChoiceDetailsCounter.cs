using TeldaLio;
using UniRx;

/// <summary>
/// Times this player setup was selected (CHOICE_DETAIL_SELECTED with it as the current choice detail) since install; kept in PersistentDB.
/// </summary>
public class ChoiceDetailsCounter : EventProperty
{
    public const string KEY_PREFIX = "an-choice-detail-selected-";

    private PersistentDB _pdb;
    private string _key;

    public ChoiceDetailsCounter(AnalyticsState state, PlayerSetTypeState.PlayerSetupType choiceDetail)
    {
        _pdb = PersistentDB.getInstance();
        _key = KEY_PREFIX + choiceDetail.ToString().ToLower();

        state.AnalyticsEventsForEventPropertyBeforeEvent
            .Where(e => e == eAnalyticsEvent.CHOICE_DETAIL_SELECTED && state._CurrentChoiceDetail == choiceDetail)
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
