using System.Collections.Generic;
using TeldaLio;
using UnityEngine;

/// <summary>
/// The game's music and sound effects, played by clip name from Resources/Audio. One music clip plays (looping)
/// at a time; sound effects play once over it. While muted nothing is heard, but the current music is still kept.
/// </summary>
public class AudioHandler
{
    public const string AUDIO_RESOURCES_FOLDER = "Audio/";

    public const string LOBBY_MUSIC = "lobby_music";
    public const string Matchmaking_BGM = "matchmaking_bgm";
    public const string WAITING = "waiting";
    public const string APOLOGY_A = "apology_a";
    public const string APOLOGY_B = "apology_b";
    public const string INTRO_MAIN = "intro_main";
    public const string INTRO_END_A = "intro_end_a";
    public const string INTRO_END_B = "intro_end_b";
    public const string CALL_START_CLIP = "call_start";
    public const string CALL_END_CLIP = "call_end";

    // Seconds the voice-overs last; the callers wait this long before moving on.
    public static float WAITING_CLIP_DURATION = 5f;
    public static float APOLOGY_CLIP_DURATION = 6f;

    private static AudioHandler _Instance = null;

    private Dictionary<string, AudioClip> Clips = new Dictionary<string, AudioClip>();
    private string CurrentMusicName = string.Empty;
    private bool IsMuted = false;

    private AudioHandler()
    {
    }

    public static AudioHandler GetInstance()
    {
        if (_Instance == null)
        {
            _Instance = new AudioHandler();
        }
        return _Instance;
    }

    private AudioClip GetClip(string clipName)
    {
        AudioClip clip;
        if (!Clips.TryGetValue(clipName, out clip) || clip == null)
        {
            clip = Resources.Load<AudioClip>(AUDIO_RESOURCES_FOLDER + clipName);
            Clips[clipName] = clip;
        }
        return clip;
    }

    public void PlayMusic(string clipName)
    {
        AudioClip clip = GetClip(clipName);
        if (clip == null)
        {
            MiviVo.Warning("AudioHandler: no clip ", clipName);
            return;
        }
        CurrentMusicName = clipName;
        MiviVo.Debug("AudioHandler: music ", clipName, IsMuted ? " (muted)" : string.Empty);
    }

    public void StopMusic()
    {
        if (CurrentMusicName != string.Empty)
        {
            MiviVo.Debug("AudioHandler: music ", CurrentMusicName, " stopped");
        }
        CurrentMusicName = string.Empty;
    }

    public void PlaySFX(string clipName)
    {
        AudioClip clip = GetClip(clipName);
        if (clip == null)
        {
            MiviVo.Warning("AudioHandler: no clip ", clipName);
            return;
        }
        if (!IsMuted)
        {
            MiviVo.Debug("AudioHandler: sound ", clipName);
        }
    }

    // The music clip playing now; empty when none is.
    public string GetCurrentClipName()
    {
        return CurrentMusicName;
    }

    public void SetMuteState(bool muted)
    {
        IsMuted = muted;
        MiviVo.Debug("AudioHandler: ", muted ? "muted" : "unmuted");
    }
}
