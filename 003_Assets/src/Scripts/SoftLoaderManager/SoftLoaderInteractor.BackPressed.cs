using System.Collections.Generic;

/// <summary>
/// The other part of the partial SoftLoaderInteractor: the back button while the soft loader is up is consumed
/// (as the intro and loading screens do), so the router does not go back under it.
/// </summary>
public partial class SoftLoaderInteractor
{
    public bool OnBackPressed(Dictionary<string, object> context)
    {
        return true;
    }
}
