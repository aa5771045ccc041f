/*
 * Runs the in-game header: it reads slices of the global LPStore state and turns view-model
 * objects on or off to match, and it turns button clicks into dispatched actions that change that
 * state. Start sets up canvas scaling, localized text, the profile, all click subscriptions and
 * the effects toggle. The public handler methods take no arguments and read the store again on
 * every call, so they can be run after any state change. Leaving a match goes one of two ways: an
 * interstitial ad followed by GoBackFromGame, or the abuse-report path, which updates the wallet,
 * opens a mail draft and then calls HandleGameExit.
 */
using System.Collections.Generic;
using EE;
using TeldaLio;
using static LPUnidux;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class InGamePresenter : MonoBehaviour, System.IDisposable
{
    //Zenject injection
    [Inject]
    private InGameHeaderScreenViewModel _ViewModel;

    [Inject]
    private SharePanelHandler _ShareHandler;

    [Inject]
    private RLocalizationManager _LocalizationManager;

    /// <summary>
    /// The injection is keyed by id, so the container must bind a CanvasScaler under
    /// "InGameHeaderScalar". Start sets its matchWidthOrHeight from the screen's aspect ratio.
    /// </summary>
    [Inject(Id = "InGameHeaderScalar")]
    private CanvasScaler _scalar;

    /// <summary>
    /// Collects every click subscription made in InGamePresenterButtonHandler so that Dispose can
    /// release them all in one call.
    /// </summary>
    private CompositeDisposable _OnClickDisposables;
    /// <summary>
    /// Starts as Disposable.Empty, so the Dispose call in FreeCoinPanelHandler does nothing harmful
    /// when no real timer has been stored here.
    /// </summary>
    private System.IDisposable _timerForFreeCoinPopUp = Disposable.Empty;

    private void Start()
    {
        float x_new = Screen.width;
        float y_new = Screen.height;

        // Width divided by height in pixels. A 1080x1920 portrait screen gives 0.5625, and a
        // 1080x1800 screen gives 0.6.
        float fac = x_new / y_new;
        float fac1 = 0.57f;
        // At 0.57 or wider the scaler matches height (1). Anything narrower matches width (0). In
        // the examples above, 1080x1920 matches width and 1080x1800 matches height.
        if (fac >= fac1)
        {
            _scalar.matchWidthOrHeight = 1f;
        }
        else if (fac <= fac1)
        {
            _scalar.matchWidthOrHeight = 0;
        }

        // Must be created before InGamePresenterButtonHandler runs, because each subscription is
        // added to this collection.
        _OnClickDisposables = new CompositeDisposable();
        // Fills every header label with the currently active language, including the bet-lost text
        // built from the current bet amount.
        Localize(_LocalizationManager.GetActiveLanguage());
        SetPlayerProfileDetails();
        InGamePresenterButtonHandler();
        DisplayBannerAd();
        // Shows the selected and unselected language buttons that match the active language.
        FirstTimeLanguageSettiongsInit();

        // Reads the persisted effects mute flag. It defaults to false, which means effects are on.
        bool _disableSfx = PersistentDB.getInstance().Get("sfx_mute_state", false, true);

        // A stored false dispatches the "on" action and a stored true dispatches the "off" action.
        // SfxStatusHandler then reads InGameSfxStatus from the store, after the dispatch, to set
        // the strike icon and the audio mute.
        if (!_disableSfx)
        {
            GameSfxActions.DispatchOnGameSfxAction();
        }
        else
        {
            GameSfxActions.DispatchOffGameSfxAction();
        }
        SfxStatusHandler();
    }

    /// <summary>
    /// Fills the profile picture and name from the user info returned by FacebookLoginHandler.
    /// </summary>
    public void SetPlayerProfileDetails()
    {
        UserInfo _userInfo = FacebookLoginHandler.GetInstance().FetchUserInfoFromFB();

        // When no picture is returned, the sprite already assigned in the view stays in place.
        if (_userInfo.ProfilePic != null)
            _ViewModel._PlayerProfilePicture.sprite = _userInfo.ProfilePic;

        // Only a name exactly equal to the empty string falls back to the dummy profile name. Any
        // other value, null included, is written as it is.
        if (_userInfo.Name != string.Empty)
        {
            _ViewModel._PlayerProfileName.text = _userInfo.Name;
        }
        else
        {
            _ViewModel._PlayerProfileName.text = FacebookLoginHandler.GetInstance().GetDummyfbProfileName();
        }
    }

    /// <summary>
    /// Shows the report-abuse popup for the player named in abuseReportSate. When the flag is off,
    /// the popup is hidden.
    /// </summary>
    public void HandleReportAbuse()
    {
        if (LPState.abuseReportSate.Abused)
        {
            _ViewModel._ReportAbusePopup.gameObject.SetActive(true);
            Texture2D Texture = AudioChatManager.GetPlayerImages(LPState.abuseReportSate.playerId);
            // Wraps the whole texture in a new sprite with a centred pivot. A fresh Sprite is
            // created on every call that takes this branch.
            _ViewModel._AbuserImage.sprite = Sprite.Create(Texture, new Rect(0f, 0f, Texture.width, Texture.height), new Vector2(0.5f, 0.5f));
            _ViewModel._AbuserName.text = LPState.abuseReportSate.playerName;
        }
        else
        {
            _ViewModel._ReportAbusePopup.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same pattern as HandleReportAbuse, but it reads the separate confirm state slice and fills
    /// the second image and name fields.
    /// </summary>
    public void HandleReportAbuseConfirm()
    {
        if (LPState.abuseConfirmReportSate.AbusedConfirm)
        {
            _ViewModel._ReportAbuseConfirm.gameObject.SetActive(true);
            Texture2D Texture = AudioChatManager.GetPlayerImages(LPState.abuseConfirmReportSate.playerId);
            _ViewModel._AbuserImage2.sprite = Sprite.Create(Texture, new Rect(0f, 0f, Texture.width, Texture.height), new Vector2(0.5f, 0.5f));
            _ViewModel._AbuserName2.text = LPState.abuseConfirmReportSate.playerName;
        }
        else
        {
            _ViewModel._ReportAbuseConfirm.gameObject.SetActive(false);
        }
    }

    public void SoundStatusHandler()
    {
        // Both icons are hidden first and then exactly one is shown, so the on and off icons can
        // never be visible together.
        _ViewModel._OutOfGameSoundOn.gameObject.SetActive(false);
        _ViewModel._OutOfGameSoundOff.gameObject.SetActive(false);


        if (LPStore.State.InGameSoundStatus.show == true)
        {
            _ViewModel._OutOfGameSoundOn.gameObject.SetActive(true);

        }
        else if (!LPStore.State.InGameSoundStatus.show)
        {

            _ViewModel._OutOfGameSoundOff.gameObject.SetActive(true);

        }
    }

    /// <summary>
    /// Makes the effects strike icon and the global audio mute follow InGameSfxStatus.active.
    /// Active means no strike and unmuted. Inactive means strike shown and muted.
    /// </summary>
    public void SfxStatusHandler()
    {
        _ViewModel._OutOfGameSfxStrike.gameObject.SetActive(false);

        if (LPStore.State.InGameSfxStatus.active == true)
        {

            _ViewModel._OutOfGameSfxStrike.gameObject.SetActive(false);
            AudioHandler.GetInstance().SetMuteState(false);
        }
        else if (!LPStore.State.InGameSfxStatus.active)
        {

            _ViewModel._OutOfGameSfxStrike.gameObject.SetActive(true);
            AudioHandler.GetInstance().SetMuteState(true);
        }
    }

    /// <summary>
    /// The tint is shown only when PopUpTintPanelDisplay is ACTIVE. Every other status hides it.
    /// </summary>
    public void PopupTintDisplayHandler()
    {
        _ViewModel._PopupTint.gameObject.SetActive(false);
        if (LPStore.State.HeaderDisplayState.PopUpTintPanelDisplay == HeadersDisplayState.DisplayStatus.ACTIVE)
        {
            _ViewModel._PopupTint.gameObject.SetActive(true);
        }
        else
        {
            _ViewModel._PopupTint.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same rule as the popup tint, applied to the header tint and HeaderTintPanelDisplay.
    /// </summary>
    public void HeaderTintDisplayHandler()

    {
        _ViewModel._HeaderTint.gameObject.SetActive(false);
        if (LPStore.State.HeaderDisplayState.HeaderTintPanelDisplay == HeadersDisplayState.DisplayStatus.ACTIVE)
        {
            _ViewModel._HeaderTint.gameObject.SetActive(true);
        }
        else
        {
            _ViewModel._HeaderTint.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Opens or closes the share popup and keeps the popup tint in step with it.
    /// </summary>
    public void ConfigureSharePopup(bool show)
    {
        if (show)
        {
            _ViewModel._SharePopup.gameObject.SetActive(true);
            // Transform.Find with a plain name searches only direct children. The panel must
            // therefore be a direct child of the holder named exactly "SharePanel". Otherwise Find
            // returns null and the GetComponent call throws.
            SharePanel _sharePanelComponent = _ViewModel._SharePopupPanelHolder.Find("SharePanel").GetComponent<SharePanel>();
            // Tells the share panel that it is hosted as a popup before the tint is dispatched.
            _sharePanelComponent.Configure(PanelRequesterType.Popup);
            InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
        }
        else
        {
            _ViewModel._SharePopup.gameObject.SetActive(false);
            InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
        }

    }

    public void ShowSessionId()
    {
        // Copies the session id from the testing state slice straight into the label.
        _ViewModel._SessionIdText.text = LPStore.State.TestingState.SessionId;
    }

    public void ShowCoinHud()
    {
        // Shows the raw coin value with no grouping or formatting.
        _ViewModel._coinHud.text = LPStore.State.CoinHudState.coinVal.ToString();
    }

    /// <summary>
    /// Uses two separate checks rather than if/else. A status that is neither ACTIVE nor INACTIVE
    /// leaves the are-you-sure popup as it is.
    /// </summary>
    public void AreYouSurePanelHandler()
    {
        if (LPStore.State.HeaderDisplayState.InGameAreYouSurePanelDisplay == HeadersDisplayState.DisplayStatus.ACTIVE)
        {
            ResetAreYouSure(true);
        }
        if (LPStore.State.HeaderDisplayState.InGameAreYouSurePanelDisplay == HeadersDisplayState.DisplayStatus.INACTIVE)
        {
            ResetAreYouSure(false);
        }
    }

    public void FreeCoinPanelHandler()
    {
        // Sets the free-coin body texts and buttons from the hourly reward state.
        // ShowFreeCoinPanel may override the button visibility later, once its ad-limit check
        // returns.
        if (LPAdManager.getInstance().GetHourlyRewardState() == RewardState.Available)
        {
            _ViewModel._NotAvailableBodyText.gameObject.SetActive(true);
            _ViewModel._WatchAdButtonInActive.gameObject.SetActive(false);
            _ViewModel._AvailableBodyText.gameObject.SetActive(true);
            _ViewModel._WatchAdButtonYes.gameObject.SetActive(true);
        }
        else
        {
            _ViewModel._NotAvailableBodyText.gameObject.SetActive(true);
            _ViewModel._WatchAdButtonInActive.gameObject.SetActive(false);
            _ViewModel._AvailableBodyText.gameObject.SetActive(true);
            _ViewModel._WatchAdButtonYes.gameObject.SetActive(true);
            // When the hourly reward is not Available, the stored timer subscription is released.
            // On the first run it is still Disposable.Empty.
            _timerForFreeCoinPopUp.Dispose();
        }

        // The panel follows FreeCoinPanelDisplay. As with the other handlers, any other status
        // changes nothing.
        if (LPStore.State.HeaderDisplayState.FreeCoinPanelDisplay == HeadersDisplayState.DisplayStatus.ACTIVE)
        {

            ShowFreeCoinPanel(true);
        }
        if (LPStore.State.HeaderDisplayState.FreeCoinPanelDisplay == HeadersDisplayState.DisplayStatus.INACTIVE)
        {

            ShowFreeCoinPanel(false);
        }
    }

    public void RewardCoinPanelHandler()
    {
        if (LPStore.State.HeaderDisplayState.RewardCoinPanelDisplay == HeadersDisplayState.DisplayStatus.ACTIVE)
        {

            // The ad-watch reward is read twice, once for the button text and once for the coin
            // amount, before the panel is shown.
            _ViewModel._RewardAmountButtonText.text = LPAdManager.getInstance().GetAdWatchReward().ToString();
            _ViewModel._CoinAmountText.text = LPAdManager.getInstance().GetAdWatchReward().ToString();
            ShowRewardCoinPanel(true);
        }
        if (LPStore.State.HeaderDisplayState.RewardCoinPanelDisplay == HeadersDisplayState.DisplayStatus.INACTIVE)
        {

            ShowRewardCoinPanel(false);
        }
    }

    /// <summary>
    /// Opens or closes the settings popup from the options status. ResetModeInGameMenuOptions also
    /// resyncs the language buttons each time.
    /// </summary>
    public void HeaderOptionsHandler()
    {
        if (LPStore.State.HeaderDisplayState.InGameHeaderDisplayOptionsStatus == HeadersDisplayState.DisplayStatus.ACTIVE)
        {
            ResetModeInGameMenuOptions(true);
        }
        if (LPStore.State.HeaderDisplayState.InGameHeaderDisplayOptionsStatus == HeadersDisplayState.DisplayStatus.INACTIVE)
        {
            ResetModeInGameMenuOptions(false);
        }
    }

    /// <summary>
    /// Builds the whole header for the current mode when the header is ACTIVE, and deactivates this
    /// GameObject when it is INACTIVE.
    /// </summary>
    public void HeaderMenuStateHandler()
    {
        if (LPStore.State.HeaderDisplayState.InGameHeaderDisplayStatus == HeadersDisplayState.DisplayStatus.ACTIVE)
        {

            // Reactivates this GameObject, because the INACTIVE branch below may have turned it
            // off earlier.
            this.gameObject.SetActive(true);
            WalletEnableDisableExp();

            // Every mode's lobby, rules and banner objects are hidden first, so a mode switch
            // leaves no buttons from the previous mode. Each branch below then turns on only its
            // own three.
            ResetAllMenuOptions(false);
            // Shows the settings popup every time the header becomes active, before the mode
            // branches run.
            ResetModeInGameMenuOptions(true);



            // Turns on the classic menu, lobby, rules and banner, and hides the profile and the
            // out-of-game menu.
            if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
            {
                Debug.Log("classic header");
                _ViewModel._PlayerProfileHolder.gameObject.SetActive(false);
                _ViewModel._InCricketGameMenu.gameObject.SetActive(false);
                _ViewModel._InClassicGameMenu.gameObject.SetActive(true);
                _ViewModel._InShortGameMenu.gameObject.SetActive(false);
                _ViewModel._OutOfGameMenu.gameObject.SetActive(false);

                _ViewModel._InClassicGameLobby.gameObject.SetActive(true);
                _ViewModel._InClassicGameRules.gameObject.SetActive(true);
                _ViewModel._HUDClassicBanner.gameObject.SetActive(true);
            }
            else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
            {
                Debug.Log("short header");
                _ViewModel._PlayerProfileHolder.gameObject.SetActive(false);

                _ViewModel._InClassicGameMenu.gameObject.SetActive(false);
                _ViewModel._InCricketGameMenu.gameObject.SetActive(false);
                _ViewModel._InShortGameMenu.gameObject.SetActive(true);
                _ViewModel._OutOfGameMenu.gameObject.SetActive(false);

                _ViewModel._InShortGameLobby.gameObject.SetActive(true);
                _ViewModel._InShortGameRules.gameObject.SetActive(true);
                _ViewModel._HUDShortBanner.gameObject.SetActive(true);
            }

            else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET)
            {
                Debug.Log("cricket header");
                _ViewModel._PlayerProfileHolder.gameObject.SetActive(false);

                _ViewModel._InClassicGameMenu.gameObject.SetActive(false);
                _ViewModel._InCricketGameMenu.gameObject.SetActive(true);
                _ViewModel._InShortGameMenu.gameObject.SetActive(false);
                _ViewModel._OutOfGameMenu.gameObject.SetActive(false);

                _ViewModel._InCricketGameLobby.gameObject.SetActive(true);
                _ViewModel._InCricketGameRules.gameObject.SetActive(true);
                _ViewModel._HUDCricketBanner.gameObject.SetActive(true);
            }
            else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE)
            {
                Debug.Log("Treasure header");
                _ViewModel._PlayerProfileHolder.gameObject.SetActive(false);
                _ViewModel._InCricketGameMenu.gameObject.SetActive(false);
                _ViewModel._InClassicGameMenu.gameObject.SetActive(true);
                _ViewModel._InShortGameMenu.gameObject.SetActive(false);
                _ViewModel._OutOfGameMenu.gameObject.SetActive(false);
                _ViewModel._InClassicGameLobby.gameObject.SetActive(true);
                _ViewModel._InClassicGameRules.gameObject.SetActive(true);
                _ViewModel._HUDClassicBanner.gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("mode header");
                _ViewModel._PlayerProfileHolder.gameObject.SetActive(true);
                _ViewModel._InClassicGameMenu.gameObject.SetActive(false);
                _ViewModel._InCricketGameMenu.gameObject.SetActive(false);
                _ViewModel._InShortGameMenu.gameObject.SetActive(false);
                _ViewModel._OutOfGameMenu.gameObject.SetActive(true);
            }
        }
        // A separate check rather than else. A status other than ACTIVE or INACTIVE leaves the
        // GameObject's active state unchanged.
        if (LPStore.State.HeaderDisplayState.InGameHeaderDisplayStatus == HeadersDisplayState.DisplayStatus.INACTIVE)
        {
            this.gameObject.SetActive(false);
        }

    }

    #region IDisposable
    /// <summary>
    /// Releases only the click subscriptions. A timer returned by SetNextRewardTimerText is owned
    /// by its caller.
    /// </summary>
    public void Dispose()
    {
        _OnClickDisposables.Dispose();
    }
    #endregion

    /// <summary>
    /// Every label is looked up under the "lang_eng" entries of the language map and passed through
    /// LocalizationManager.Translate. The result then goes through the action that GetActionMap
    /// returns for languageKey. English text is the source for every language. A key missing from
    /// either dictionary makes the indexer throw KeyNotFoundException.
    /// </summary>
    public void Localize(string languageKey)
    {
        // Builds the bet text from the absolute bet amount followed by two spaces. A betAmount of
        // -500 gives "500  ", which is placed before the bet-lost sentence below.
        string _betText = System.Math.Abs(LPStore.State.BetState.betAmount) + "  ";
        Dictionary<string, Dictionary<string, string>> _langMap = _LocalizationManager.GetlangMap();
        string EN = "lang_eng";


        _ViewModel._YesButtonText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_YES"]));
        _ViewModel._NoButtonText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_NO"]));
        _ViewModel._PopupHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_EXIT"]));
        _ViewModel._PopupSubText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_ARE_YOU_SURE"]));
        _ViewModel._FreeCoinHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_FREE_COINS"]));
        _ViewModel._FreeCoinSubText1.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_COME_BACK"]));
        // Regenerates the text mesh so that preferredWidth, read further down to size this label,
        // reflects the text that was just set.
        _ViewModel._FreeCoinSubText1.ForceMeshUpdate();
        // Passes the ad-watch reward, as a string, to Translate as an extra argument for this
        // sentence.
        _ViewModel._FreeCoinSubText2.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_OR"], LPAdManager.getInstance().GetAdWatchReward().ToString()));
        _ViewModel._WatchAdButtonText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_WATCH_AD"]));
        // The second watch-ad button reuses the same INGAMEHEADER_WATCH_AD key as the active one.
        _ViewModel._NoWatchAdButtonText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_WATCH_AD"]));
        _ViewModel._RewardCoinHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_FREE_COINS"]));
        _ViewModel._RewardCoinSubText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_COINS_REWARDED"]));
        _ViewModel._RewardButtonText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_GET_COINS"]));
        // The bet text is prepended to the translated sentence, not inserted by Translate.
        _ViewModel._SubTextBetAmountLost.text = _betText + _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_BET_AMOUNT_LOST"]));
        _ViewModel._FreeCoinAdAvailableText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_WATCH_AD_GET_COINS"]));
        _ViewModel._SettingsHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["LANGUAGE_SELECT_TERMS_AND_CONDITIONS_HEADER"]));
        _ViewModel._Vibration.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_VIBRATION"]));
        _ViewModel._MusicSfxText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["MUSIC_AND_SFX"]));
        _ViewModel._AcceptText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["LANGUAGE_SELECT_TERMS_AND_CONDITIONS_ACCEPT"]));
        _ViewModel._RewardCoinsText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["INGAMEHEADER_REWARD_COINS_TEXT"]));
        _ViewModel._ReportConfirmInfo.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["REPORT_ABUSE_CONFIEM_INFO"]));
        _ViewModel._AbuseConfirmQuestionText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["REPORT_ABUSE_CONFIRM_QUESTION"]));
        _ViewModel._AbuseConfirmYes.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["REPORT_ABUSE_CONFIRM_YES"]));
        _ViewModel._AbuseConfirmNo.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["REPORT_ABUSE_CONFIRM_NO"]));
        _ViewModel._ReportInfo.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["REPORT_ABUSE_INFO"]));
        _ViewModel._ReportAbuseText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["REPORT_ABUSE_BUTTON_TEXT"]));
        _ViewModel._SharePopupHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["SHARE_POPUP_HEADER"]));
        _ViewModel._SharePopupBodyText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate(_langMap[EN]["SHARE_POPUP_BODY_TEXT"]));


        // Hindi gets the free-coin line's preferred width plus 15, and 180-wide vibration and
        // music labels. Every other language gets the preferred width itself, with widths of 280
        // and 350. The height stays 80 in both cases.
        if (languageKey == "lang_hind")
        {
            _ViewModel._FreeCoinSubText1.rectTransform.sizeDelta = new Vector2(_ViewModel._FreeCoinSubText1.preferredWidth + 15, 80);
            _ViewModel._Vibration.rectTransform.sizeDelta = new Vector2(180, 80);
            _ViewModel._MusicSfxText.rectTransform.sizeDelta = new Vector2(180, 80);
        }
        else
        {
            _ViewModel._FreeCoinSubText1.rectTransform.sizeDelta = new Vector2(_ViewModel._FreeCoinSubText1.preferredWidth, 80);
            _ViewModel._Vibration.rectTransform.sizeDelta = new Vector2(280, 80);
            _ViewModel._MusicSfxText.rectTransform.sizeDelta = new Vector2(350, 80);
        }
    }
    /// <summary>
    /// Subscribes to every header button once. Calling this a second time would add a second
    /// handler to each button.
    /// </summary>
    void InGamePresenterButtonHandler()
    {

        // Opens or closes the header options and dispatches the popup tint together with them,
        // based on the current options status.
        _ViewModel._InClassicGameMenu.OnClickAsObservable().Subscribe(_ =>
         {
            if (LPStore.State.HeaderDisplayState.InGameHeaderDisplayOptionsStatus == HeadersDisplayState.DisplayStatus.INACTIVE)
            {
                InGameHeaderDisplayActions.DispatchShowInGameHeaderOptionsAction();
                InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
            }
            else if (LPStore.State.HeaderDisplayState.InGameHeaderDisplayOptionsStatus == HeadersDisplayState.DisplayStatus.ACTIVE)
            {
                InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
                InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
            }

         }).AddTo(_OnClickDisposables);

        // Shows the rules scene and closes the options. The tint is not changed here.
        _ViewModel._InClassicGameRules.OnClickAsObservable().Subscribe(_ =>
        {
            RuleScreenDisplayActions.DispatchShowRuleSceneAction();
            InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();

        }).AddTo(_OnClickDisposables);

        // Opens the are-you-sure popup and closes the options, while keeping the tint shown behind
        // the popup.
        _ViewModel._InClassicGameLobby.OnClickAsObservable().Subscribe(_ =>
         {

            InGameHeaderDisplayActions.DispatchShowInGameAreYouSureAction();
            InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
            InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();

         }).AddTo(_OnClickDisposables);



        _ViewModel._InCricketGameMenu.OnClickAsObservable().Subscribe(_ =>
        {
            if (LPStore.State.HeaderDisplayState.InGameHeaderDisplayOptionsStatus == HeadersDisplayState.DisplayStatus.INACTIVE)
            {
                InGameHeaderDisplayActions.DispatchShowInGameHeaderOptionsAction();
                InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
            }
            else if (LPStore.State.HeaderDisplayState.InGameHeaderDisplayOptionsStatus == HeadersDisplayState.DisplayStatus.ACTIVE)
            {
                InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
                InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
            }

        }).AddTo(_OnClickDisposables);

        _ViewModel._InCricketGameRules.OnClickAsObservable().Subscribe(_ =>
        {
            RuleScreenDisplayActions.DispatchShowRuleSceneAction();
            InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();

        }).AddTo(_OnClickDisposables);

        _ViewModel._InCricketGameLobby.OnClickAsObservable().Subscribe(_ =>
         {
            InGameHeaderDisplayActions.DispatchShowInGameAreYouSureAction();
            InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
            InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();

         }).AddTo(_OnClickDisposables);

        // The short-mode menu toggles only the options status. Unlike the classic and cricket
        // menus, it does not dispatch the tint.
        _ViewModel._InShortGameMenu.OnClickAsObservable().Subscribe(_ =>
       {
           if (LPStore.State.HeaderDisplayState.InGameHeaderDisplayOptionsStatus == HeadersDisplayState.DisplayStatus.INACTIVE)
           {
               InGameHeaderDisplayActions.DispatchShowInGameHeaderOptionsAction();
           }
           else if (LPStore.State.HeaderDisplayState.InGameHeaderDisplayOptionsStatus == HeadersDisplayState.DisplayStatus.ACTIVE)
           {
               InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();

           }

       }).AddTo(_OnClickDisposables);

        _ViewModel._InShortGameRules.OnClickAsObservable().Subscribe(_ =>
        {
            RuleScreenDisplayActions.DispatchShowRuleSceneAction();
            InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();

        }).AddTo(_OnClickDisposables);

        _ViewModel._InShortGameLobby.OnClickAsObservable().Subscribe(_ =>
         {
            InGameHeaderDisplayActions.DispatchShowInGameAreYouSureAction();
             InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
             InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();


         }).AddTo(_OnClickDisposables);



        // Checks connectivity before requesting a rewarded video. The callback treats -1 as no
        // connection.
        _ViewModel._WatchAdButtonYes.OnClickAsObservable().Subscribe(_ =>
        {
            Debug.Log("triggered watch ad");

            TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(delegate (long isInternetAvailable)
               {
                   if (isInternetAvailable != -1)
                   {
                       InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();

                       // The delegate opens the reward panel and the tint once the ad manager
                       // calls it back. The hide dispatch after this call runs right away and does
                       // not wait for the delegate.
                       LPAdManager.getInstance().ShowRewardedVideo(delegate
                       {
                           InGameHeaderDisplayActions.DispatchShowRewardCoinPanelAction();
                           InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
                       });
                       InGameHeaderDisplayActions.DispatchHideFreeCoinPanelAction();
                   }
                   else
                   {
                       // Without a connection, the free-coin panel is closed and the no-internet
                       // screen is shown instead.
                       InGameHeaderDisplayActions.DispatchHideFreeCoinPanelAction();
                       NoInternetConnectionDisplayActions.DispatchShowAction();
                   }
               });


        }).AddTo(_OnClickDisposables);

        // Plays the popup's exit animation and then clears the panel and tint state. The popup
        // object must carry a PopupTransitionAnim, or GetComponent returns null and the next call
        // throws.
        _ViewModel._FreeCoinsPopupCloseButton.OnClickAsObservable().Subscribe(_ =>
        {
            PopupTransitionAnim popupTransitionAnim = _ViewModel._FreeCoinPopup.gameObject.GetComponent<PopupTransitionAnim>();
            popupTransitionAnim.UIExitTransition();

            InGameHeaderDisplayActions.DispatchHideFreeCoinPanelAction();
            InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();

        }).AddTo(_OnClickDisposables);

        // Claims the ad reward while the click blocker is up. The wallet's success and failure
        // callbacks forward to the onSuccess and onFailure actions that BeginClickBlocker passes
        // in. 0.05f is passed to BeginClickBlocker.
        _ViewModel._RewardButton.OnClickAsObservable().Subscribe(_ =>
        {
            SoftLoadderUtils.BeginClickBlocker(delegate (System.Action onSuccess, System.Action onFailure)
            {
                LPAdManager _adManager = LPAdManager.getInstance();
                // The reward amount and reward state are read once here, before the wallet call.
                // The success callback uses these same values.
                long _adwatchRewardAmount = _adManager.GetAdWatchReward();
                RewardState _rewardState = _adManager.GetHourlyRewardState();
                WalletTaskTrigger.UpdateWallet(Currency.COIN, _adwatchRewardAmount, () =>
                 {
                     AnalyticsState.getInstance()._FreeCoinsClaimedCounter.Update(_adwatchRewardAmount);
                     onSuccess.Invoke();
                     _adManager.UpdateSuccessfulAdwatch();
                 }, () =>
                 {
                     onFailure.Invoke();
                 }, _rewardState);
                // The popup is closed right after UpdateWallet is called, without waiting for
                // either wallet callback.
                PopupTransitionAnim _popupTransitionAnim = _ViewModel._RewardCoinPopup.gameObject.GetComponent<PopupTransitionAnim>();
                _popupTransitionAnim.UIExitTransition();
                InGameHeaderDisplayActions.DispatchHideRewardCoinPanelAction();
                InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
            }, 0.05f);

        }).AddTo(_OnClickDisposables);

        // Closes the reward popup in the same way as a claim, but without any wallet update.
        _ViewModel._RewardCoinsPopupCloseButton.OnClickAsObservable().Subscribe(_ =>
        {
            PopupTransitionAnim popupTransitionAnim = _ViewModel._RewardCoinPopup.gameObject.GetComponent<PopupTransitionAnim>();
            popupTransitionAnim.UIExitTransition();
            InGameHeaderDisplayActions.DispatchHideRewardCoinPanelAction();
            InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();

        }).AddTo(_OnClickDisposables);



        // Hides the tint and plays the are-you-sure popup's exit animation, which requires a
        // PopupTransitionAnim on that object.
        _ViewModel._AreYouSureNo.OnClickAsObservable().Subscribe(_ =>
         {
            PopupTransitionAnim _popUpTransitionAnim = _ViewModel._AreYouSure.gameObject.GetComponent<PopupTransitionAnim>();
             InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
             _popUpTransitionAnim.UIExitTransition();

         }).AddTo(_OnClickDisposables);


        _ViewModel._AreYouSureYes.OnClickAsObservable().Subscribe(_ =>
        {
            // Leaving the game waits for the interstitial flow. Navigation happens only inside the
            // ad callbacks set by ShowAdsAndGoBack.
            ShowAdsAndGoBack();

        }).AddTo(_OnClickDisposables);

        // Same open and close toggle as the classic menu, including the tint, for the out-of-game
        // header.
        _ViewModel._OutOfGameMenu.OnClickAsObservable().Subscribe(_ =>
         {
            if (LPStore.State.HeaderDisplayState.InGameHeaderDisplayOptionsStatus == HeadersDisplayState.DisplayStatus.INACTIVE)
             {
                 InGameHeaderDisplayActions.DispatchShowInGameHeaderOptionsAction();
                 InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
             }
             else if (LPStore.State.HeaderDisplayState.InGameHeaderDisplayOptionsStatus == HeadersDisplayState.DisplayStatus.ACTIVE)
             {
                 InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
                 InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();


             }
         }).AddTo(_OnClickDisposables);

        // Dispatches the opposite of the current sound status. The icons change only when
        // SoundStatusHandler runs again.
        _ViewModel._OutOfGameSound.OnClickAsObservable().Subscribe(_ =>
        {
            if (LPStore.State.InGameSoundStatus.show)
            {
                GameSoundActions.DispatchOffGameSoundAction();
            }
            else if (!LPStore.State.InGameSoundStatus.show)
            {
                GameSoundActions.DispatchOnGameSoundAction();
            }
        }).AddTo(_OnClickDisposables);

        // Dispatches the opposite of the current effects status. SfxStatusHandler applies the icon
        // and the mute when it is next run.
        _ViewModel._OutOfGameSfx.OnClickAsObservable().Subscribe(_ =>
        {
            if (LPStore.State.InGameSfxStatus.active)
            {
                GameSfxActions.DispatchOffGameSfxAction();
            }
            else if (!LPStore.State.InGameSfxStatus.active)
            {
                GameSfxActions.DispatchOnGameSfxAction();
            }
        }).AddTo(_OnClickDisposables);

        // The selected and unselected English buttons do the same thing. English is shown as
        // selected, Hindi is shown as unselected, and the English key is then selected.
        _ViewModel._SettingsEnglishSelected.OnClickAsObservable().Subscribe(_ =>
        {
            ResetSettingsLanguageButtons(true, false, false, true);
            LocalisationCOMAMapUtils.SelectLanguage("lang_eng", _LocalizationManager);

        }).AddTo(_OnClickDisposables);

        _ViewModel._SettingsEnglishUnSelected.OnClickAsObservable().Subscribe(_ =>
        {
            ResetSettingsLanguageButtons(true, false, false, true);
            LocalisationCOMAMapUtils.SelectLanguage("lang_eng", _LocalizationManager);

        }).AddTo(_OnClickDisposables);

        // Mirror of the English handlers: Hindi is shown as selected, English is shown as
        // unselected, and "lang_hind" is selected.
        _ViewModel._SettingsHindiSelected.OnClickAsObservable().Subscribe(_ =>
        {
            ResetSettingsLanguageButtons(false, true, true, false);
            LocalisationCOMAMapUtils.SelectLanguage("lang_hind", _LocalizationManager);
        }).AddTo(_OnClickDisposables);

        _ViewModel._SettingsHindiUnSelected.OnClickAsObservable().Subscribe(_ =>
        {
            ResetSettingsLanguageButtons(false, true, true, false);
            LocalisationCOMAMapUtils.SelectLanguage("lang_hind", _LocalizationManager);
        }).AddTo(_OnClickDisposables);



        // Closes the settings, which are the header options, and their tint.
        _ViewModel._SettingsClose.OnClickAsObservable().Subscribe(_ =>
        {
            InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
            InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();


        }).AddTo(_OnClickDisposables);


        // Moves from the report popup to its confirm step only when online. The player id, name
        // and MMID are copied from abuseReportSate into the confirm action, and the tint stays on.
        _ViewModel._ReportAbuseButton.OnClickAsObservable().Subscribe(_ =>
        {
            TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(delegate (long isInternetAvailable)
               {
                   if (isInternetAvailable != -1)
                   {
                       InGameHeaderDisplayActions.DispatchShowAbuseReportConfirmAction(LPState.abuseReportSate.playerId, LPState.abuseReportSate.playerName, LPState.abuseReportSate.playerMMID);
                       InGameHeaderDisplayActions.DispatchHideAbuseReportAction();
                       InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
                   }
                   else
                   {
                       InGameHeaderDisplayActions.DispatchHideAbuseReportAction();
                       InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
                       NoInternetConnectionDisplayActions.DispatchShowAction();
                   }
               });
        }).AddTo(_OnClickDisposables);

        // Closes the report popup and its tint without any connectivity check.
        _ViewModel._crossButton.OnClickAsObservable().Subscribe(_ =>
        {
            InGameHeaderDisplayActions.DispatchHideAbuseReportAction();
            InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
        }).AddTo(_OnClickDisposables);

        // Confirming a report requires a connection. The wallet is updated with the negated bet
        // amount, so a betAmount of -200 sends 200.
        _ViewModel._AbuseConfirmButton.OnClickAsObservable().Subscribe(_ =>
        {
            TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(delegate (long isInternetAvailable)
                  {
                      if (isInternetAvailable != -1)
                      {
                          WalletTaskTrigger.UpdateWalletForReportAbuse(Currency.COIN, (-1) * LPState.BetState.betAmount, () =>
                          {
                              HandleGameExit();
                              MiviVo.Error("Abuse Reward success");
                          }, () =>
                          {
                              HandleGameExit();
                              MiviVo.Error("Abuse Reward failure");
                          });
                      }
                      else
                      {
                          InGameHeaderDisplayActions.DispatchHideAbuseReportConfirmAction();
                          InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
                          NoInternetConnectionDisplayActions.DispatchShowAction();
                      }
                  });
        }).AddTo(_OnClickDisposables);

        // Both branches close the confirm popup and tint. Being offline only adds the no-internet
        // screen.
        _ViewModel._AbuseDeclineButton.OnClickAsObservable().Subscribe(_ =>
        {
            TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(delegate (long isInternetAvailable)
            {
                if (isInternetAvailable != -1)
                {
                    InGameHeaderDisplayActions.DispatchHideAbuseReportConfirmAction();
                    InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
                }
                else
                {
                    InGameHeaderDisplayActions.DispatchHideAbuseReportConfirmAction();
                    InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
                    NoInternetConnectionDisplayActions.DispatchShowAction();
                }
             });

        }).AddTo(_OnClickDisposables);

        _ViewModel._SharePopupCloseButton.OnClickAsObservable().Subscribe(_ =>
        {
            // A checkpoint of -1 is treated as none. The share state is then untouched and only
            // the popup is hidden.
            long _lastCheckpoint = _ShareHandler.GetLastCheckPOint();
            if (_lastCheckpoint != -1)
            {
                PowerUserCheckPointInfo _checkPointInfo = _ShareHandler.GetPowerUserHolderForCheckPoint(_lastCheckpoint);
                // A checkpoint is marked handled only once, and only when the share handler
                // reports that sharing should be enabled. The analytics source is set at the same
                // moment.
                if (_checkPointInfo != null && !_checkPointInfo.IsHandledAlready())
                {
                    bool _shouldTriggerShare = _ShareHandler.ShouldEnableShare();

                    if (_shouldTriggerShare)
                    {
                        _checkPointInfo.SetHandledAlready();
                        AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_CHOICE;
                    }
                }
            }
            // The popup is hidden on every path through this handler.
            InGameHeaderDisplayActions.DispatchHideSharePopupPanel();
        }).AddTo(_OnClickDisposables);

    }

    public void DisplayBannerAd()
    {
        // Asks the shared ad manager for a banner at the top of the screen.
        MMAdManager.Instance.ShowBannerAdTop();
    }

    /// <summary>
    /// Leaves the current match: closes header popups, cleans up the rematch connection and stops
    /// loading. Each mode then hides its own game scene, records GAME_QUIT analytics and navigates
    /// to the lobby.
    /// </summary>
    void GoBackFromGame()
    {
        InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
        InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
        InGameHeaderDisplayActions.DispatchHideAbuseReportAction();
        InGameHeaderDisplayActions.DispatchHideAbuseReportConfirmAction();
        RematchActionDispatcher.WsCleanup(true);


        GameNetworkActions.DispatchGameLoadingAction(false);
        if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
        {
            GameDisplayActions.DispatchHideClassicGameSceneAction();
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_QUIT;

            // Both flags default to false when they are absent from persistent storage.
            bool _ftueGameFlag = PersistentDB.getInstance().Get<bool>(ConfigSettings.FTUE_GAME_COMPLETE, false, true);
            bool _ftueGameFlagFailed = PersistentDB.getInstance().Get<bool>(ConfigSettings.FTUE_GAME_FAILED, false, true);

            // On the first quit before the first game is marked complete, a failed first match
            // logs only FIRST_SESSION_MATCH_FAILED. Otherwise FIRST_SESSION_MATCH_QUIT and
            // GAME_QUIT are both logged.
            if (!_ftueGameFlag)
            {
                if (_ftueGameFlagFailed)
                {
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FIRST_SESSION_MATCH_FAILED);
                }
                else
                {
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.FIRST_SESSION_MATCH_QUIT);
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_QUIT);
                }

                // Marks the first game complete, so later quits log only GAME_QUIT. This flag is
                // also one of the conditions ResetAreYouSure uses to show the bet-lost text.
                PersistentDB.getInstance().Set<bool>(ConfigSettings.FTUE_GAME_COMPLETE, true, true);
            }
            else
            {
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_QUIT);
            }

            NavigateFromGame.NavigateToLobby();
        }
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
        {
            ShortLudoGameDisplayActions.DispatchHideShortLudoGameSceneAction();
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_QUIT;
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_QUIT);
            NavigateFromShortLudoGame.NavigateToLobby();
        }
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET)
        {
            CricketGameDisplayActions.DispatchHideCricketGameSceneAction();
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_QUIT;
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_QUIT);
            NavigateFromCricketGame.NavigateToLobby();
        }
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE)
        {
            TreasureGameDisplayActions.DispatchHideTreasureGameSceneAction();
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_QUIT;
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_QUIT);
            NavigateFromTreasureGame.NavigateToLobby();
        }
        else
        {
            InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
            Debug.Log("Application.Quit() is called");
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.APP_QUIT);
            Application.Quit();
        }
        // These resets run after whichever branch was taken.
        PresenterUtils.ResetGame();
        PersistenceManagement.ClearLastSessionData();
        AudioActionDispatcher.HideAudioChatItems();
    }

    /// <summary>
    /// Assigns all four interstitial callbacks on the shared ad manager before starting the load,
    /// so every outcome is caught. A failed load, a failed show and a successful show all lead to
    /// GoBackFromGame. Only a successful load leads to showing the ad.
    /// </summary>
    private void ShowAdsAndGoBack()
    {
        // These assignments replace any callbacks set earlier on the singleton. Code that assigns
        // them later replaces these in turn.
        MMAdManager.Instance.OnInterstitialLoadSuccess = () =>
        {
            MMAdManager.Instance.ShowInterstitial();
        };
        MMAdManager.Instance.OnInterstitialLoadFailure = () =>
       {
           GoBackFromGame();
       };
        MMAdManager.Instance.OnInterstitialAdShowFailure = () =>
        {
            GoBackFromGame();
        };
        MMAdManager.Instance.OnInterstitialAdShowSuccess = () =>
        {
            GoBackFromGame();
        };
        MMAdManager.Instance.LoadInterstitial();

    }

    /// <summary>
    /// Builds a mailto URL from the remote config values for the abuse-report address, subject and
    /// body, filling in the reporter MMID, reported MMID, build version and max config version. The
    /// result is handed to the OS to open.
    /// </summary>
    private void OpenMailClient()
    {
        string _mail = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get("Abuse_Report_mail", "", string.Empty);
        // The address is inserted without escaping. Only the subject and the body are escaped
        // below.
        string url = "mailto:" + _mail + "?subject=";

        string _subject = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get("Abuse_Report_subject", "", string.Empty);
        _subject = System.Text.RegularExpressions.Regex.Replace(_subject, "{reporter_mmid}", PersistentDB.getInstance().GetMMId());
        // EscapeURL turns spaces into '+', which are then replaced with %20. For example, "Abuse
        // report" becomes "Abuse+report" and then "Abuse%20report". A literal plus in the text is
        // encoded as %2B and is not affected.
        _subject = WWW.EscapeURL(_subject).Replace("+", "%20");

        string _body = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get("Abuse_Report_body", "", string.Empty);
        _body = System.Text.RegularExpressions.Regex.Replace(_body, "{reported_mmid}", LPState.abuseConfirmReportSate.playerMMID);
        _body = System.Text.RegularExpressions.Regex.Replace(_body, "{app version}", PersistentDB.getInstance().GetBuildVersion());
        _body = System.Text.RegularExpressions.Regex.Replace(_body, "{coma_version}", CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).GetMaxComaVersion().ToString());
        _body = WWW.EscapeURL(_body).Replace("+", "%20");

        // Joins the parts as mailto:address?subject=...&body=....
        string finalUrl = url + _subject + "&body=" + _body;
        Application.OpenURL(finalUrl);
    }

    /// <summary>
    /// Exit path after a confirmed abuse report. The mail draft is opened first, then the header
    /// and confirm popups are closed, and the player is sent to the mode's lobby. Unlike
    /// GoBackFromGame, it logs no quit events and does not clean up the rematch connection.
    /// </summary>
    void HandleGameExit()
    {
        OpenMailClient();
        InGameHeaderDisplayActions.DispatchHideAbuseReportConfirmAction();
        InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
        InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();

        GameNetworkActions.DispatchGameLoadingAction(false);
        if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
        {
            GameDisplayActions.DispatchHideClassicGameSceneAction();
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_QUIT;
            NavigateFromGame.NavigateToLobby();

        }
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
        {
            ShortLudoGameDisplayActions.DispatchHideShortLudoGameSceneAction();
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_QUIT;
            NavigateFromShortLudoGame.NavigateToLobby();
        }
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.CRICKET)
        {
            CricketGameDisplayActions.DispatchHideCricketGameSceneAction();
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_QUIT;
            NavigateFromCricketGame.NavigateToLobby();
        }
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE)
        {
            TreasureGameDisplayActions.DispatchHideTreasureGameSceneAction();
            AnalyticsState.getInstance()._sourceScreen = AnalyticsConstant.Values.SOURCE_GAME_QUIT;
            NavigateFromTreasureGame.NavigateToLobby();
        }
        else
        {
            InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
            Debug.Log("Application.Quit() is called");
            Application.Quit();

        }
        PresenterUtils.ResetGame();
        PersistenceManagement.ClearLastSessionData();
        AudioActionDispatcher.HideAudioChatItems();
    }

    /// <summary>
    /// Sets the settings popup's visibility and resyncs the language buttons with the active
    /// language.
    /// </summary>
    void ResetModeInGameMenuOptions(bool show)
    {

        _ViewModel._SettingsPopup.gameObject.SetActive(show);
        FirstTimeLanguageSettiongsInit();

    }


    /// <summary>
    /// Sets the lobby, rules and banner objects of all three menu sets, classic, cricket and short,
    /// to the same visibility.
    /// </summary>
    void ResetAllMenuOptions(bool show)
    {
        _ViewModel._InClassicGameLobby.gameObject.SetActive(show);
        _ViewModel._InClassicGameRules.gameObject.SetActive(show);
        _ViewModel._HUDClassicBanner.gameObject.SetActive(show);

        _ViewModel._InCricketGameLobby.gameObject.SetActive(show);
        _ViewModel._InCricketGameRules.gameObject.SetActive(show);
        _ViewModel._HUDCricketBanner.gameObject.SetActive(show);

        _ViewModel._InShortGameLobby.gameObject.SetActive(show);
        _ViewModel._InShortGameRules.gameObject.SetActive(show);
        _ViewModel._HUDShortBanner.gameObject.SetActive(show);
    }

    /// <summary>
    /// Callers pass complementary pairs, so each language shows either its selected or its
    /// unselected button. English selected is (true, false, false, true).
    /// </summary>
    void ResetSettingsLanguageButtons(bool englishSelected, bool hindiSelected, bool englishUnselected, bool hindiUnselecteed)
    {
        _ViewModel._SettingsEnglishSelected.gameObject.SetActive(englishSelected);
        _ViewModel._SettingsHindiSelected.gameObject.SetActive(hindiSelected);
        _ViewModel._SettingsEnglishUnSelected.gameObject.SetActive(englishUnselected);
        _ViewModel._SettingsHindiUnSelected.gameObject.SetActive(hindiUnselecteed);
    }

    /// <summary>
    /// Only "lang_eng" and "lang_hind" are recognised. Any other active language leaves the buttons
    /// as they are.
    /// </summary>
    void FirstTimeLanguageSettiongsInit()
    {
        string _activeLanguage = _LocalizationManager.GetActiveLanguage();
        if (_activeLanguage == "lang_eng")
        {
            ResetSettingsLanguageButtons(true, false, false, true);
        }
        else if (_activeLanguage == "lang_hind")
        {
            ResetSettingsLanguageButtons(false, true, true, false);
        }
    }

    /// <summary>
    /// Sets the are-you-sure popup's visibility. The bet-lost subtext follows that visibility only
    /// when all of these hold: an online multiplayer choice, a player setup type other than NONE,
    /// no pending online resume, a completed first game, and the wallet not disabled. Otherwise the
    /// subtext is hidden.
    /// </summary>
    void ResetAreYouSure(bool show)
    {
        _ViewModel._AreYouSure.gameObject.SetActive(show);

        if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER &&
         LPStore.State.PlayerSetupType.CurrentPlayerSetupType != PlayerSetTypeState.PlayerSetupType.NONE
         && !LPStore.State.GameResumeAndAutoPlayState.ShouldOnlineResume
         && PersistentDB.getInstance().Get<bool>(ConfigSettings.FTUE_GAME_COMPLETE, false, true))
        {
            if (FirstLaunchUtils.DisableWallet())
            {
                _ViewModel._SubTextBetAmountLost.gameObject.SetActive(false);
            }
            else
            {
                _ViewModel._SubTextBetAmountLost.gameObject.SetActive(show);
            }
        }
        else
        {
            _ViewModel._SubTextBetAmountLost.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The popup is hidden first. When show is true, it reappears only after an online check and an
    /// ad-limit check, so it appears asynchronously. When show is false, it simply stays hidden.
    /// </summary>
    void ShowFreeCoinPanel(bool show)
    {
        _ViewModel._FreeCoinPopup.gameObject.SetActive(false);
        if (show)
        {
            TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(delegate (long isInternetAvailable) {


                if (isInternetAvailable != -1)
                {
                    // The first callback, the one logged as the limit case, shows the popup with
                    // the disabled, non-interactable watch button in place of the active one. The
                    // second shows the popup as FreeCoinPanelHandler set it up. The third only
                    // logs.
                    WalletTaskTrigger.CheckAdLimit(() =>
                    {
                        Debug.Log("============LIMIT REACHED==============");
                        _ViewModel._FreeCoinPopup.gameObject.SetActive(true);
                        _ViewModel._WatchAdButtonInActive.gameObject.SetActive(true);
                        _ViewModel._WatchAdButtonYes.gameObject.SetActive(false);
                        _ViewModel._WatchAdButtonInActive.interactable = false;
                    }, () =>
                    {
                        _ViewModel._FreeCoinPopup.gameObject.SetActive(true);
                    }, () =>
                    {
                        Debug.Log("============AD LIMIT ERROR=============");
                    });

                }
                else
                {
                    InGameHeaderDisplayActions.DispatchHidePopUpTintPanel();
                }


            });

        }
    }

    void ShowRewardCoinPanel(bool show)
    {
        // The reward popup's visibility follows the flag directly, with no checks.
        _ViewModel._RewardCoinPopup.gameObject.SetActive(show);
    }

    void WalletEnableDisableExp()
    {
        // Hides the coin HUD whenever the wallet is disabled for this launch, and shows it
        // otherwise.
        if (FirstLaunchUtils.DisableWallet())
        {
            _ViewModel._CoinHUDContainer.gameObject.SetActive(false);
        }
        else
        {
            _ViewModel._CoinHUDContainer.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns a subscription that updates the time-left label once a second. The first update
    /// comes one interval after subscribing. The caller owns the subscription and must dispose it
    /// to stop the updates.
    /// </summary>
    public System.IDisposable SetNextRewardTimerText()
    {
        LPAdManager _adManager = LPAdManager.getInstance();
        return Observable.Interval(System.TimeSpan.FromSeconds(1)).Subscribe(_ =>
        {
            long _freeCoinRewardTimeLeft = _adManager.GetNextRewardTimeLeft();
            string _text;
            // Zero or negative time left shows the reward-ready text instead of a countdown.
            if (_freeCoinRewardTimeLeft <= 0)
            {
                _text = "Get Reward";
            }
            else
            {
                // Splits the seconds into hours, minutes and seconds. 3725 gives 1 hour, (3725 -
                // 3600) / 60 = 2 minutes and 3725 - 3720 = 5 seconds, which displays as "1H 2 M 5
                // S".
                long hours = _freeCoinRewardTimeLeft / 3600;
                long mins = (_freeCoinRewardTimeLeft - hours * 3600) / 60;
                long seconds = _freeCoinRewardTimeLeft - (hours * 3600 + 60 * mins);

                _text = hours.ToString() + "H " + mins.ToString() + " M " + seconds.ToString() + " S";
            }
            _ViewModel._TimeLeftSubText.text = _text;
        });
    }
}
