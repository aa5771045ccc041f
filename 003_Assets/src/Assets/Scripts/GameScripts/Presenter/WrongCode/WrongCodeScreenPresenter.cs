/*
 * Runs the code-error popup. On Start it subscribes the exit button, fits the canvas scaler to the
 * aspect ratio and sets both labels for the active language. The exit handler leaves for the lobby
 * in three stages: it dispatches store actions, hides the scene of whichever mode LPStore holds as
 * current, and finally resets the game through PresenterUtils.
 */
using UniRx;
using UnityEngine;
using Zenject;
using static LPUnidux;
using UnityEngine.UI;

public class WrongCodeScreenPresenter : MonoBehaviour
{
    [Inject]
    WrongCodeScreenViewModel _ViewModel;

    private CompositeDisposable _OnClickDisposables;

    [Inject(Id = "CodeErrorCanvasScalar")]
    private CanvasScaler _scalar;

    [Inject]
    private RLocalizationManager _LocalizationManager;

    private void Start()
    {
        // Must exist before SetupButtonHandlers runs, because that method adds its subscription to
        // it.
        _OnClickDisposables = new CompositeDisposable();
        SetupButtonHandlers();

        #region Setting Canvas Match
        float width = Screen.width;
        float height = Screen.height;
        float aspectRatio = width / height;

        // Ratios of 0.57 and above match height (1); narrower screens match width (0).
        if (aspectRatio >= 0.57f)
            _scalar.matchWidthOrHeight = 1f;
        else if (aspectRatio <= 0.57f)
            _scalar.matchWidthOrHeight = 0f;
        #endregion

        Localize(_LocalizationManager.GetActiveLanguage());
    }

    /// <summary>
    /// Literal English strings go straight to Translate with no table lookup, then through the
    /// active language's function.
    /// </summary>
    public void Localize(string languageKey)
    {
        _ViewModel._ExitButtonText.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate("RETURN HOME"));
        _ViewModel._PopupHeader.text = _LocalizationManager.GetActionMap()[languageKey](LocalizationManager.Translate("CODE ERROR"));
    }

    private void SetupButtonHandlers()
    {
        _ViewModel._ExitToLobbyButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                // Header navigation, hiding this popup and clearing the loading flag happen for
                // every mode, before the mode-specific steps.
                NavigateFromInGameHeader.NavigateToLobby();
                WrongCodeDisplayActions.DispatchHideWrongCodeAction();
                GameNetworkActions.DispatchGameLoadingAction(false);

                // For a mode outside these four, no scene is hidden, but ResetGame below still
                // runs.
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

                PresenterUtils.ResetGame();
            })
            .AddTo(_OnClickDisposables);
    }
}
