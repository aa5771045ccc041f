// Stand-in for Unidux's Store<TState>, IStoreObject and IStoreAccessor. Dispatch runs every reducer whose action type
// matches and marks the store changed; Update (called once a frame by the owner) publishes, when changed, a deep copy
// of the state on Subject and then clears the IsStateChanged marks of the state it keeps, as Unidux's ForceUpdate does.
using System;
using UniRx;

namespace Unidux
{
    public interface IStoreObject
    {
        object ObjectState { get; }
        Type StateType { get; }
        void ForceUpdate();
    }

    public interface IStoreAccessor
    {
        IStoreObject StoreObject { get; }
    }

    public class Store<TState> : IStoreObject where TState : StateBase
    {
        readonly object gate = new object();
        readonly IReducer[] reducers;
        readonly Subject<TState> subject = new Subject<TState>();
        TState state;
        bool changed;

        public Store(TState state, params IReducer[] reducers)
        {
            this.state = state;
            this.reducers = reducers ?? new IReducer[0];
        }

        public TState State
        {
            get { return state; }
            set { lock (gate) { state = value; changed = true; } }
        }

        public object ObjectState { get { return State; } }
        public Type StateType { get { return typeof(TState); } }

        /// <summary>The published states: a copy of the state each time it changed, taken at Update.</summary>
        public IObservable<TState> Subject { get { return subject; } }

        public object Dispatch<TAction>(TAction action)
        {
            lock (gate)
            {
                foreach (IReducer reducer in reducers)
                {
                    if (!reducer.IsMatchedAction(action)) continue;
                    state = (TState)reducer.ReduceAny(state, action);
                    changed = true;
                }
            }
            return null;
        }

        public void Update()
        {
            if (!changed) return;
            ForceUpdate();
        }

        public void ForceUpdate()
        {
            TState fixedState;
            lock (gate)
            {
                changed = false;
                fixedState = (TState)state.Clone();
                StateCloner.ResetStateChanged(state);
            }
            subject.OnNext(fixedState);
        }
    }
}
