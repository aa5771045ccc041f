/*
 * Dispatches the rules screen's show or hide action. Show copies the store's current mode into the
 * action. Hide leaves it at NONE, so hiding also resets the rule state's mode selection.
 */
using System;
using Unidux;
using static LPUnidux;

public static class RuleScreenDisplayActions
{
    public static void DispatchHideRuleSceneAction()
    {
        ShowRuleContextual.Action action = new ShowRuleContextual.Action();
        action.Show = false;
        LPStore.Dispatch(action);
    }

    public static void DispatchShowRuleSceneAction()
    {
        ShowRuleContextual.Action action = new ShowRuleContextual.Action();
        action.Show = true;
        action.CurrentMode = LPStore.State.Mode.CurrentMode;
        LPStore.Dispatch(action);
    }
}
