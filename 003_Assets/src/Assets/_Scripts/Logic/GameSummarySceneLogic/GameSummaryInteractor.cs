/*
 * Provides the game-summary screen's reducers, dispatch helpers and router endpoint. One reducer
 * sets the show flag, and the other sets the pulse flag and its timer. Both mark
 * GameSummaryDisplayStatus as changed, and the interactor's subscription in Start turns that into
 * presenter calls. On resume, the interactor takes the winner and losers from the navigation
 * context through GameSummaryUtils, hands them to the presenter and restarts the animator. Back
 * press returns to the lobby for the current mode and resets the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static LPUnidux;
using TeldaLio;
using UniRx;
using UnityEngine;
using Zenject;

public static class ToggleGameSummaryDisplay
{
    public class Action
    {
        public bool Status;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.GameSummaryDisplayStatus.show = action.Status;
            state.GameSummaryDisplayStatus.SetStateChanged(true);
            return state;
        }
    }
}

public static class GameSummaryPulseEffectDisplay
{
    public class Action
    {
        public bool showPulseEffect;
        public float timer;
    }

    public class Reducer : Unidux.ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.GameSummaryDisplayStatus.showPulseEffect = action.showPulseEffect;
            state.GameSummaryDisplayStatus.timer = action.timer;
            state.GameSummaryDisplayStatus.SetStateChanged(true);
            return state;
        }
    }
}

public static class GameSummaryPulseEffectStatus
{
    public static void ShowPulseEffect(float time)
    {
        var action = new GameSummaryPulseEffectDisplay.Action();
        action.showPulseEffect = true;
        action.timer = time;
        LPStore.Dispatch(action);
    }

    /// <summary>
    /// timer is left at its default of 0, so hiding the pulse also sets the stored timer to 0.
    /// </summary>
    public static void HidePulseEffect()
    {
        var action = new GameSummaryPulseEffectDisplay.Action();
        action.showPulseEffect = false;
        LPStore.Dispatch(action);
    }
}

public class GameSummaryInteractor : MonoBehaviour, INavigable
{
    [Inject]
    private GameSummaryScreenPresenter _Presenter;

    [Inject]
    private RLocalizationManager _LocalisationManager;

    /// <summary>
    /// Looked up and disabled in Start. OnResume then enables it and calls Rebind, which resets it
    /// so the summary animation starts from the beginning on each resume. OnResume uses it without
    /// a null check.
    /// </summary>
    private Animator animator;

    public string EndPoint() { return "game-summary"; }
    public bool HistoryEnabled() { return true; }
    public bool IsFullscreenAndOpaque() { return false; }

    public void OnCreate(Dictionary<string, object> context)
    {
        DispatchShowGameSummarySceneAction();
    }

    public void OnResume(Dictionary<string, object> context)
    {
        // Winner and losers are resolved from the context for the current mode before the scene is
        // shown. They reach the presenter after the show dispatch has already triggered the
        // subscription.
        EE.PlayerProfile winner = GameSummaryUtils.GetWinner(LPStore.State.Mode.CurrentMode, context);
        EE.PlayerProfile[] losers = GameSummaryUtils.GetLosers(LPStore.State.Mode.CurrentMode, context);

        DispatchShowGameSummarySceneAction();
        InGameHeaderDisplayActions.DispatchHideInGameHeaderSceneAction();
        LoadingScreenOnlineModeActions.ResetMatchMakingInState();
        _Presenter.SetResultData(winner, losers);
        _Presenter.SetBG();
        animator.enabled = true;
        animator.Rebind();
    }

    void INavigable.OnDestroy(Dictionary<string, object> context)
    {
        DispatchHideGameSummarySceneAction();
    }

    public void OnPause(bool safeToHide, Dictionary<string, object> context)
    {
        DispatchHideGameSummarySceneAction();
    }

    /// <summary>
    /// Always returns true. The header lobby navigation runs first, then the hide and navigation
    /// for the current mode. Audio chat items are hidden and the game is reset last.
    /// </summary>
    public bool OnBackPressed(Dictionary<string, object> context)
    {
        DispatchHideGameSummarySceneAction();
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
        else if (LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE)
        {
            TreasureGameDisplayActions.DispatchHideTreasureGameSceneAction();
            NavigateFromTreasureGame.NavigateToLobby();
        }
        AudioActionDispatcher.HideAudioChatItems();
        PresenterUtils.ResetGame();
        return true;
    }

    public IEnumerator OnPrepare(Dictionary<string, object> context, Action<bool> onCompleteCallback) { yield break; }

    public void Start()
    {
        // Registers and hides in Start, so the summary starts hidden until the router shows it.
        LPUnidux.Router.RegisterEndpoint(this);
        DispatchHideGameSummarySceneAction();

        animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.enabled = false;
        }

        // Every summary state change, pulse updates included, re-runs the display, pulse and timer
        // handlers. The share panel is configured only while the summary is shown, which is
        // checked through LPState.
        LPStore.Subject.Where(state => state.GameSummaryDisplayStatus.IsStateChanged).Subscribe(_ =>
        {
            _Presenter.GameSummaryDisplay();
            _Presenter.HandlePulseEffect();
            _Presenter.HandlerTimer();
            if (LPState.GameSummaryDisplayStatus.show)
            {
                _Presenter.ConfigureSharePanel();
            }
        });

        // Any header display change, including those from the in-game header reducers,
        // re-localizes the summary using the active language.
        LPStore.Subject.Where(state => state.HeaderDisplayState.IsStateChanged).Subscribe(state =>
        {
            string activeLanguage = _LocalisationManager.GetActiveLanguage();
            _Presenter.Localize(activeLanguage);
        });

        _Presenter.SetBG();
    }

    private void DispatchHideGameSummarySceneAction()
    {
        var action = new ToggleGameSummaryDisplay.Action();
        action.Status = false;
        LPStore.Dispatch(action);
    }

    private void DispatchShowGameSummarySceneAction()
    {
        var action = new ToggleGameSummaryDisplay.Action();
        action.Status = true;
        LPStore.Dispatch(action);
    }
}
