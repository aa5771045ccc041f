/*
 * Static entry points that build an action with a fixed status or flag and dispatch it to
 * LPUnidux.LPStore, so screens can toggle header, options, confirmation, coin, profile, tint,
 * share and abuse-report panels without constructing actions themselves. Each method dispatches
 * one action and returns nothing; reducers write the value into a sub-state and flag it changed,
 * and store subscribers such as the in-game header interactor react. Show and hide methods come in
 * pairs for each panel except the profile panel, which has only a show call.
 */
using static LPUnidux;
using UnityEngine;

public static class InGameHeaderDisplayActions
{
    #region HEADERDISPLAYDISPATCHERS
    /// <summary>
    /// INACTIVE goes through ToggleInGameHeaderDisplay; the in-game header interactor calls this on
    /// start, pause, back and destroy.
    /// </summary>
    public static void DispatchHideInGameHeaderSceneAction()
    {
        var action = new ToggleInGameHeaderDisplay.Action
        {
            Status = HeadersDisplayState.DisplayStatus.INACTIVE
        };

        LPUnidux.LPStore.Dispatch(action);
    }

    /// <summary>
    /// ACTIVE counterpart, dispatched by the interactor's OnCreate and OnResume.
    /// </summary>
    public static void DispatchShowInGameHeaderSceneAction()
    {
        var action = new ToggleInGameHeaderDisplay.Action
        {
            Status = HeadersDisplayState.DisplayStatus.ACTIVE
        };

        LPUnidux.LPStore.Dispatch(action);
    }
    #endregion

    #region AbuseReport
    /// <summary>
    /// Only abuseConfirm is set, so the reducer also overwrites the stored playerId with 0 and the
    /// name and MMID with empty strings.
    /// </summary>
    public static void DispatchHideAbuseReportConfirmAction()
    {
        var action = new ShowAbuseConfirmReport.Action
        {
            abuseConfirm = false
        };

        LPUnidux.LPStore.Dispatch(action);
    }

    /// <summary>
    /// Name and MMID default to empty; both are copied as given, so a null argument reaches the
    /// state as null.
    /// </summary>
    public static void DispatchShowAbuseReportConfirmAction(int playerId, string newPlayerName = "", string playerMMID = "")
    {
        var action = new ShowAbuseConfirmReport.Action
        {
            abuseConfirm = true,
            playerId = playerId,
            playerName = newPlayerName,
            playerMMID = playerMMID
        };

        LPUnidux.LPStore.Dispatch(action);
    }

    /// <summary>
    /// Like the confirm hide, this clears playerId and both strings to their Action defaults.
    /// </summary>
    public static void DispatchHideAbuseReportAction()
    {
        var action = new ShowAbuseReport.Action
        {
            abused = false
        };

        LPUnidux.LPStore.Dispatch(action);
    }

    public static void DispatchShowAbuseReportAction(int playerId, string newPlayerName = "", string playerMMID="")
    {
        var action = new ShowAbuseReport.Action
        {
            abused = true,
            playerId = playerId,
            playerMMID = playerMMID
        };

        // A non-empty name is copied; an empty one leaves the Action default, which is also
        // string.Empty, so for "" the result matches the confirm variant. Null differs from
        // string.Empty, so null is copied.
        if (newPlayerName != string.Empty)
        {
            action.playerName = newPlayerName;
        }

        LPUnidux.LPStore.Dispatch(action);
    }
    #endregion

    #region HEADEROPTIONSDISPLAYDISPATCHERS
    /// <summary>
    /// The options toggle uses ToggleInGameHeaderOptionsDisplay, an action separate from the header
    /// scene toggle.
    /// </summary>
    public static void DispatchHideInGameHeaderOptionsAction()
    {
        var action = new ToggleInGameHeaderOptionsDisplay.Action
        {
            Status = HeadersDisplayState.DisplayStatus.INACTIVE
        };

        LPUnidux.LPStore.Dispatch(action);
    }

    public static void DispatchShowInGameHeaderOptionsAction()
    {
        var action = new ToggleInGameHeaderOptionsDisplay.Action
        {
            Status = HeadersDisplayState.DisplayStatus.ACTIVE
        };

        LPUnidux.LPStore.Dispatch(action);
    }
    #endregion

    #region AREYOUSUREDISPATCHERS
    /// <summary>
    /// The interactor's Start hides this panel before any show call.
    /// </summary>
    public static void DispatchShowInGameAreYouSureAction()
    {
        var action = new ToggleInGameAreYouSurePanelDisplay.Action
        {
            Status = HeadersDisplayState.DisplayStatus.ACTIVE
        };

        LPUnidux.LPStore.Dispatch(action);
    }

    public static void DispatchHideInGameAreYouSureAction()
    {
        var action = new ToggleInGameAreYouSurePanelDisplay.Action
        {
            Status = HeadersDisplayState.DisplayStatus.INACTIVE
        };

        LPUnidux.LPStore.Dispatch(action);
    }

    //rewardTimer
    public static void DispatchShowFreeCoinPanelAction()
    {
        var action = new FreeCoinPanelDisplay.Action
        {
            Status = HeadersDisplayState.DisplayStatus.ACTIVE
        };

        LPUnidux.LPStore.Dispatch(action);
    }
    public static void DispatchHideFreeCoinPanelAction()
    {
        var action = new FreeCoinPanelDisplay.Action
        {
            Status = HeadersDisplayState.DisplayStatus.INACTIVE
        };

        LPUnidux.LPStore.Dispatch(action);
    }
	//RewardCoin
    public static void DispatchShowRewardCoinPanelAction()
    {
        var action = new RewardCoinPanelDisplay.Action
        {
            Status = HeadersDisplayState.DisplayStatus.ACTIVE
        };

        LPUnidux.LPStore.Dispatch(action);
    }

    public static void DispatchHideRewardCoinPanelAction()
    {
        var action = new RewardCoinPanelDisplay.Action
        {
            Status = HeadersDisplayState.DisplayStatus.INACTIVE
        };

        LPUnidux.LPStore.Dispatch(action);
    }

    #endregion

    #region PROFILEINFOPANELDISPATCHERS
    /// <summary>
    /// Always dispatches ACTIVE; dispatching it again still flags HeaderDisplayState changed, so
    /// each call makes the interactor reload player profile details.
    /// </summary>
    public static void DispatchUpdatedProfilepanel()
    {
        var action = new ProfilePanelDisplay.Action
        {
            Status = HeadersDisplayState.DisplayStatus.ACTIVE
        };

        LPUnidux.LPStore.Dispatch(action);
    }
    #endregion

    #region PopUpTintPanel
    public static void DispatchShowPopUpTintPanel()
    {
        var action = new PopUpTintPanelDisplay.Action
        {
            Status = HeadersDisplayState.DisplayStatus.ACTIVE
        };

        LPUnidux.LPStore.Dispatch(action);
    }

    public static void DispatchHidePopUpTintPanel()
    {
        var action = new PopUpTintPanelDisplay.Action
        {
            Status = HeadersDisplayState.DisplayStatus.INACTIVE
        };

        LPUnidux.LPStore.Dispatch(action);
    }
    #endregion

    #region HeaderTintPanel
    /// <summary>
    /// Header tint is a separate field from the pop-up tint above.
    /// </summary>
    public static void DispatchShowHeaderTintPanel()
    {
        var action = new HeaderTintPanelDisplay.Action
        {
            Status = HeadersDisplayState.DisplayStatus.ACTIVE
        };

        LPUnidux.LPStore.Dispatch(action);
    }
    public static void DispatchHideHeaderTintPanel()
    {
        var action = new HeaderTintPanelDisplay.Action
        {
            Status = HeadersDisplayState.DisplayStatus.INACTIVE
        };

        LPUnidux.LPStore.Dispatch(action);
    }
    #endregion

    #region SharePopUpPanel
    /// <summary>
    /// The share pop-up uses a bool, not DisplayStatus; true and false go straight to
    /// ConfigureSharePopup.
    /// </summary>
    public static void DispatchShowSharePopupPanel()
    {
        var action = new SharePopUp.Action
        {
            show = true
        };

        LPUnidux.LPStore.Dispatch(action);
    }

    public static void DispatchHideSharePopupPanel()
    {
        var action = new SharePopUp.Action
        {
            show = false
        };

        LPUnidux.LPStore.Dispatch(action);
    }
    #endregion
}
