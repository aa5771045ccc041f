/*
 * Leaves the rules screen by navigating to the relative route ../ with an empty context.
 */
using System.Collections.Generic;
using static LPUnidux;

public static class NavigateFromRules
{
    public static void NavigateBack()
    {
        Router.NavigateTo("../", new Dictionary<string, object>());
    }
}
