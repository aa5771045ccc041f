/*
 * Drives the matchmaking display through its stages. PlayTicker starts the scrolling strip and,
 * one second later, puts one random stock sprite at both ends of the strip. SetTickAndName or
 * SetMatchMakingResult then show the found player and start a gradient flash, which swaps the
 * strip for the matched view partway through. ResetTicker puts the generic sprites back,
 * reshuffles the strip and stops both subscriptions. The flash and the timer each live in one
 * disposable field that is disposed before it is replaced, so only one of each runs at a time.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;
using Zenject;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// Matchmaking Ticker to sync with the awaiting matchmaking status
/// handle Zenject injection for the multilanguage available for the Matchmaking
/// </summary>
public class MatchmakingTicker : MonoBehaviour {
    [SerializeField] private Animator _TickerAnimator;
    [SerializeField] private Image _FlashImage;
    [SerializeField] private Gradient _FlashAnim;
    /// <summary>
    /// Duration of the flash animation
    /// </summary>
    [SerializeField] private float _FlashDuration;

    [SerializeField] private GameObject _StripHolder;

    [SerializeField] private GameObject _MatchedHolder;
    [SerializeField] private Image _FoundImage;
    [SerializeField] private Sprite _GenericPlayer;
    [SerializeField] private Image _FirstImage;
    [SerializeField] private Image _LastImage;
    [SerializeField] private Image[] _StripImages;
    [SerializeField] private int _RandomSeed;
    [SerializeField] private Sprite[] _StockImages;
    [SerializeField] private TextMeshProUGUI _FindText;
    [SerializeField] private TextMeshProUGUI _PlayerName;
    [Inject] private RLocalizationManager _LocalizationManager;
    /// <summary>
    /// Both fields start as Disposable.Empty, so Dispose can be called before the first
    /// subscription without a null check.
    /// </summary>
    private IDisposable _flashDisposable = Disposable.Empty;
    private IDisposable _timerDisposable = Disposable.Empty;
    private Dictionary<string, Dictionary<string, string>> languageDictionary;
    private Sprite _profileImage;
    private string language = "lang_eng";

    private void Awake()
    {
        languageDictionary = new Dictionary<string, Dictionary<string, string>>();
        // This replaces the empty dictionary created on the line above. _LocalizationManager must
        // already be injected when Awake runs, or this call fails with a null reference.
        languageDictionary = _LocalizationManager.GetlangMap();
    }

    /// <summary>
    /// Handle ticks 
    /// display scoped username while matchmaking
    /// and starts image flash based on the timer
    /// </summary>
    /// <param name="name"></param>
    /// <param name="id"></param>
    public void SetTickAndName(string name, int id)
    {
        _PlayerName.text = Utilities.FormattedAudioChatName(name, false);
        _PlayerName.ForceMeshUpdate();
        // ForceMeshUpdate rebuilds the text mesh so textBounds holds the new name's width; the
        // rect then fits that width, with a fixed height of 65.
        _PlayerName.rectTransform.sizeDelta = new Vector2(_PlayerName.textBounds.size.x, 65f);

        if (_PlayerName != null)
            _PlayerName.gameObject.SetActive(true);

        // Switches the animator from scrolling to the found state before the flash begins.
        _TickerAnimator.SetBool("Found", true);
        _TickerAnimator.SetBool("Scroll", false);
        
        // Stops any flash that is still running, so two flashes never drive the flash image at
        // once.
        _flashDisposable.Dispose();
        _flashDisposable = Flash().Subscribe();
    }

    public void SetMatchMakingResult(bool PlayerFound, Sprite tex = null)
    {
        // A null sprite keeps the stored profile image, which is the generic player sprite after
        // ResetTicker.
        if(tex != null)
        {
            _profileImage = tex;
        }
        _FoundImage.sprite = _profileImage;
        _flashDisposable.Dispose();
        _flashDisposable = Flash().Subscribe();
    }

    public void PlayTicker()
    {
        _TickerAnimator.SetBool("Scroll", true);
        _timerDisposable.Dispose();
        // The timer fires once after one second, and the sprite swap runs on completion. Disposing
        // first cancels a swap that is still pending from an earlier call.
        _timerDisposable = Observable.Timer(System.TimeSpan.FromSeconds(1)).DoOnCompleted(() =>
          {
              // The same stock sprite goes to the first and last strip slots, so both ends of the
              // scrolling strip match.
              int randInt = RandomGeneratorUtilities.Next(RandomGeneratorLayers.Gameplay, 0, _StockImages.Length - 1);
              _FirstImage.sprite = _StockImages[randInt];
              _LastImage.sprite = _StockImages[randInt];
          }).Subscribe();
    }

    /// <summary>
    /// Reset matchmaking ticker
    /// </summary>
    public void ResetTicker()
    {
        _TickerAnimator.SetBool("Scroll", false);
        _TickerAnimator.SetBool("Found", false);
        _FirstImage.sprite = _GenericPlayer;
        _LastImage.sprite = _GenericPlayer;
        // The strip is refilled from a fresh shuffle each time the ticker resets.
        ShuffleImages();
        _StripHolder.gameObject.SetActive(true);
        _MatchedHolder.gameObject.SetActive(false);
        if (_PlayerName != null)
            _PlayerName.gameObject.SetActive(false);
        // Clears the profile image, so a later SetMatchMakingResult without a sprite shows the
        // generic player.
        _profileImage = _GenericPlayer;
        _flashDisposable.Dispose();
        _timerDisposable.Dispose();
    }

    public void ShuffleImages()
    {
        // The fixed seed gives the same sequence of swap indices on every call. Because the array
        // is shuffled in place, each call still starts from the order the last call left.
        System.Random rand = new System.Random(_RandomSeed);
        for (int i = _StockImages.Length - 1; i > 0; i--)
        {
            // Each position from the end down to 1 swaps with an index drawn from the whole array.
            int n = rand.Next(0, _StockImages.Length);
            Sprite temp = _StockImages[i];
            _StockImages[i] = _StockImages[n];
            _StockImages[n] = temp;
        }

        // Each strip slot takes the stock sprite at the same index, so _StockImages needs at least
        // as many entries as _StripImages.
        for (int i = 0; i < _StripImages.Length; i++)
        {
            _StripImages[i].sprite = _StockImages[i];
        }
    }

    /// <summary>
    /// Start the flash after matchmaking is done with a gradient animation
    /// (time will be based on the matchmaking time duration of _flashDuration)
    /// </summary>
    /// <returns></returns>
    private IObservable<Unit> Flash()
    {
        // t and animTime are new for each Flash call and are captured by the lambdas, so each
        // subscription tracks its own progress.
        float t = 0;
        float animTime = 0;
        // Runs once per frame. TakeWhile tests the t that the Do step has just set, so the frame
        // that first reaches t = 1 is the last one and completes the stream.
        return Observable.EveryUpdate()
            .DoOnSubscribe(() => {
                _FlashImage.gameObject.SetActive(true);
                // The image starts transparent, so nothing flashes before the first frame's colour
                // is set.
                _FlashImage.color = Color.clear;
            })
            .Do((dummy) => {
                // Progress goes from 0 to 1 over _FlashDuration seconds. For example, with a 2 s
                // duration at 1 s elapsed, t = 0.5 and the gradient's middle colour is shown.
                t = Mathf.Clamp01(animTime / _FlashDuration);
                _FlashImage.color = _FlashAnim.Evaluate(t);
                // Once the flash is past 45%, the strip is hidden and the matched view is shown;
                // this is set again on every later frame.
                if(t > 0.45f)
                {
                    _StripHolder.gameObject.SetActive(false);
                    _MatchedHolder.gameObject.SetActive(true);
                }
                // Elapsed time is added after the colour is evaluated, so the first frame always
                // shows the gradient at t = 0.
                animTime += Time.deltaTime;
            })
            .TakeWhile((dummy) => t < 1)
            .DoOnCompleted(() => {
                // On completion the flash image is hidden and the stored subscription is released.
                _FlashImage.gameObject.SetActive(false);
                _flashDisposable.Dispose();
            })
            .AsSingleUnitObservable();
    }
}
