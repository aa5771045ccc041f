/*
 * Enter for the disconnected status refreshes the button when a controller was given, hides every
 * mic indicator and then shows only the muted icon. Exit and Update do nothing.
 */
using UnityEngine;
using DG.Tweening;
public class CallState_Disconnected : CallStatusControlFSM<CallStatus>.ICallStatusState<CallStatus>
{
    CallStatusControl _control = null;
    AudioChatController _controller = null;
    public CallState_Disconnected(CallStatusControl control, AudioChatController controller)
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
        // Clearing first leaves the muted icon as the only visible indicator.
        _control.DisableMikeStates();
        _control.SetMikeMutedState(true);
    }
    public void Exit(CallStatusControlFSM<CallStatus> fsm)
    {

    }

    public void Update(CallStatusControlFSM<CallStatus> fsm)
    {
       
    }

}
