/*
 * Static access point for voice chat state shared across a match. GetAudioChatHandler picks the
 * handler: a simulation one when no real player is present, an empty one when the remote config
 * flag is off, and the Agora-backed one otherwise. It also resets the per-match status map and
 * disconnection subject. The class keeps four profile image slots read by the toast, the timing
 * values AudioChatHandler waits on and the persisted permission status. ForceLeaveChannel and
 * KillOptimizationAndConstantPing forward to whichever handler was created last.
 */
using System.Collections.Generic;
using TeldaLio;
using I2.Loc;
using UnityEngine;
using UniRx;
using ludo.strategy.util.logger.type.info;

public static class AudioChatManager
{
    public static string IS_CHAT_ENABLED = "is_chat_enabled";
    public static string VOICE_CHAT_TAG = "voice_chat";
    private static bool _isAudioChatEnabled = false;
    private static IAudioChatHandler _audioChatHandler;
    /// <summary>
    /// Four slots indexed directly, so SetPlayerImages and GetPlayerImages throw
    /// IndexOutOfRangeException outside 0 to 3; the toast looks these up by server player ID.
    /// </summary>
    public static Texture2D[] ProfileImages = new Texture2D[4];

    private static string AC_LINGER_DURATION = "ac_linger_duration";
    private static float linger_duration = 20;

    public static string AUDIO_PERMISSION_SERVER = "audio";
    public static string NO_AUDIO_PERMISSION_SERVER = "noAudio";

    /// <summary>
    /// Delays in seconds, read by AudioChatHandler's join, mute and matchmaking timers.
    /// </summary>
    public static float JOIN_FORCE_DELAY = 0f;
    public static float DISCONNECT_FORCE_DELAY = 1.2f;
    public static float MATCHMAKING_FORCE_DELAY_CLASSIC = 0f;
    public static float MATCHMAKING_FORCE_DELAY_CRICKET = 2f;
    public const float MATCHMAKING_RINGER_TIME_DURATION = 2.5f;
    public static float GAMESUMMARY_FORCE_DELAY = 3f;
    public static float CONNECTING_AUDIO_MAX_DURATION = 2.5f;

    private static Subject<bool> _disconnectionListener;


    public static Dictionary<int, CallStatus> _myPlayerStatus;

    /// <summary>
    /// Returns the flag cached by the last GetAudioChatHandler call with real players. The
    /// simulation path leaves it unchanged, and it is false before any call.
    /// </summary>
    public static bool GetChatStatusFromComa()
    {
        return _isAudioChatEnabled;
    }

    public static IAudioChatHandler GetAudioChatHandler(bool isAnyRealPlayer = true)
    {
        // Every call starts fresh match state by replacing the handler, the status map and the
        // disconnection subject, so subscribers to the old subject get nothing further.
        _audioChatHandler = null;
        _myPlayerStatus = new Dictionary<int, CallStatus>();
        _disconnectionListener = new Subject<bool>();

        if (!isAnyRealPlayer)
        {
            _audioChatHandler = new SimulationAudioChatHandler();
            return _audioChatHandler;
        }

        CoMaClient coma = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance());
        Debug.Log("coma chat enabled:" + coma.Get<bool>(IS_CHAT_ENABLED, VOICE_CHAT_TAG, false));
        _isAudioChatEnabled = coma.Get<bool>(IS_CHAT_ENABLED, VOICE_CHAT_TAG, false);

        if (!_isAudioChatEnabled)
            _audioChatHandler = new EmptyAudioChatHandler();
        else
            _audioChatHandler = new AudioChatHandler();

        return _audioChatHandler;

    }

    public const string ANDROID_AUDIOCHAT_PERMISSION = "android.permission.RECORD_AUDIO";

    public static string GetPermissionsStatus()
    {
        var _status = PersistentDB.getInstance().Get<string>(AnalyticsConstant.UserProperty.PERMISSION_STATUS,
            AnalyticsConstant.Values.NONE);
        return _status;
    }

    public static void ForceLeaveChannel()
    {
        if (_audioChatHandler != null)
        {
            _audioChatHandler.ForceLeaveChannel();
        }
    }

    public static Subject<bool> GetDisconnectionListener()
    {
        return _disconnectionListener;
    }

    public static void SetPermissionsStatus(string value)
    {
        PersistentDB.getInstance().Set<string>(AnalyticsConstant.UserProperty.PERMISSION_STATUS, value);
    }

    public static void SetPlayerImages(Texture2D image, int index)
    {
        ProfileImages[index] = image;
    }
    public static Texture2D GetPlayerImages(int index)
    {
        return ProfileImages[index];
    }
    /// <summary>
    /// Reads the linger duration from remote config as a long, defaulting to 20, and caches it as a
    /// float.
    /// </summary>
    public static float GetLingerDuration()
    {
        CoMaClient coma = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance());
        linger_duration = coma.Get<long>(AC_LINGER_DURATION, string.Empty, 20);
        return linger_duration;
    }

    public static string GetPermissionStatusForServer()
    {
        if (CommonUtilities.CheckPermission(ANDROID_AUDIOCHAT_PERMISSION))
        {
            return AUDIO_PERMISSION_SERVER;
        }
        return NO_AUDIO_PERMISSION_SERVER;
    }

    /// <summary>
    /// Ignored until GetAudioChatHandler has created the map.
    /// </summary>
    public static void SetPlayerAudioStatus(int index, CallStatus status)
    {
        if (_myPlayerStatus != null)
            _myPlayerStatus[index] = status;
    }

    /// <summary>
    /// Needs GetAudioChatHandler to have run first, since the map is null before that; an unknown
    /// index gives CallStatus.None.
    /// </summary>
    public static CallStatus GetAudioStatusForPlayer(int index)
    {
        if (_myPlayerStatus.ContainsKey(index))
            return _myPlayerStatus[index];

        return CallStatus.None;
    }

    public static void KillOptimizationAndConstantPing()
    {
        if (_audioChatHandler != null)
        {
            _audioChatHandler.StopAudioChatStatusConstantUpdater();
            _audioChatHandler.StopEvaluationAndOptimization();
        }
    }
}
