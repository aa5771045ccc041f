/*
 * Drives the end-of-game results screen by reading the global store (mode, player count, game
 * choice and display flags) and switching on, filling and resizing the elements held by an
 * injected view model. SetResultData puts the winner in the top slot and spreads the losers over
 * the second, third and fourth slots according to player count. GameSummaryDisplay, SetBG and
 * SetupPlayerBorder choose which buttons, panels, borders and backgrounds are visible. Start fits
 * the canvas scaler to the screen aspect, localizes labels and subscribes the button handlers.
 * Pulse effects and a per-second countdown run on UniRx timers whose handles live in fields, so
 * each restart disposes the previous run first.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using static LPUnidux;
using TMPro;
using EE;

/// <summary>
/// As a MonoBehaviour its Start runs once before the first frame, after the injected fields are
/// filled; Dispose releases the subscriptions it made.
/// </summary>
public class GameSummaryScreenPresenter : MonoBehaviour, IDisposable
{
    [Inject]
    SummaryScreenViewModel _ViewModel;
    /// <summary>
    /// Collects every click subscription made in SetupButtonHandlers; it is only created in Start,
    /// so Dispose relies on Start having run.
    /// </summary>
    CompositeDisposable _OnClickDisposables;
    /// <summary>
    /// Scaler bound under a named injection id; Start sets whether it scales by width or by height.
    /// </summary>
    [Inject(Id = "SummaryCanvasScalar")]
    CanvasScaler _scalar;
    [Inject]
    RLocalizationManager _LocalizationManager;
    /// <summary>
    /// Starts as Disposable.Empty so the first Dispose call in HandlePulseEffect is a no-op rather
    /// than a null dereference.
    /// </summary>
    IDisposable _pulseTaskDisposable = Disposable.Empty;
    /// <summary>
    /// Same empty start as the pulse handle, so HandlerTimer and the button handlers can dispose it
    /// before any countdown has begun.
    /// </summary>
    IDisposable _timerDisposable = Disposable.Empty;
    /// <summary>
    /// Format string with one placeholder; TextMeshPro rich-text size and color tags enlarge and
    /// color the remaining-time part.
    /// </summary>
    string callTimerInfoText = "Call ends in <size=52><color=red>{0}</color></size>";

    void Start()
    {
        float width = Screen.width;
        float height = Screen.height;
        // Aspect ratio as width over height; for example 1080x1920 gives 0.5625, which takes the
        // second branch, while 1080x1800 gives 0.6 and takes the first. A ratio of exactly 0.57
        // meets the first test, so the second branch only runs for smaller values.
        float ratio = width / height;
        if (ratio >= 0.57f)
        {
            // A value of 1 makes the canvas scale to match screen height.
            _scalar.matchWidthOrHeight = 1.0f;
        }
        else if (ratio <= 0.57f)
        {
            // A value of 0 makes the canvas scale to match screen width.
            _scalar.matchWidthOrHeight = 0.0f;
        }
        // Must exist before SetupButtonHandlers, which adds each subscription to it.
        _OnClickDisposables = new CompositeDisposable();
        // Reads injected view model fields, so it can only run once injection has completed.
        this.Localize(_LocalizationManager.GetActiveLanguage());
        SetupButtonHandlers();
    }

    public void ConfigureSharePanel()
    {
        // Looks up a child named "SharePanel" under the holder; that child must exist and carry a
        // SharePanel component for the call below to work.
        SharePanel _SharePanel = _ViewModel._SharePanelHolder.Find("SharePanel").GetComponent<SharePanel>();
            // Tells the share panel which screen opened it.
            _SharePanel.Configure(PanelRequesterType.GameSummary);
    }

    public void SetupPlayerBorder()
    {
        // Online multiplayer and private table games hide all four player borders; every other
        // choice shows them.
        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER || LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
        {
            _ViewModel._WinnerBorder.gameObject.SetActive(false);
            _ViewModel._SecondBorder.gameObject.SetActive(false);
            _ViewModel._ThirdBorder.gameObject.SetActive(false);
            _ViewModel._FourthBorder.gameObject.SetActive(false);
        }
        else
        {
            _ViewModel._WinnerBorder.gameObject.SetActive(true);
            _ViewModel._SecondBorder.gameObject.SetActive(true);
            _ViewModel._ThirdBorder.gameObject.SetActive(true);
            _ViewModel._FourthBorder.gameObject.SetActive(true);
        }
    }

    public void GameSummaryDisplay()
    {
        // When the store says to show the screen, wallet container visibility is refreshed before
        // the object is activated.
        if (LPStore.State.GameSummaryDisplayStatus.show)
        {
            WalletExpCoinsDisplay();
            this.gameObject.SetActive(true);
        }
        else if (!LPStore.State.GameSummaryDisplayStatus.show)
        {
            this.gameObject.SetActive(false);
        }
        // A game counts as private through either the current choice or the persistent session
        // flag; private games get one dedicated exit button and no rematch button.
        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE || PersistentSessionManager.getInstance().GetIsPrivate() == true)
        {
            _ViewModel._GameSummaryExitButtonPvt.gameObject.SetActive(true);
            _ViewModel._GameSummaryExitButton.gameObject.SetActive(false);
            _ViewModel._GameSummaryRematchButton.gameObject.SetActive(false);
        }
        else
        {
            _ViewModel._GameSummaryExitButtonPvt.gameObject.SetActive(false);
            _ViewModel._GameSummaryExitButton.gameObject.SetActive(true);
            _ViewModel._GameSummaryRematchButton.gameObject.SetActive(true);
        }
        // The black "won" panel appears only for online multiplayer.
        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
        {
            _ViewModel._WonBlackPanel.gameObject.SetActive(true);
        }
        else
        {
            _ViewModel._WonBlackPanel.gameObject.SetActive(false);
        }
    }

    public void HandlePulseEffect()
    {
        // The previous delayed play is disposed first so repeated calls replace it rather than
        // stacking several pending plays.
        if (LPState.GameSummaryDisplayStatus.showPulseEffect)
        {
            _pulseTaskDisposable.Dispose();
            // After the delay constant taken from AudioChatManager, all four pulse effects are
            // started together in one callback.
            _pulseTaskDisposable = Observable.Timer(TimeSpan.FromSeconds(AudioChatManager.GAMESUMMARY_FORCE_DELAY))
                .Do((_) =>
                {
                    _ViewModel._PulseEffectWinner.Play();
                    _ViewModel._PulseEffectSecond.Play();
                    _ViewModel._PulseEffectThird.Play();
                    _ViewModel._PulseEffectFourth.Play();
                })
                .Subscribe();
        }
        else
        {
            // With the flag off, all four effects are stopped at once.
            _ViewModel._PulseEffectWinner.Stop();
            _ViewModel._PulseEffectSecond.Stop();
            _ViewModel._PulseEffectThird.Stop();
            _ViewModel._PulseEffectFourth.Stop();
        }
    }

    public void HandlerTimer()
    {
        // The same store flag gates the countdown; any running countdown is disposed before a new
        // one starts, so only one interval writes to the text.
        if (LPState.GameSummaryDisplayStatus.showPulseEffect)
        {
            _ViewModel._CountDownTimer.gameObject.SetActive(true);
            _timerDisposable.Dispose();
            // Starts a countdown from the store's timer value; the returned handle is kept so
            // later calls and the button handlers can stop it.
            _timerDisposable = ConvertToTimer(_ViewModel._CountDownTimerText, LPState.GameSummaryDisplayStatus.timer);
        }
        else
        {
            _ViewModel._CountDownTimer.gameObject.SetActive(false);
            _timerDisposable.Dispose();
        }
    }

    /// <summary>
    /// Returns a subscription that writes the formatted time once on subscribe and then on every
    /// one-second tick. The lambda captures the timer parameter, so decrementing it changes only
    /// this captured copy, not the store. Trace with 30: subscribe shows 30, the first tick shows
    /// 30 and then sets 29, and the second tick shows 29. The cast to long drops any fraction, so
    /// 12.7 is formatted as 12. The interval has no end of its own and keeps ticking, even below
    /// zero, until the handle is disposed.
    /// </summary>
    IDisposable ConvertToTimer(TextMeshProUGUI text, float timer)
    {
        return Observable.Interval(TimeSpan.FromSeconds(1))
                .DoOnSubscribe(() => text.text = String.Format(callTimerInfoText, Utilities.ParseAndFormatEpochTime((long)timer)))
                .Do((_) =>
                {
                    text.text = String.Format(callTimerInfoText, Utilities.ParseAndFormatEpochTime((long)timer));
                    timer -= 1;
                })
                .Subscribe();
    }

    /// <summary>
    /// Each source string is always read from the "lang_eng" table and passed through
    /// LocalizationManager.Translate. The result then goes through the action registered for
    /// languageKey, so languageKey only picks that final transform. A key missing from either
    /// dictionary makes the indexer throw KeyNotFoundException.
    /// </summary>
    public void Localize(string languageKey)
    {
        Dictionary<string, Dictionary<string, string>> langMap = _LocalizationManager.GetlangMap();
        string defaultKey = "lang_eng";
        _ViewModel._PvtExitButtonText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[defaultKey]["SUMMARY_HOME"]));
        _ViewModel._ExitButtonText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[defaultKey]["SUMMARY_HOME"]));
        _ViewModel._RematchButtonText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[defaultKey]["SUMMARY_REMATCH"]));
        _ViewModel._WonCoinText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(langMap[defaultKey]["SUMMARY_WON"]));
        // The reward amount comes from the wallet manager for the current player setup and mode;
        // it is shown as a plain number, not translated.
        _ViewModel._WonCoinAmount.text = WalletManager.getInstance().GetRewardAmount(LPStore.State.PlayerSetupType.CurrentPlayerSetupType, LPStore.State.Mode.CurrentMode).ToString();
        // ForceMeshUpdate rebuilds the text meshes now, so textBounds reflects the new strings in
        // this frame; each rect is then sized to its measured text width with a fixed height of
        // 70.
        _ViewModel._WonCoinText.ForceMeshUpdate(false);
        _ViewModel._WonCoinAmount.ForceMeshUpdate(false);
        _ViewModel._WonCoinText.rectTransform.sizeDelta = new Vector2(_ViewModel._WonCoinText.textBounds.size.x,70f);
        _ViewModel._WonCoinAmount.rectTransform.sizeDelta = new Vector2(_ViewModel._WonCoinAmount.textBounds.size.x, 70f);
    }

    /// <summary>
    /// Registers the rematch, exit and private-exit handlers, each added to the composite so
    /// Dispose removes them all.
    /// </summary>
    private void SetupButtonHandlers()
    {
        _ViewModel._GameSummaryRematchButton.OnClickAsObservable().Subscribe((_) =>
        {
            // The selected bet is converted to long and compared with the coin balance using >=,
            // so a bet of 500 passes with exactly 500 coins but fails with 400, which opens the
            // insufficient-coins display instead.
            long currentSeletedBetAmount = Convert.ToInt64(WalletManager.getInstance().GetCurrentSelectedAmount());
            bool sufficientCoinsInWallet = PersistentWalletManager.getInstance().GetCurrency(Currency.COIN) >= currentSeletedBetAmount;
            if (sufficientCoinsInWallet)
            {
                // Analytics state is set to not resumed with the rematch source before two events
                // are emitted in order: completion-rematch, then game-initiated.
                AnalyticsState.getInstance()._didResume = false;
                AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_REMATCH;
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_COMPLETION_REMATCH);
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_INITIATED);
                NewGameResume.SetShouldOnlineResume(false);
                AudioActionDispatcher.HideAudioChatItems();
                // The countdown is stopped and audio chat items hidden before navigating to the
                // new match.
                _timerDisposable.Dispose();
                NavigateFromMode.NavigateToNewMatch();
            }
            else
            {
                InsufficientDisplayActions.DispatchShowAction();
            }
        }).AddTo(_OnClickDisposables);
        _ViewModel._GameSummaryExitButton.OnClickAsObservable().Subscribe((_) =>
        {
            // The current mode picks which game scene to hide and which navigator returns to the
            // lobby; a mode outside these four dispatches no navigation but still runs the shared
            // cleanup below.
            if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
            {
                GameDisplayActions.DispatchHideClassicGameSceneAction();
                NavigateFromGame.NavigateToLobby();
            }
            else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
            {
                ShortLudoGameDisplayActions.DispatchHideShortLudoGameSceneAction();
                NavigateFromShortLudoGame.NavigateToLobby();
            }
            else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET)
            {
                CricketGameDisplayActions.DispatchHideCricketGameSceneAction();
                NavigateFromCricketGame.NavigateToLobby();
            }
            else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE)
            {
                TreasureGameDisplayActions.DispatchHideTreasureGameSceneAction();
                NavigateFromTreasureGame.NavigateToLobby();
            }
            // Shared cleanup after leaving: clear the online-resume flag, record the home event
            // with the game-complete source, reset the game, hide audio chat and stop the
            // countdown.
            NewGameResume.SetShouldOnlineResume(false);
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_COMPLETE;
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_COMPLETION_HOME);
            PresenterUtils.ResetGame();
            AudioActionDispatcher.HideAudioChatItems();
            _timerDisposable.Dispose();
        }).AddTo(_OnClickDisposables);
        _ViewModel._GameSummaryExitButtonPvt.OnClickAsObservable().Subscribe((_) =>
        {
            // The private exit first navigates through the in-game header's lobby route and then
            // runs the mode-specific hide and navigation; treasure mode has no branch here, so
            // only the header route applies to it.
            NavigateFromInGameHeader.NavigateToLobby();
            if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
            {
                GameDisplayActions.DispatchHideClassicGameSceneAction();
                NavigateFromGame.NavigateToLobby();
            }
            else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
            {
                ShortLudoGameDisplayActions.DispatchHideShortLudoGameSceneAction();
                NavigateFromShortLudoGame.NavigateToLobby();
            }
            else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET)
            {
                CricketGameDisplayActions.DispatchHideCricketGameSceneAction();
                NavigateFromCricketGame.NavigateToLobby();
            }
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_COMPLETE;
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_COMPLETION_HOME);
            NewGameResume.SetShouldOnlineResume(false);
            PresenterUtils.ResetGame();
            AudioActionDispatcher.HideAudioChatItems();
            _timerDisposable.Dispose();
        }).AddTo(_OnClickDisposables);
        
    }

    /// <summary>
    /// Turns every element of the four slots on or off together. The winner border is not in this
    /// list, so its visibility comes only from SetupPlayerBorder.
    /// </summary>
    void ResetGameSummary(bool show)
    {
        _ViewModel._Winner.gameObject.SetActive(show);
        _ViewModel._WinnerName.gameObject.SetActive(show);
        _ViewModel._WinnerScore.gameObject.SetActive(show);
        _ViewModel._WinnerScoreDot.gameObject.SetActive(show);
        _ViewModel._PulseEffectWinner.gameObject.SetActive(show);

        _ViewModel._Second.gameObject.SetActive(show);
        _ViewModel._SecondBorder.gameObject.SetActive(show);
        _ViewModel._SecondName.gameObject.SetActive(show);
        _ViewModel._SecondScore.gameObject.SetActive(show);
        _ViewModel._SecondScoreDot.gameObject.SetActive(show);
        _ViewModel._PulseEffectSecond.gameObject.SetActive(show);

        _ViewModel._Third.gameObject.SetActive(show);
        _ViewModel._ThirdBorder.gameObject.SetActive(show);
        _ViewModel._ThirdName.gameObject.SetActive(show);
        _ViewModel._ThirdScore.gameObject.SetActive(show);
        _ViewModel._ThirdScoreDot.gameObject.SetActive(show);
        _ViewModel._PulseEffectThird.gameObject.SetActive(show);

        _ViewModel._Fourth.gameObject.SetActive(show);
        _ViewModel._FourthBorder.gameObject.SetActive(show);
        _ViewModel._FourthName.gameObject.SetActive(show);
        _ViewModel._FourthScore.gameObject.SetActive(show);
        _ViewModel._FourthScoreDot.gameObject.SetActive(show);
        _ViewModel._PulseEffectFourth.gameObject.SetActive(show);
    }

    /// <summary>
    /// Clears the saved resume state and last session data, then shows every slot so the
    /// player-count branches only need to hide unused ones. The losers array must hold at least one
    /// entry for two players, two for three and three for four; a shorter array throws
    /// IndexOutOfRangeException. Two players put the loser in the third slot; three players use the
    /// second and fourth slots; four players fill the second, third and fourth slots in array
    /// order.
    /// </summary>
    public void SetResultData(PlayerProfile winner, PlayerProfile[] losers)
    {
        GameResumeUtils.RemoveSavedGameState();
        PersistenceManagement.ClearLastSessionData();
        ResetGameSummary(true);
        _ViewModel._WinnerName.text = winner.name;
        _ViewModel._WinnerBorder.color = winner.playerColor;
        // Scores and score dots are shown only in cricket and treasure modes; otherwise the
        // winner's score, dot and pulse effect are hidden.
        if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET || LPStore.State.Mode.CurrentMode == ModesState. Modes.TREASURE)
        {
            _ViewModel._WinnerScore.text = winner.playerScore;
            // Sprite.Create wraps the whole texture with a centred pivot, making a new Sprite on
            // every call.
            _ViewModel._WinnerScoreDot.sprite = Sprite.Create(winner.profileScoreDot, new Rect(0, 0, winner.profileScoreDot.width, winner.profileScoreDot.height), new Vector2(0.5f, 0.5f));
        }
        else
        {
            _ViewModel._WinnerScore.gameObject.SetActive(false);
            _ViewModel._WinnerScoreDot.gameObject.SetActive(false);
            _ViewModel._PulseEffectWinner.gameObject.SetActive(false);
        }
        _ViewModel._Winner.sprite = Sprite.Create(winner.profileImage, new Rect(0, 0, winner.profileImage.width, winner.profileImage.height), new Vector2(0.5f, 0.5f));
        // Runs after ResetGameSummary has turned the borders on, so online and private games end
        // with all four hidden; the branches below then hide the borders of unused slots.
        SetupPlayerBorder();
        if (LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)
        {
            _ViewModel._Second.gameObject.SetActive(false);
            _ViewModel._SecondName.gameObject.SetActive(false);
            _ViewModel._SecondScore.gameObject.SetActive(false);
            _ViewModel._SecondBorder.gameObject.SetActive(false);
            _ViewModel._SecondScoreDot.gameObject.SetActive(false);
            _ViewModel._Fourth.gameObject.SetActive(false);
            _ViewModel._FourthName.gameObject.SetActive(false);
            _ViewModel._FourthScore.gameObject.SetActive(false);
            _ViewModel._FourthBorder.gameObject.SetActive(false);
            _ViewModel._FourthScoreDot.gameObject.SetActive(false);
            _ViewModel._PulseEffectSecond.gameObject.SetActive(false);
            _ViewModel._PulseEffectFourth.gameObject.SetActive(false);
            // In a two-player game the single loser appears in the third slot, across from the
            // winner, while the second and fourth slots are hidden.
            _ViewModel._ThirdName.text = losers[0].name;
            if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET || LPStore.State.Mode.CurrentMode == ModesState. Modes.TREASURE)
            {
                _ViewModel._ThirdScore.gameObject.SetActive(true);
                _ViewModel._ThirdScoreDot.gameObject.SetActive(true);
                _ViewModel._ThirdScore.text = losers[0].playerScore;
                _ViewModel._PulseEffectThird.gameObject.SetActive(true);
            }
            else
            {
                _ViewModel._ThirdScore.gameObject.SetActive(false);
                _ViewModel._ThirdScoreDot.gameObject.SetActive(false);
                _ViewModel._PulseEffectThird.gameObject.SetActive(false);
            }
            _ViewModel._Third.sprite = Sprite.Create(losers[0].profileImage, new Rect(0, 0, losers[0].profileImage.width, losers[0].profileImage.height), new Vector2(0.5f, 0.5f));
            // The score dot sprite and border color are assigned even when the score is hidden, so
            // the loser's textures must exist in every mode.
            _ViewModel._ThirdScoreDot.sprite = Sprite.Create(losers[0].profileScoreDot, new Rect(0, 0, losers[0].profileScoreDot.width, losers[0].profileScoreDot.height), new Vector2(0.5f, 0.5f));
            _ViewModel._ThirdBorder.color = losers[0].playerColor;
        }
        else if (LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.THREE_PLAYER)
        {
            // In a three-player game the third slot is hidden, and losers 0 and 1 go to the second
            // and fourth slots.
            _ViewModel._Third.gameObject.SetActive(false);
            _ViewModel._ThirdName.gameObject.SetActive(false);
            _ViewModel._ThirdScore.gameObject.SetActive(false);
            _ViewModel._ThirdBorder.gameObject.SetActive(false);
            _ViewModel._ThirdScoreDot.gameObject.SetActive(false);
            _ViewModel._PulseEffectThird.gameObject.SetActive(false);
            if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET || LPStore.State.Mode.CurrentMode == ModesState. Modes.TREASURE)
            {
                _ViewModel._SecondScore.gameObject.SetActive(true);
                _ViewModel._SecondScoreDot.gameObject.SetActive(true);
                _ViewModel._FourthScore.gameObject.SetActive(true);
                _ViewModel._FourthScoreDot.gameObject.SetActive(true);
                _ViewModel._SecondScore.text = losers[0].playerScore;
                _ViewModel._FourthScore.text = losers[1].playerScore;
                _ViewModel._PulseEffectSecond.gameObject.SetActive(true);
                _ViewModel._PulseEffectFourth.gameObject.SetActive(true);
            }
            else
            {
                _ViewModel._SecondScore.gameObject.SetActive(false);
                _ViewModel._FourthScore.gameObject.SetActive(false);
                _ViewModel._SecondScoreDot.gameObject.SetActive(false);
                _ViewModel._FourthScoreDot.gameObject.SetActive(false);
                _ViewModel._PulseEffectSecond.gameObject.SetActive(false);
                _ViewModel._PulseEffectFourth.gameObject.SetActive(false);
            }
            _ViewModel._Second.sprite = Sprite.Create(losers[0].profileImage, new Rect(0, 0, losers[0].profileImage.width, losers[0].profileImage.height), new Vector2(0.5f, 0.5f));
            _ViewModel._SecondName.text = losers[0].name;
            _ViewModel._Fourth.sprite = Sprite.Create(losers[1].profileImage, new Rect(0, 0, losers[1].profileImage.width, losers[1].profileImage.height), new Vector2(0.5f, 0.5f));
            _ViewModel._FourthName.text = losers[1].name;
            _ViewModel._SecondBorder.color = losers[0].playerColor;
            _ViewModel._FourthBorder.color = losers[1].playerColor;

            _ViewModel._SecondScoreDot.sprite = Sprite.Create(losers[0].profileScoreDot, new Rect(0, 0, losers[0].profileScoreDot.width, losers[0].profileScoreDot.height), new Vector2(0.5f, 0.5f));
            _ViewModel._FourthScoreDot.sprite = Sprite.Create(losers[1].profileScoreDot, new Rect(0, 0, losers[1].profileScoreDot.width, losers[1].profileScoreDot.height), new Vector2(0.5f, 0.5f));
        }
        else if (LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
        {
            // In a four-player game all slots are used, and losers 0, 1 and 2 map to the second,
            // third and fourth slots.
            _ViewModel._Second.gameObject.SetActive(true);
            _ViewModel._SecondName.gameObject.SetActive(true);
            _ViewModel._SecondScoreDot.gameObject.SetActive(true);
            _ViewModel._PulseEffectSecond.gameObject.SetActive(true);
            _ViewModel._Fourth.gameObject.SetActive(true);
            _ViewModel._FourthName.gameObject.SetActive(true);
            _ViewModel._FourthScoreDot.gameObject.SetActive(true);
            _ViewModel._PulseEffectFourth.gameObject.SetActive(true);
            _ViewModel._SecondName.text = losers[0].name;
            _ViewModel._Second.sprite = Sprite.Create(losers[0].profileImage, new Rect(0, 0, losers[0].profileImage.width, losers[0].profileImage.height), new Vector2(0.5f, 0.5f));
            _ViewModel._SecondScoreDot.sprite = Sprite.Create(losers[0].profileScoreDot, new Rect(0, 0, losers[0].profileScoreDot.width, losers[0].profileScoreDot.height), new Vector2(0.5f, 0.5f));
            _ViewModel._ThirdScoreDot.sprite = Sprite.Create(losers[1].profileScoreDot, new Rect(0, 0, losers[1].profileScoreDot.width, losers[1].profileScoreDot.height), new Vector2(0.5f, 0.5f));
            _ViewModel._ThirdName.text = losers[1].name;
            _ViewModel._Third.sprite = Sprite.Create(losers[1].profileImage, new Rect(0, 0, losers[1].profileImage.width, losers[1].profileImage.height), new Vector2(0.5f, 0.5f));
            _ViewModel._FourthName.text = losers[2].name;
            _ViewModel._SecondBorder.color = losers[0].playerColor;
            _ViewModel._ThirdBorder.color = losers[1].playerColor;
            _ViewModel._FourthBorder.color = losers[2].playerColor;
            // The mode check at the end of this branch decides whether the loser scores, score
            // dots and pulse effects activated earlier stay visible.
            if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET || LPStore.State.Mode.CurrentMode == ModesState. Modes.TREASURE)
            {
                _ViewModel._SecondScore.gameObject.SetActive(true);
                _ViewModel._ThirdScore.gameObject.SetActive(true);
                _ViewModel._FourthScore.gameObject.SetActive(true);
                _ViewModel._SecondScoreDot.gameObject.SetActive(true);
                _ViewModel._ThirdScoreDot.gameObject.SetActive(true);
                _ViewModel._FourthScoreDot.gameObject.SetActive(true);
                _ViewModel._SecondScore.text = losers[0].playerScore;
                _ViewModel._ThirdScore.text = losers[1].playerScore;
                _ViewModel._FourthScore.text = losers[2].playerScore;
                _ViewModel._PulseEffectSecond.gameObject.SetActive(true);
                _ViewModel._PulseEffectThird.gameObject.SetActive(true);
                _ViewModel._PulseEffectFourth.gameObject.SetActive(true);
            }
            else
            {
                _ViewModel._SecondScore.gameObject.SetActive(false);
                _ViewModel._ThirdScore.gameObject.SetActive(false);
                _ViewModel._FourthScore.gameObject.SetActive(false);
                _ViewModel._SecondScoreDot.gameObject.SetActive(false);
                _ViewModel._ThirdScoreDot.gameObject.SetActive(false);
                _ViewModel._FourthScoreDot.gameObject.SetActive(false);
                _ViewModel._PulseEffectSecond.gameObject.SetActive(false);
                _ViewModel._PulseEffectThird.gameObject.SetActive(false);
                _ViewModel._PulseEffectFourth.gameObject.SetActive(false);
            }
            _ViewModel._Fourth.sprite = Sprite.Create(losers[2].profileImage, new Rect(0, 0, losers[2].profileImage.width, losers[2].profileImage.height), new Vector2(0.5f, 0.5f));
            _ViewModel._FourthScoreDot.sprite = Sprite.Create(losers[2].profileScoreDot, new Rect(0, 0, losers[2].profileScoreDot.width, losers[2].profileScoreDot.height), new Vector2(0.5f, 0.5f));
        }
    }

    /// <summary>
    /// The won-coins container is hidden whenever FirstLaunchUtils.DisableWallet returns true, and
    /// shown otherwise.
    /// </summary>
    void WalletExpCoinsDisplay()
    {
        bool disableWallet = FirstLaunchUtils.DisableWallet();
        if (disableWallet == true)
        {
            _ViewModel._WonTextContainer.gameObject.SetActive(false);
        }
        else
        {
            _ViewModel._WonTextContainer.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Classic and short modes share the classic background; every other mode, including cricket
    /// and treasure, uses the cricket background.
    /// </summary>
    public void SetBG()
    {
        if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
        {
            _ViewModel._ClassicBG.gameObject.SetActive(true);
            _ViewModel._CricketBG.gameObject.SetActive(false);
        }
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
        {
            _ViewModel._ClassicBG.gameObject.SetActive(true);
            _ViewModel._CricketBG.gameObject.SetActive(false);
        }
        else
        {
            _ViewModel._ClassicBG.gameObject.SetActive(false);
            _ViewModel._CricketBG.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Uses the same mesh-rebuild-then-measure step as Localize so each name rect fits its text
    /// width; the winner name gets height 60 and the other names 80.
    /// </summary>
    private void ResizeTextBounds()
    {
        _ViewModel._WinnerName.ForceMeshUpdate(false);
        _ViewModel._WinnerName.rectTransform.sizeDelta = new Vector2(_ViewModel._WinnerName.textBounds.size.x,60f);

        _ViewModel._SecondName.ForceMeshUpdate(false);
        _ViewModel._SecondName.rectTransform.sizeDelta = new Vector2(_ViewModel._SecondName.textBounds.size.x, 80f);

        _ViewModel._ThirdName.ForceMeshUpdate(false);
        _ViewModel._ThirdName.rectTransform.sizeDelta = new Vector2(_ViewModel._ThirdName.textBounds.size.x, 80f);

        _ViewModel._FourthName.ForceMeshUpdate(false);
        _ViewModel._FourthName.rectTransform.sizeDelta = new Vector2(_ViewModel._FourthName.textBounds.size.x, 80f);
    }

    /// <summary>
    /// Releases the click subscriptions and any pending delayed pulse play; the composite is
    /// created in Start, so this assumes Start has already run.
    /// </summary>
    public void Dispose()
    {
        _OnClickDisposables.Dispose();
        _pulseTaskDisposable.Dispose();
    }
}
