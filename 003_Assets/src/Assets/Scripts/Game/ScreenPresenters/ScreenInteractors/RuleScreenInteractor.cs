/*
 * Shows and hides the rules screen through the store. The router lifecycle callbacks and the back
 * press dispatch show or hide actions. Start subscribes the presenter to RuleState and header
 * changes, so it activates, renders and relocalizes in response.
 */
using UnityEngine;
using System.Collections.Generic;
using TeldaLio;
using System;
using Zenject;
using UniRx;
using static LPUnidux;

public class RuleScreenInteractor : MonoBehaviour, INavigable {

    [Inject]
    private RLocalizationManager _LocalizationManager;
    public string EndPoint() { return "rules"; }
    public bool HistoryEnabled() { return true; }
    public bool IsFullscreenAndOpaque() { return false; }
    public void OnCreate(Dictionary<string, object> context)
	{
        RuleScreenDisplayActions.DispatchShowRuleSceneAction();
	}
	public void OnResume(Dictionary<string, object> context)
	{
        RuleScreenDisplayActions.DispatchShowRuleSceneAction();
    }
	void INavigable.OnDestroy(Dictionary<string, object> context)
	{
        RuleScreenDisplayActions.DispatchHideRuleSceneAction();
    }
    public void OnPause(bool safeToHide, Dictionary<string, object> context)
	{
        RuleScreenDisplayActions.DispatchHideRuleSceneAction();
    }
    public bool OnBackPressed(Dictionary<string, object> context)
    {
        RuleScreenDisplayActions.DispatchHideRuleSceneAction();
        return true;
    }
    // Use this for initialization
    void Start () {
        Router.RegisterEndpoint(this);

        // The true argument includes inactive children, so the presenter is found even while
        // hidden. The lambdas below capture this local.
        RuleScreenPresenter _RuleScreen = GetComponentInChildren<RuleScreenPresenter>(true);
        // Starts hidden until OnCreate or OnResume dispatches show.
        RuleScreenDisplayActions.DispatchHideRuleSceneAction();

        LPStore.Subject
            .Where(state => state.RuleState.IsStateChanged)
            .Subscribe(state => {
                if (LPStore.State.RuleState.Show)
                {
                    _RuleScreen.gameObject.SetActive(true);
                    _RuleScreen.Render();
                }
                else
                {
                    _RuleScreen.gameObject.SetActive(false);
                }
            });

        LPStore.Subject
            .Where(state => state.HeaderDisplayState.IsStateChanged)
            .Subscribe(state =>
            {
                string activeLang = _LocalizationManager.GetActiveLanguage();
                _RuleScreen.Localize(activeLang);
            });
    }
}
