/*
 * Runs a small finite state machine whose states are keyed by an enum-like struct T and whose
 * moves are driven by call events. Callers register a handler per key with AddState and a map from
 * (state, event) to next state with AddTransition, then call Start to enter the current state.
 * Transition calls Exit on the old handler, switches the key and calls Enter on the new one, while
 * Update forwards each tick to the current handler. Dispose exits the current handler and empties
 * both tables, so the machine should not be used afterwards.
 */
using System.Collections.Generic;
using System;
using Zenject;
using TeldaLio;
public class CallStatusControlFSM<T> where T : struct, IConvertible {

    public enum CallStatusEventType
    {
       None,
       PlayerCallButtonClicked,
       PlayerConnecting,
       OpponentMute,
       OpponentUnMute,
       PlayerConnected,
       OpponentConnected,
       OnMutingAnimationComplete,
       Disconnecting,
       OpponentDisconnected
    }
    /// <summary>
    /// Do-nothing handler. Because it is a static field of a generic class, one instance is shared
    /// by every machine with the same T.
    /// </summary>
    private static EmptyState<T> _emptyState = new EmptyState<T>();

    private T currenState;
    private string _debugLabel = string.Empty;
    Dictionary<T, ICallStatusState<T>> states = new Dictionary<T, ICallStatusState<T>> ();
    Dictionary<T, Dictionary<CallStatusEventType, T>> transitions = new Dictionary<T, Dictionary<CallStatusEventType, T>> ();

    /// <summary>
    /// The start key is mapped to the empty handler so Start and Update find an entry even before a
    /// real handler is added. A later AddState with the same key replaces it.
    /// </summary>
    public CallStatusControlFSM (T startState, string debugLabel = "")
    {
        AddState (startState, _emptyState);
        this.currenState = startState;
        _debugLabel = debugLabel;
    }


    public static ICallStatusState<T> GetEmptyState ()
    {
        return _emptyState;
    }

    public void AddState (T type, ICallStatusState<T> state)
    {
        // Re-adding a key overwrites its handler instead of throwing.
        if (!states.ContainsKey (type)) {
            states.Add (type, state);
        } else {
            states[type] = state;
        }

    }
    public void AddTransition (T state, CallStatusEventType eventType, T nextState)
    {
        if (!transitions.ContainsKey (state)) {
            transitions.Add (state, new Dictionary<CallStatusEventType, T> ());
        }

        // Dictionary.Add throws ArgumentException if this state already has a target for the same
        // event.
        transitions[state].Add (eventType, nextState);
    }

    public T GetCurrentState ()
    {
        return currenState;
    }
    public void Update ()
    {
        states[currenState].Update (this);
    }

    public void Transition (CallStatusEventType eventType)
    {
        // Each missing lookup below logs a warning and returns, leaving the current state and
        // handlers untouched.
        if (!transitions.ContainsKey (currenState)) {
            MiviVo.Warning ("FSM:: " + _debugLabel + " - No transitions added for state: " + currenState);
            return;
        }

        if (!transitions[currenState].ContainsKey (eventType)) {
            MiviVo.Warning ("FSM:: " + _debugLabel + " - " + eventType.ToString () + " transition not added for state: " + currenState);
            return;
        }

        T nextState = transitions[currenState][eventType];

        if (!states.ContainsKey (nextState)) {
            MiviVo.Warning ("FSM:: " + _debugLabel + " - No state configured for type: " + currenState);
            return;
        }
        MiviVo.Warning ("FSM:: " + _debugLabel + " - CurrentState: " + currenState.ToString () + " Event:" + eventType.ToString () + " NextState: " + nextState.ToString ());

        // Exit runs while the old key is still current and Enter runs after the switch, so
        // handlers that read GetCurrentState in Enter see their own key.
        states[currenState].Exit (this);
        currenState = nextState;
        states[currenState].Enter (this);
    }

    public void Start ()
    {
        // The constructor does not call this, so without Start the start handler's Enter never
        // runs.
        if (!states.ContainsKey (currenState)) {
            MiviVo.Warning ("FSM:: " + _debugLabel + " - No start state configured for type: " + currenState);
            return;
        }
        states[currenState].Enter (this);
    }

    public void Dispose ()
    {
        if (!states.ContainsKey (currenState)) {
            MiviVo.Warning ("FSM:: " + _debugLabel + " - No Exit state configured for type: " + currenState);
            return;
        }
        states[currenState].Exit (this);

        foreach (T key in transitions.Keys) {
            transitions[key].Clear ();
        }
        transitions.Clear ();
        states.Clear ();

    }

    public interface ICallStatusState<Types> where Types : struct, IConvertible {

        void Enter (CallStatusControlFSM<Types> fsm);
        void Update (CallStatusControlFSM<Types> fsm);
        void Exit (CallStatusControlFSM<Types> fsm);

    }

    private class EmptyState<Types> : ICallStatusState<Types> where Types : struct, IConvertible {
        public EmptyState ()
        {

        }

        public void Enter (CallStatusControlFSM<Types> fsm)
        {

        }
        public void Update (CallStatusControlFSM<Types> fsm)
        {

        }

        public void Exit (CallStatusControlFSM<Types> fsm)
        {

        }
    }
}
