/*
 * Keeps references to the mode screen's buttons, ad HUD and text labels. Zenject fills each field
 * by matching the field's type and its Id string to a binding. The class has no logic of its own,
 * so other code reads these fields to wire up behaviour.
 */
using Zenject;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class ModeScreenViewModel :MonoBehaviour
{
    [Inject(Id = "CricketMode")] public Button _CricketModeButton;
    [Inject(Id = "ClassicMode")] public Button _ClassicModeButton;
    [Inject(Id = "ClassicInfoButton")] public Button _ClassicInfoButton;
    [Inject(Id = "CricInfoButton")] public Button _CricInfoButton;

    /// <summary>
    /// These three buttons resolve the same way as the rest, so each one needs a binding under its
    /// Id, or injection throws.
    /// </summary>
    [Inject(Id = "DevCoinNotificationCreate")] public Button _DevCoinNotificationCreate;
    [Inject(Id = "DevCoinNotificationReschedule")] public Button _DevCoinNotificationReschedule;
    [Inject(Id = "DevInstantNotificationReschedule")] public Button _DevInstantNotificationReschedule;

    [Inject(Id = "ShareApp")] public Button _ShareAppButton;
    [Inject(Id = "FeedbackButton")] public Button _FeedbackButton;

    /// <summary>
    /// The ad HUD entries share their Ids with NewChoiceScreenViewModel, so both classes receive
    /// whatever is bound under those Ids.
    /// </summary>
    [Inject(Id = "AdHud")] public RectTransform _AdHud;
    [Inject(Id = "AdHudFreeCoinText")] public TextMeshProUGUI _AdHudFreeCoinText;
    [Inject(Id = "AdButton")] public Button _AdButton;
    [Inject(Id = "RewardTimerText")] public TextMeshProUGUI _RewardTimerText;

    [Inject(Id = "FeedbackText")] public TextMeshProUGUI _FeedbackText;
}
