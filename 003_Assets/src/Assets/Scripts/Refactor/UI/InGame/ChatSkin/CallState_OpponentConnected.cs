/*
 * Handler for the opponent-connected status whose Enter, Exit and Update are empty. Entering it
 * leaves the previous status's indicators on screen unchanged.
 */
using UnityEngine;
using DG.Tweening;
public class CallState_OpponentConnected : CallStatusControlFSM<CallStatus>.ICallStatusState<CallStatus>
{
    CallStatusControl _control = null;

    public CallState_OpponentConnected(CallStatusControl control)
    {
        _control = control;
    }

    public void Enter(CallStatusControlFSM<CallStatus> fsm)
    {

    }
    public void Exit(CallStatusControlFSM<CallStatus> fsm)
    {

    }

    public void Update(CallStatusControlFSM<CallStatus> fsm)
    {

    }
}
