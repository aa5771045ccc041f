/*
 * Plays the mic-muting animation, then after two seconds stops music through AudioHandler and
 * fires OnMutingAnimationComplete on the machine. Exit disposes the timer, so leaving early
 * cancels both the music stop and the event.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UniRx;
public class CallState_MikeMuting : CallStatusControlFSM<CallStatus>.ICallStatusState<CallStatus>
{

    CallStatusControl _control = null;
    AudioChatController _controller = null;

    /// <summary>
    /// Starts as Disposable.Empty so that calling Exit before any Enter does nothing.
    /// </summary>
    IDisposable _disposable = Disposable.Empty;
    public CallState_MikeMuting(CallStatusControl control, AudioChatController controller)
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
        _control.SetMikeMutingAnimationState(true);
        _control.SetWaveRipplesState(false);

        // If no transition is registered for this event from the current state, Transition only
        // logs a warning and the machine stays here.
        _disposable = Observable.Timer(TimeSpan.FromSeconds(2f)).Do((_) =>
        {
            AudioHandler.GetInstance().StopMusic();
            fsm.Transition(CallStatusControlFSM<CallStatus>.CallStatusEventType.OnMutingAnimationComplete);

        }).Subscribe();
        
    }
    public void Exit(CallStatusControlFSM<CallStatus> fsm)
    {
        _disposable.Dispose();

    }

    public void Update(CallStatusControlFSM<CallStatus> fsm)
    {
       
    }
}
