using System.Collections.Generic;
using LPUnidux;

public static class NavigateFromRules
{
    public static void NavigateBack()
    {
        Router.NavigateTo("../", new Dictionary<string, object>());
    }
}
