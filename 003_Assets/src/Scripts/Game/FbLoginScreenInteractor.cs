/*
 * Routes the "fblogin" screen's lifecycle into store actions and renders the screen from the
 * store. Start registers the screen with the Router and dispatches a hide so it begins hidden. It
 * then subscribes to store updates: whenever the fbLoginSate slice is marked changed, the child
 * FbLoginScreenPresenter is either shown with the current percentage or deactivated. OnCreate and
 * OnResume dispatch the show action, and OnPause and the interface OnDestroy dispatch hide, so
 * visibility follows navigation only through the store.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using MMStore;
using TeldaLio;
using UniRx;
using static LPUnidux;
using System.Linq;
using TMPro;
using SkySdk;
using DG.Tweening;
using Zenject;

public class FbLoginScreenInteractor : MonoBehaviour, INavigable 
{

    [Inject]
    private RLocalizationManager _LocalizationManager;


    public string EndPoint()
    {
        return "fblogin";
    }

    public bool HistoryEnabled()
    {
        return true;
    }


    public bool IsFullscreenAndOpaque()
    {
        return true;
    }

    public void OnCreate(Dictionary<string, object> context)
    {
        Debug.LogError("Fblogin scene loaded");
        FbLoginScreenDisplayActions.DispatchShowFbloginScreenAction();
    }

    public void OnResume(Dictionary<string, object> context)
    {
       FbLoginScreenDisplayActions.DispatchShowFbloginScreenAction();
    }

    void TeldaLio.INavigable.OnDestroy(Dictionary<string, object> context)
    {
        FbLoginScreenDisplayActions.DispatchHideFbloginScreenAction();

    }

    public void OnPause(bool safeToHide, Dictionary<string, object> context)
    {
        FbLoginScreenDisplayActions.DispatchHideFbloginScreenAction();
    }


    /// <summary>
    /// Only reached through a FbLoginScreenInteractor reference; calls made through INavigable go
    /// to the explicit implementation below.
    /// </summary>
    public bool OnBackPressed(Dictionary<string, object> context)
    {
        return true;
    }

    /// <summary>
    /// If the disconnection overlay is showing, back press closes it. Otherwise it shows the
    /// in-game header's are-you-sure prompt with a tint panel and hides the header options. It
    /// returns true in both cases.
    /// </summary>
    bool INavigable.OnBackPressed(Dictionary<string, object> context)
    {
        if (LPUnidux.LPStore.State.fbDisconnectionStatus.show)
        {
            FbDisconnectionDisplayActions.Hide();
        }
        else {
            InGameHeaderDisplayActions.DispatchShowInGameHeaderSceneAction();
            InGameHeaderDisplayActions.DispatchShowInGameAreYouSureAction();
            InGameHeaderDisplayActions.DispatchShowPopUpTintPanel();
            InGameHeaderDisplayActions.DispatchHideInGameHeaderOptionsAction();
        }

        return true;
    }

    private void Start()
    {
        Router.RegisterEndpoint(this);

        FbLoginScreenDisplayActions.DispatchHideFbloginScreenAction();

        FbLoginScreenPresenter fbLoginScreenPresenter = GetComponentInChildren<FbLoginScreenPresenter>();

        LPStore.Subject
              .Where<LPUIState>((LPUIState state) => { return state.fbLoginSate.IsStateChanged; })
              .Subscribe((LPUIState state) =>
              {
                  if (LPUnidux.LPStore.State.fbLoginSate.show)
                  {
                      fbLoginScreenPresenter.gameObject.SetActive(true);
                      fbLoginScreenPresenter.SetUpProgress(state.fbLoginSate.percentage);
                      fbLoginScreenPresenter.HandleBar();
                  }
                  else {
                      fbLoginScreenPresenter.gameObject.SetActive(false);
                  }
              });


        fbLoginScreenPresenter.SetDiwaliItems();

    }
}
