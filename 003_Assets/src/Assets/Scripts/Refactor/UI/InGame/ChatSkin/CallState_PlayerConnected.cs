/*
 * Enter for the player-connected status only refreshes the controller's button. It does not call
 * DisableMikeStates, so any mic indicators the previous status left visible stay as they were.
 */
using UnityEngine;
public class CallState_PlayerConnected : CallStatusControlFSM<CallStatus>.ICallStatusState<CallStatus>
{
    CallStatusControl _control = null;
    AudioChatController _controller = null;
    public CallState_PlayerConnected(CallStatusControl control, AudioChatController controller)
    {
        _control = control;
        _controller = controller;
    }

    public void Enter(CallStatusControlFSM<CallStatus> fsm)
    {
        if (_controller != null)
        {
            _controller.UpdateButtonStatus(fsm.GetCurrentState());
        }
    }
    public void Exit(CallStatusControlFSM<CallStatus> fsm)
    {

    }

    public void Update(CallStatusControlFSM<CallStatus> fsm)
    {

    }
}
