/*
 * Holds the call widget's serialized scene objects and gives the call status handlers toggles for
 * them. DisableMikeStates hides every indicator so each handler can turn on just its own.
 * PlayMicAnim fakes a moving fill level each frame, and LocalizePlayerChatStatus writes a
 * localized connecting label into the info text.
 */
using UnityEngine;
using UniRx;
using System;
using System.Collections.Generic;
using Firebase.Analytics;
using TMPro;
using Zenject;

public class CallStatusControl : MonoBehaviour
{

    private string mmIDInfo;
    
    [SerializeField]
    private TextMeshProUGUI InfoText;
    [SerializeField]
    private GameObject ConnectingAnimation;
    [SerializeField]
    private GameObject MikeActive;
    [SerializeField]
    private GameObject MikeMuted;
    [SerializeField]
    private GameObject MikeMutingAnimation;
    [SerializeField]
    private ParticleSystem WaveRipples;
    [SerializeField]
    private RectTransform MicFill;
    private string ConnectingStatus = "Connecting";
    [Inject]
    RLocalizationManager _LocalizationManager = null;

    IDisposable connectingDisposable = Disposable.Empty;
    Vector2 MicRectSize = new Vector2(4.6f, 10.1f);
    public void SetMikeActiveState(bool state)
    {
        MikeActive.SetActive(state);
    }

    public void SetMikeMutedState(bool state)
    {
         MikeMuted.SetActive(state);
    }

    public void SetMikeMutingAnimationState(bool state)
    {
         MikeMutingAnimation.SetActive(state);
    }

    public void SetConnectingAnimationState(bool state)
    {
         ConnectingAnimation.SetActive(state);
    }

    /// <summary>
    /// Passing false only deactivates the object. Passing true also calls Play so the particles
    /// start emitting.
    /// </summary>
    public void SetWaveRipplesState(bool state)
    {
        WaveRipples.gameObject.SetActive(state);
        if (state)
        {
            WaveRipples.Play();
        }
    }

    public bool IsWaveRipplesPlaying()
    {
        return WaveRipples.isPlaying;
    }

    public void SetMicFillState(bool state)
    {
        MicFill.gameObject.SetActive(state);
    }

    /// <summary>
    /// The volume argument is overwritten. Height comes from Perlin noise sampled at three times
    /// the game time, clamped to 0..1 and scaled by 10.1, while width stays at 4.6. For example, a
    /// noise value of 0.5 gives a height of 5.05.
    /// </summary>
    public void PlayMicAnim( float volume = 0)
    {
        volume = Mathf.Clamp01(Mathf.PerlinNoise(Time.time * 3, 0));
        MicRectSize.y = volume * 10.1f;
        MicFill.sizeDelta = MicRectSize;
    }

    

    public void DisableMikeStates()
    {
        MikeActive.SetActive(false);
        MikeMuted.SetActive(false);
        MikeMutingAnimation.SetActive(false);
        ConnectingAnimation.SetActive(false);
        WaveRipples.gameObject.SetActive(false);
        MicFill.gameObject.SetActive(false);
    }



    public void LocalizePlayerChatStatus(string languageKey)
    {
        Dictionary<string, Dictionary<string, string>> dict = _LocalizationManager.GetlangMap();
        string preferredLanguage = "lang_eng";
        // Looks up CHAT_CONNECTING in the lang_eng table, translates it, and passes the result
        // through the action registered for languageKey. A missing language or entry in the lang
        // map throws KeyNotFoundException.
        ConnectingStatus = _LocalizationManager.GetActionMap()[languageKey].Invoke(LocalizationManager.Translate(dict[preferredLanguage]["CHAT_CONNECTING"]));
        InfoText.SetText(ConnectingStatus);
    }

    public void Dispose()
    {
        connectingDisposable.Dispose();
    }
} 
