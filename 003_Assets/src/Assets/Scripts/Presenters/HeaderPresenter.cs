/*
 * Fits the header canvas to the screen's shape, shows or hides the header from the store's header
 * state, and handles the back button. Start must run before Dispose, because Start creates the
 * disposable group that the back-button subscription joins.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using static LPUnidux;
using Zenject;

public class HeaderPresenter : MonoBehaviour, IDisposable
{
    CompositeDisposable _OnClickDisposables;

    [Inject] private HeaderScreenViewModel _ViewModel;

    [Inject(Id = "HeaderScalar")] private CanvasScaler _scalar;

    void Start()
    {
    	float width = Screen.width;
		float height = Screen.height;
		
		 // For a 1080x1920 portrait screen, 1080/1920 = 0.5625, which is below 0.57, so the scaler
		 // matches width. An aspect of exactly 0.57 takes the first branch and matches height.
		 float aspect = width / height ;
		 
		  if (aspect >= 0.57f)
		 {
		  _scalar.matchWidthOrHeight = 1f; 
		 }
		 else if (aspect <= 0.57f)
		 {
		  _scalar.matchWidthOrHeight = 0f;
		 }
    
        // Created before HeaderButtonHandlers so the subscription has a group to be added to.
        _OnClickDisposables = new CompositeDisposable();

        HeaderButtonHandlers();
    }

    

    public void HeaderStateChangeHandler()
    {
        // Any status other than ACTIVE or INACTIVE leaves the header's active state unchanged.
        if (LPStore.State.HeaderDisplayState.HeaderDisplayStatus == HeadersDisplayState.DisplayStatus.ACTIVE)
        {
            gameObject.SetActive(true);
        }
        else if (LPStore.State.HeaderDisplayState.HeaderDisplayStatus == HeadersDisplayState.DisplayStatus.INACTIVE)
        {
            gameObject.SetActive(false);
        }
    }

    public void Dispose() // From System.IDisposable
    {
        _OnClickDisposables.Dispose();
    }

    private void HeaderButtonHandlers()
    {
        // Both branches hide the header and reset the game. They differ only in destination and in
        // whether navigation comes before or after hiding.
        _ViewModel._BackButton.OnClickAsObservable().
        Subscribe(_ =>
        {
            // If user is navigating back from run game, send to lobby rather than connecting scene
            if (LPStore.State.Mode.CurrentMode != ModesState.Modes.NONE && LPStore.State.PlayerSetupType.CurrentPlayerSetupType != PlayerSetTypeState.PlayerSetupType.NONE)
            {
                HeaderDisplayActions.DispatchHideHeaderSceneAction();
                NavigateFromHeader.NavigateToLobby();
                PresenterUtils.ResetGame();
            }
            else
            {
                NavigateFromHeader.NavigateBack();
                HeaderDisplayActions.DispatchHideHeaderSceneAction();
                PresenterUtils.ResetGame();
            }

            // Close any opened popups!
            NewModePopupBulkControl.CloseAll ();
        }).AddTo(_OnClickDisposables);
    }
}
