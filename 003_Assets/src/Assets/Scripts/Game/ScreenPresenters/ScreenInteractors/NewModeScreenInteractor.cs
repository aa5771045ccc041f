/*
 * Drives the mode-selection screen as a router endpoint. Start registers it, finds the child
 * presenter and subscribes to store slices, so each state change re-renders the matching part of
 * the presenter. OnResume picks the default game mode and player setup from persisted values,
 * remote config and store state, and dispatches them. It then asks the presenter to render and
 * refresh its buttons. OnPause and OnDestroy only hide the scene, and OnBackPressed either closes
 * open choice popups or leaves for the lobby.
 */
using UnityEngine;
using System.Collections.Generic;
using TeldaLio;
using System;
using Zenject;
using static ModesState;
using UnityEngine.UI;
using UniRx;
using static LPUnidux;

public class NewModeScreenInteractor : MonoBehaviour, INavigable
{
    /// <summary>
    /// Set in Start with the default GetComponentInChildren overload, which skips inactive objects.
    /// OnResume and every subscription below use it, so they rely on Start having run with the
    /// presenter active.
    /// </summary>
    NewModeScreenPresenter _NewModeScreenPresenter;


    [Inject]
    private RLocalizationManager _LocalizationManager;
    public string EndPoint() { return "new-mode-selection"; }

    public bool HistoryEnabled() { return true; }

    public bool IsFullscreenAndOpaque() { return false; }

    public void OnCreate(Dictionary<string, object> context)
    {
        NewModeScreenDisplayActions.DispatchShowNewModeSceneAction();
    }

    public void OnResume(Dictionary<string, object> context)
    {
        NewModeScreenDisplayActions.DispatchShowNewModeSceneAction();

        NewSetGameMode.Action setTargetRuleAction = new NewSetGameMode.Action();
        ModesState.Modes defaultSelect;
        // When the online games counter equals CRICKET_MODE_OVERRIDE, cricket is forced and also
        // written back as the stored default. Later resumes then read CRICKET even after the
        // counter moves past that value.
        if(PersistentDB.getInstance().Get(AnalyticsConstant.Keys.PDB_TOTAL_ONLINE_GAMES,0,true,"DEFAULT") == NewModeScreenPresenter.CRICKET_MODE_OVERRIDE)
        {
            defaultSelect = ModesState.Modes.CRICKET;
            PersistentDB.getInstance().Set(NewModeScreenPresenter.MODE_DEFAULT_SELECT, (int)defaultSelect, true, "DEFAULT");
        }
        else
        {
            // Otherwise the stored default is read, which is NONE when nothing has been saved.
            defaultSelect = (ModesState.Modes)PersistentDB.getInstance().Get(NewModeScreenPresenter.MODE_DEFAULT_SELECT,(int)ModesState.Modes.NONE,true,"DEFAULT");
        }

        // NONE and SHORT are both re-derived from the store: SHORT only when StartWithMode is
        // SHORT, otherwise CLASSIC. A stored SHORT with StartWithMode CLASSIC ends as CLASSIC,
        // while CRICKET passes through unchanged.
        if(defaultSelect == ModesState.Modes.NONE || defaultSelect == Modes.SHORT)
        {
            defaultSelect = (LPStore.State.Mode.StartWithMode == ModesState.Modes.SHORT) ? ModesState.Modes.SHORT : ModesState.Modes.CLASSIC;
        }
        setTargetRuleAction.SelectedMode =  defaultSelect;
        LPStore.Dispatch(setTargetRuleAction);

        // Read before the branch but only consulted when the current choice is not online
        // multiplayer.
        bool is4p = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get("is_four_player", string.Empty, true);
        bool isSetupTypeComaDefined = PersistentDB.getInstance().Get(ConfigSettings.IS_PLAYER_SETUP_COMA_DEFINED, false, true, "DEFAULT");
        bool isOnlineModesSchool = LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER;
        if (isOnlineModesSchool)
        {
            string playerLastPlayed;
            // The flag is consumed once. It is cleared here, so later resumes use the last saved
            // setup instead of the remote default_player_choice value.
            if(isSetupTypeComaDefined)
            {
                PersistentDB.getInstance().Set(ConfigSettings.IS_PLAYER_SETUP_COMA_DEFINED, false, true, "DEFAULT");
                playerLastPlayed = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<string>("default_player_choice", string.Empty, "4P");
            }
            else
            {
                playerLastPlayed = PersistentDB.getInstance().Get("last_player_setup", LPStore.State.PlayerSetupType.CurrentPlayerSetupType.ToString(), true, "DEFAULT");
            }
            // Only the exact strings 2P and 4P are matched. Any other value, including the enum
            // name from the fallback above, selects four players.
            switch (playerLastPlayed)
            {
                case "2P":
                    PlayerSetupTypeActions.Dispatch2PAction();
                    break;
                case "4P":
                    PlayerSetupTypeActions.Dispatch4PAction();
                    break;
                default:
                    PlayerSetupTypeActions.Dispatch4PAction();
                    break;
            }
        }
        else if (is4p)
        {
            PlayerSetupTypeActions.Dispatch4PAction();
        }
        else
        {
            PlayerSetupTypeActions.Dispatch2PAction();
        }

        NewModeScreenDisplayActions.DispatchShowNewModeSceneAction();
        _NewModeScreenPresenter.RenderModeSurfaceInfo();
        AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.MODE_SELECTED);
        _NewModeScreenPresenter.UpdateModeButtonStates(false);
        // Recorded from StartWithMode with the same SHORT-or-CLASSIC rule as above, not from
        // defaultSelect, so a CRICKET selection is still logged as SHORT or CLASSIC.
        AnalyticsState.getInstance()._CurrentMode = (LPStore.State.Mode.StartWithMode == ModesState.Modes.SHORT) ? ModesState.Modes.SHORT : ModesState.Modes.CLASSIC;
    }

    void INavigable.OnDestroy(Dictionary<string, object> context)
    {
        NewModeScreenDisplayActions.DispatchHideNewModeSceneAction();
    }

    public void OnPause(bool safeToHide, Dictionary<string, object> context)
    {
        NewModeScreenDisplayActions.DispatchHideNewModeSceneAction();
    }

    /// <summary>
    /// If any of the five choice popups is active, the back press only closes them and the screen
    /// stays. Otherwise it hides the header, goes to the lobby, resets the game and shows the
    /// in-game header.
    /// </summary>
    bool INavigable.OnBackPressed(Dictionary<string, object> context)
    {
        if (LPStore.State.ChoicePopup.LocalChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE 
            || LPStore.State.ChoicePopup.OnlineChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE
            || LPStore.State.ChoicePopup.PrivateChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE
            || LPStore.State.ChoicePopup.PrivateEnterCodePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE
            || LPStore.State.ChoicePopup.VsComputerChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE)
        {
            NewModePopupBulkControl.CloseAll();
        }
        else
        {
            HeaderDisplayActions.DispatchHideHeaderSceneAction();
            NavigateFromInGameHeader.NavigateToLobby();
            PresenterUtils.ResetGame();
            InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
        }

        // These overlays are hidden on both paths, and true is returned either way.
        WrongCodeDisplayActions.DispatchHideWrongCodeAction();
        DisconnectionDisplayActions.DispatchHideDisconnectionAction();
        NoInternetConnectionDisplayActions.DispatchHideAction();
        SessionTimedOutDisplayActions.DispatchHideAction();
        OnlineGameResumeDisplayActions.Hide();
        PrivateTableCreatorLeftDisplayActions.DispatchHideAction();
        PrivateTableFullDisplayActions.DispatchHideAction();
        return true;
    }

    // Use this for initialization
    void Start()
    {
        Router.RegisterEndpoint(this);
        // Starts hidden until OnCreate or OnResume dispatches show.
        NewModeScreenDisplayActions.DispatchHideNewModeSceneAction();
        _NewModeScreenPresenter = GetComponentInChildren<NewModeScreenPresenter>();

        // On show, the presenter refreshes wallet and bet amount and starts lobby music unless
        // that clip is already playing. On hide, music stops only when the choice screen is not
        // showing.
        LPStore.Subject
            .Where(state => state.Mode.IsStateChanged)
            .Subscribe(state => {
                if (LPStore.State.Mode.show)
                {
                    _NewModeScreenPresenter.gameObject.SetActive(true);
                    _NewModeScreenPresenter.WalletEnableDisableExp();
                    _NewModeScreenPresenter.BetamountHandler();
                    if (AudioHandler.GetInstance().GetCurrentClipName() != AudioHandler.LOBBY_MUSIC)
                    {
                        AudioHandler.GetInstance().PlayMusic(AudioHandler.LOBBY_MUSIC);
                    }
                }
                else
                {
                    _NewModeScreenPresenter.gameObject.SetActive(false);
                    if(!LPStore.State.Choice.show)
                    {
                        AudioHandler.GetInstance().StopMusic();
                    }
                }
            });

        LPStore.Subject
            .Where(state => state.Mode.IsStateChanged)
            .Subscribe(state => { _NewModeScreenPresenter.RenderModeSelectorButtonPanel(); });

        LPStore.Subject
            .Where(state => state.ChoicePopup.IsStateChanged)
            .Subscribe(state => { _NewModeScreenPresenter.RenderModePopup(); });

        LPStore.Subject
            .Where(state => state.PlayerSetupType.IsStateChanged)
            .Subscribe(state => { _NewModeScreenPresenter.RenderSetupTypeSwitching(); });
        // Header state changes are the trigger for relocalizing with the active language.
        LPStore.Subject
            .Where(state => state.HeaderDisplayState.IsStateChanged)
            .Subscribe(state =>
            {
                string activeLang = _LocalizationManager.GetActiveLanguage();
                _NewModeScreenPresenter.Localize(activeLang);
            });
        
        LPStore.Subject
           .Where(state => state.CoinHudState.IsStateChanged)
           .Subscribe(state => { _NewModeScreenPresenter.ShowCoinHud(); });

        _NewModeScreenPresenter.SetDiwaliItems();
    }
}
