/*
 * Shows a blocking update popup and, when the state demands a forced update, quits the app and
 * runs the supplied update callback during shutdown. RenderForceUpdatePopup stores that callback,
 * shows the popup parts and subscribes the update button. A click records force_updated and hides
 * the popup; only when the update is forced does it set _goToUpdate before Application.Quit, so
 * that OnApplicationQuit invokes the callback.
 */
using UnityEngine;
using Zenject;
using UniRx;
using TeldaLio;
using UnityEngine.UI;

public class ForceUpdatePopupPresenter : MonoBehaviour, System.IDisposable
{
    [Inject]
    private ForceUpdateViewModel _ViewModel;

    [Inject]
    private RLocalizationManager _LocalizationManager;

    /// <summary>
    /// Only ever set to true, in RenderForceUpdatePopup; if it stays false, a click just hides the
    /// popup and the app keeps running.
    /// </summary>
    private bool _shouldForceUpdate;

    private System.Action _onForceUpdate;
    private AnalyticsState _analyticsState;

    private CompositeDisposable _OnClickDisposables;
    private bool _goToUpdate;

    public void Awake()
    {
        _goToUpdate = false;
    }

    public void RenderForceUpdatePopup(ForceUpdatePopupState state, System.Action onForceUpdate)
	{
        // A new subscription group is made on each render, and Dispose releases the latest one.
        _OnClickDisposables = new CompositeDisposable();

        if (state.ShouldForceUpdate)
		{
			this._shouldForceUpdate = true;
			this._onForceUpdate = onForceUpdate;
		}

		this._ViewModel._UpdatePopupTint.gameObject.SetActive(true);
        this._ViewModel._UpdatePopupBanner.gameObject.SetActive(true);
        this._ViewModel._UpdateButton.gameObject.SetActive(true);
        this._ViewModel._UpdateGameHeaderText.gameObject.SetActive(true);
        this._ViewModel._UpdateGameBodyText.gameObject.SetActive(true);
        this._ViewModel._UpdateButton.OnClickAsObservable().Subscribe(_ =>
        {
            OnUpdateNowClick();
        }).AddTo(_OnClickDisposables);

    }

    public void OnUpdateNowClick()
    {
        MiviVo.Debug("OnUpdateNowClick() Called");
        PersistentDB.getInstance().Set("force_updated", true, true);
        this._ViewModel._UpdatePopupTint.gameObject.SetActive(false);
        this._ViewModel._UpdatePopupBanner.gameObject.SetActive(false);
        this._ViewModel._UpdateButton.gameObject.SetActive(false);
        this._ViewModel._UpdateGameHeaderText.gameObject.SetActive(false);
        this._ViewModel._UpdateGameBodyText.gameObject.SetActive(false);

        if (_shouldForceUpdate)
		{
            _goToUpdate = true;
            Application.Quit();
        }
    }

    void OnApplicationQuit()
    {
        if (_goToUpdate)
        {
            _onForceUpdate.Invoke();
        }
    }

    public void Dispose()
    {
        if (_OnClickDisposables != null)
        {
            _OnClickDisposables.Dispose();
        }
    }
}
