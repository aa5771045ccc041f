using TeldaLio;
using UniRx;

/// <summary>
/// Times this choice was selected (CHOICE_SELECTED with it as the current choice) since install; kept in PersistentDB.
/// </summary>
public class ChoiceCounter : EventProperty
{
    public const string KEY_PREFIX = "an-choice-selected-";

    private PersistentDB _pdb;
    private string _key;

    public ChoiceCounter(AnalyticsState state, ChoiceState.Choices choice)
    {
        _pdb = PersistentDB.getInstance();
        _key = KEY_PREFIX + choice.ToString().ToLower();

        state.AnalyticsEventsForEventPropertyBeforeEvent
            .Where(e => e == eAnalyticsEvent.CHOICE_SELECTED && state._CurrentChoice == choice)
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
