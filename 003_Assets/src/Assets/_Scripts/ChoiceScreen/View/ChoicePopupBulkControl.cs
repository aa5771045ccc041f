/// <summary>
/// Closes every popup of the choice screen at once (leaving the screen, back button, closing the code entry).
/// </summary>
public static class ChoicePopupBulkControl
{
    public static void CloseAll()
    {
        ChoicePopup.ShowLocal(false);
        ChoicePopup.ShowVsComputer(false);
        ChoicePopup.ShowOnline(false);
        ChoicePopup.ShowPrivate(false);
        ChoicePopup.ShowPrivateEnterCode(false);
        ChoicePopup.ShowResume(false);
        ChoicePopup.ShowBetting(false);
    }
}
