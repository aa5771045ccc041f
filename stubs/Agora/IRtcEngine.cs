// Stand-in for the Agora voice SDK engine (agora_gaming_rtc.IRtcEngine): no audio; joining and leaving a channel raise the SDK's callbacks on the main thread.
using System;
using UnityEngine;

namespace agora_gaming_rtc
{
    public enum CHANNEL_PROFILE { CHANNEL_PROFILE_COMMUNICATION = 0, CHANNEL_PROFILE_LIVE_BROADCASTING = 1, GAME_FREE_MODE = 2, GAME_COMMAND_MODE = 3 }

    public struct RtcStats
    {
        public uint duration;
        public uint txBytes;
        public uint rxBytes;
        public uint users;
    }

    public delegate void JoinChannelSuccessHandler(string channelName, uint uid, int elapsed);
    public delegate void ReJoinChannelSuccessHandler(string channelName, uint uid, int elapsed);
    public delegate void LeaveChannelHandler(RtcStats stats);
    public delegate void ConnectionLostHandler();
    public delegate void UserAudioQualityHandler(uint uid, int quality, ushort delay, ushort lost);

    public class IRtcEngine
    {
        static IRtcEngine engine;

        public JoinChannelSuccessHandler OnJoinChannelSuccess;
        public ReJoinChannelSuccessHandler OnReJoinChannelSuccess;
        public LeaveChannelHandler OnLeaveChannel;
        public ConnectionLostHandler OnConnectionLost;
        public UserAudioQualityHandler onUserAudioQuality;

        string channel;
        float joinedAt;

        IRtcEngine() { }

        public static IRtcEngine GetEngine(string appId)
        {
            if (engine == null)
            {
                Debug.Log("Agora.GetEngine " + appId);
                engine = new IRtcEngine();
            }
            return engine;
        }

        public static void Destroy() { engine = null; }

        public int SetChannelProfile(CHANNEL_PROFILE profile)
        {
            Debug.Log("Agora.SetChannelProfile " + profile);
            return 0;
        }

        /// <summary>Joins at once; OnJoinChannelSuccess follows on the main thread. Joining while in a channel is refused (-17), as the SDK does.</summary>
        public int JoinChannel(string channelName, string info, uint uid)
        {
            Debug.Log("Agora.JoinChannel " + channelName + " uid " + uid + " (" + info + ")");
            if (channel != null) return -17;
            channel = channelName;
            joinedAt = Time.time;
            Engine.Post(() => OnJoinChannelSuccess?.Invoke(channelName, uid, 0));
            return 0;
        }

        public int LeaveChannel()
        {
            Debug.Log("Agora.LeaveChannel " + (channel ?? "(not in a channel)"));
            if (channel == null) return 0;
            var stats = new RtcStats { duration = (uint)Math.Max(0f, Time.time - joinedAt), users = 1 };
            channel = null;
            Engine.Post(() => OnLeaveChannel?.Invoke(stats));
            return 0;
        }

        /// <summary>The real SDK hands queued callbacks over here; this one posts them to the main thread already.</summary>
        public void Poll() { }
    }
}
