/// <summary>
/// The screen that opened the free-coin / share panel.
/// </summary>
public enum PanelRequesterType
{
    Home,
    GameSummary,
    Popup,
    PowerUser
}
