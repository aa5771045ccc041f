/*
 * Registers with the Router as the "choice-selection" endpoint and drives the choice screen
 * through the shared LPStore. Lifecycle callbacks only dispatch a show or hide action. The
 * subscriptions set up in Start react to the resulting state by toggling and re-rendering the
 * child ChoiceScreenPresenter. A back press closes any open choice popup first, and only when none
 * is active does it go to the lobby and reset the game. The presenter reference is looked up in
 * Start, so Start must run before store changes can reach the presenter.
 */
using System;
using UnityEngine;
using UniRx;
using System.Collections.Generic;
using TeldaLio;
using Zenject;
using static LPUnidux;


public class ChoiceScreenInteractor : MonoBehaviour, INavigable {

	public string EndPoint() {
		return "choice-selection";
	}

	public bool HistoryEnabled() {
		return true;
	}

	public bool IsFullscreenAndOpaque() {
		return false;
	}

	public void OnCreate(Dictionary<string, object> context) {
		Debug.Log("Choice scene on create");
		DispatchShowChoiceSceneAction();
	}

	public void OnResume(Dictionary<string, object> context) {
		Debug.Log("Choice scene on resume");
		DispatchShowChoiceSceneAction();
	}

	/// <summary>
	/// Closes every choice popup as well as hiding the screen, so popup state does not carry over
	/// to the next time the screen is shown.
	/// </summary>
	void INavigable.OnDestroy(Dictionary<string, object> context) {
		ChoicePopupBulkControl.CloseAll();
		DispatchHideChoiceSceneAction();
	}

	public void OnPause(bool safeToHide, Dictionary<string, object> context) => DispatchHideChoiceSceneAction();


	bool INavigable.OnBackPressed(Dictionary<string, object> context)
	{
		// If any one of the five popup statuses is ACTIVE, back only closes popups: the screen
		// stays and the user is not sent to the lobby.
		if ((LPStore.State.ChoicePopup.LocalChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE)
			|| (LPStore.State.ChoicePopup.OnlineChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE)
			|| (LPStore.State.ChoicePopup.PrivateChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE)
			|| (LPStore.State.ChoicePopup.PrivateEnterCodePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE)
		    || (LPStore.State.ChoicePopup.VsComputerChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE))
		{
			ChoicePopupBulkControl.CloseAll();

		} else {
			HeaderDisplayActions.DispatchHideHeaderSceneAction();
			NavigateFromInGameHeader.NavigateToLobby();
			PresenterUtils.ResetGame();
			InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
		}
		// These hide dispatches run after either branch, so every listed overlay is dismissed
		// whatever the back press did.
		WrongCodeDisplayActions.DispatchHideWrongCodeAction();
		DisconnectionDisplayActions.DispatchHideDisconnectionAction();
		NoInternetConnectionDisplayActions.DispatchHideAction();
		SessionTimedOutDisplayActions.DispatchHideAction();
		OnlineGameResumeDisplayActions.Hide();
		PrivateTableCreatorLeftDisplayActions.DispatchHideAction();
		PrivateTableFullDisplayActions.DispatchHideAction();
		return true;

	}

	private void Start()
	{
		Router.RegisterEndpoint(this);
		// Dispatching hide before subscribing starts the screen hidden until OnCreate or OnResume
		// dispatches show.
		DispatchHideChoiceSceneAction();
		choiceScreenPresenter = GetComponentInChildren<ChoiceScreenPresenter>();
		// Two separate subscriptions watch Choice changes: this one toggles visibility, and a
		// later one re-renders the private mode.
		LPStore.Subject.Where(state => state.Choice.IsStateChanged).Subscribe(state =>
		{
			if (LPStore.State.Choice.show)
			{
				choiceScreenPresenter.gameObject.SetActive(true);
			}
			else
			{
				choiceScreenPresenter.gameObject.SetActive(false);
				// Hiding also hides all presenter items, so a later show begins with every item
				// hidden.
				choiceScreenPresenter.HideAllItems();
			}
		});
		LPStore.Subject.Where(state => state.ChoicePopup.IsStateChanged).Subscribe(state =>
		{
			choiceScreenPresenter.RenderChoicePopup();
		});
		LPStore.Subject.Where(state => state.Mode.IsStateChanged).Subscribe(state =>
		{
			choiceScreenPresenter.RenderModeSprite();
		});
		LPStore.Subject.Where(state => state.Choice.IsStateChanged).Subscribe(state =>
		{
			choiceScreenPresenter.RenderPrivateMode();
		});
		LPStore.Subject.Where(state => state.HeaderDisplayState.IsStateChanged).Subscribe(state =>
		{
			// Header state changes trigger relocalization using the language currently active in
			// the injected manager.
			var lang = _LocalizationManager.GetActiveLanguage();
			choiceScreenPresenter.Localize(lang);
		});

		LPStore.Subject.Where(state => state.CoinHudState.IsStateChanged).Subscribe(state =>{
			choiceScreenPresenter.ShowCoinHud();
		});
	}

	private void DispatchHideChoiceSceneAction()
	{
		var action = new ChoiceDisplayAction.Action { Show = false };
		LPStore.Dispatch(action);
	}

	private void DispatchShowChoiceSceneAction()
	{
		var action = new ChoiceDisplayAction.Action { Show = true };
		LPStore.Dispatch(action);
	}

		private ChoiceScreenPresenter choiceScreenPresenter;
	[Inject]
	private RLocalizationManager _LocalizationManager;

}
