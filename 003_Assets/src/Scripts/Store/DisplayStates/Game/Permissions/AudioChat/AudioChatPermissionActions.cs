/*
 * Dispatches TogglePermissionAudioChat actions, Status false to disable and true to enable, which
 * the reducer writes into AudioChatPermissionState.isEnabled.
 */
using System;

using static LPUnidux;

public static class AudioChatPermissionActions
{
    public static void DispatchDisabledAction()
    {
        TogglePermissionAudioChat.Action action = new TogglePermissionAudioChat.Action();
        action.Status = false;
        LPStore.Dispatch(action);
    }

    public static void DispatchEnableAction()
    {
        TogglePermissionAudioChat.Action action = new TogglePermissionAudioChat.Action();
        action.Status = true;
        LPStore.Dispatch(action);
    }
}
