/*
 * Enter for the mute status refreshes the button when a controller is present, clears all mic
 * indicators, shows the muted icon and turns off the wave ripples. Exit and Update do nothing.
 */
using UnityEngine;
using DG.Tweening;
public class CallState_Mute : CallStatusControlFSM<CallStatus>.ICallStatusState<CallStatus>
{
    CallStatusControl _control = null;
    AudioChatController _controller = null;
    public CallState_Mute(CallStatusControl control, AudioChatController controller)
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
        // Clearing first hides whatever the previous status left visible, such as the talking fill
        // bar.
        _control.DisableMikeStates();
        _control.SetMikeMutedState(true);
        _control.SetWaveRipplesState(false);
    }
    public void Exit(CallStatusControlFSM<CallStatus> fsm)
    {

    }

    public void Update(CallStatusControlFSM<CallStatus> fsm)
    {
       
    }
}
