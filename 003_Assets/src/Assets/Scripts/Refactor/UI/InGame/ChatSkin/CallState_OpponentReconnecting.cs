/*
 * Shows the connecting animation and, after two seconds, fires OpponentConnected on the machine.
 * Exit disposes the timer, so a status change within those two seconds cancels that event.
 */
using UnityEngine;
using System;
using UniRx;
public class CallState_OpponentReConnecting : CallStatusControlFSM<CallStatus>.ICallStatusState<CallStatus>
{
    CallStatusControl _control = null;
    IDisposable disp = Disposable.Empty;
    public CallState_OpponentReConnecting(CallStatusControl control)
    {
        _control = control;
    }
    public void Enter(CallStatusControlFSM<CallStatus> fsm)
    {
        _control.DisableMikeStates();
        _control.SetConnectingAnimationState(true);
        // This handler holds no controller, so the button is not refreshed on entry.
        disp = Observable.Timer(TimeSpan.FromSeconds(2f)).Do((_) =>
        {
            fsm.Transition(CallStatusControlFSM<CallStatus>.CallStatusEventType.OpponentConnected);

        }).Subscribe();
    }
    public void Exit(CallStatusControlFSM<CallStatus> fsm)
    {
        disp.Dispose();

    }

    public void Update(CallStatusControlFSM<CallStatus> fsm)
    {

    }
}
