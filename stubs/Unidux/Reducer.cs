// Stand-in for Unidux's IReducer and ReducerBase<TState, TAction>: a reducer runs for the actions of its action type.
namespace Unidux
{
    public interface IReducer
    {
        bool IsMatchedAction(object action);
        object ReduceAny(object state, object action);
    }

    public abstract class ReducerBase<TState, TAction> : IReducer
    {
        public abstract TState Reduce(TState state, TAction action);

        public bool IsMatchedAction(object action) { return action is TAction; }

        public object ReduceAny(object state, object action) { return Reduce((TState)state, (TAction)action); }
    }
}
