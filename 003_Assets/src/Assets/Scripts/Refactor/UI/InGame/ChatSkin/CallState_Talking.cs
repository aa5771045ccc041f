/*
 * Shows the active mic, the wave ripples and the fill bar, then subscribes to every frame to
 * animate the fill height and restart the ripples whenever they stop. Exit disposes that
 * subscription, which ends the per-frame work.
 */
using UnityEngine;
using System;
using UniRx;
public class CallState_Talking : CallStatusControlFSM<CallStatus>.ICallStatusState<CallStatus>
{
    CallStatusControl _control = null;
    AudioChatController _controller = null;
    /// <summary>
    /// Starts as Disposable.Empty so that calling Exit before any Enter does nothing.
    /// </summary>
    IDisposable MicFillAnim = Disposable.Empty;
    public CallState_Talking(CallStatusControl control, AudioChatController controller)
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
        _control.SetMikeActiveState(true);
        _control.SetWaveRipplesState(true);
        _control.SetMicFillState(true);
        MicFillAnim = Observable.EveryUpdate().Subscribe((_) =>
        {
            _control.PlayMicAnim();
            // The ripples are replayed here whenever the particle system is no longer playing, so
            // they keep running for as long as this state lasts.
            if (!_control.IsWaveRipplesPlaying())
            {
                _control.SetWaveRipplesState(true);
            }
        });
    }
    public void Exit(CallStatusControlFSM<CallStatus> fsm)
    {
        MicFillAnim.Dispose();
    }

    public void Update(CallStatusControlFSM<CallStatus> fsm)
    {

    }
}
