/*
 * Enter for the reconnecting status refreshes the button when a controller is present, clears
 * every mic indicator and shows the connecting animation. Unlike the connecting handler it ignores
 * the audio chat permission, so the muted icon is never shown here.
 */
using UnityEngine;
using DG.Tweening;
using static LPUnidux;
public class CallState_ReConnecting : CallStatusControlFSM<CallStatus>.ICallStatusState<CallStatus>
{
    CallStatusControl _control = null;
    AudioChatController _controller = null;
    public CallState_ReConnecting(CallStatusControl control, AudioChatController controller)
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
        _control.DisableMikeStates();
        _control.SetConnectingAnimationState(true);
    }
    public void Exit(CallStatusControlFSM<CallStatus> fsm)
    {

    }

    public void Update(CallStatusControlFSM<CallStatus> fsm)
    {
       
    }
}
