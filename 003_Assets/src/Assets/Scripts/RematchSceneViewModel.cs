/*
 * Gathers the rematch screen's references: the rematch, home and new match buttons, the visual
 * states for each, the outcome messages, the timers and labels, the canvas groups, the animator,
 * and the per-player slots for two and four player layouts. Each field is filled by Zenject from a
 * binding keyed by field type and Id. The class has no logic; other code chooses which state
 * object to show and what text to write.
 */
using Zenject;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class RematchSceneViewModel : MonoBehaviour
{
    [Inject(Id = "RematchButton")] public Button _RematchButton;
    [Inject(Id = "RematchHomeButton")] public Button _RematchHomeButton;
    [Inject(Id = "NewMatchButton")] public Button _NewMatchButton;
    /// <summary>
    /// The rematch button has three separate state objects, for active, pressed and nudged. New
    /// match has only active and nudged.
    /// </summary>
    [Inject(Id = "Rematch_Active")] public RectTransform _RematchActiveButton;
    [Inject(Id = "Rematch_Pressed")] public RectTransform _RematchPressedButton;
    [Inject(Id = "Rematch_Nudged")] public RectTransform _RematchNudgedButton;
    /// <summary>
    /// Success, rejection and connection failure each have their own message RectTransform.
    /// </summary>
    [Inject(Id = "RematchSuccess")] public RectTransform _RematchSuccessMsg;
    [Inject(Id = "RematchRejected")] public RectTransform _RematchRejectedMsg;
    [Inject(Id = "ConnectionFailure")] public RectTransform _ConnectionFailureMsg;
    [Inject(Id = "NewMatch_Active")] public RectTransform _NewMatchActive;
    [Inject(Id = "NewMatch_Nudged")] public RectTransform _NewMatchNudged;
    /// <summary>
    /// This is an Animator, so the binding under "CanvasAnimator" must supply that component type.
    /// </summary>
    [Inject(Id = "CanvasAnimator")] public Animator _CanvasAnimator;

    [Inject(Id = "Rematch_Active_Text")] public TextMeshProUGUI _Rematch_Active_Text;
    [Inject(Id = "Rematch_Pressed_Text")] public TextMeshProUGUI _Rematch_Pressed_Text;
    [Inject(Id = "Rematch_Nudge_Text")] public TextMeshProUGUI _Rematch_Nudge_Text;
    /// <summary>
    /// Each rematch button state has its own timer label, so updating a countdown in one state does
    /// not change the other two.
    /// </summary>
    [Inject(Id = "Rematch_Active_Timer")] public TextMeshProUGUI _Rematch_Active_Timer;
    [Inject(Id = "Rematch_Pressed_Timer")] public TextMeshProUGUI _Rematch_Pressed_Timer;
    [Inject(Id = "Rematch_Nudge_Timer")] public TextMeshProUGUI _Rematch_Nudge_Timer;
    [Inject(Id = "Home_Text")] public TextMeshProUGUI _Home_Text;
    [Inject(Id = "New_Match_Text")] public TextMeshProUGUI _New_Match_Text;
    [Inject(Id = "Rematch_Success_Text")] public TextMeshProUGUI _Rematch_Success_Text;
    [Inject(Id = "Match_Loading_Text")] public TextMeshProUGUI _Match_Loading_Text;
    [Inject(Id = "Lets_Text")] public TextMeshProUGUI _Lets_Text;
    /// <summary>
    /// The field is spelled _PLay_Text while its Id is "Play_Text"; look up the binding by the Id.
    /// </summary>
    [Inject(Id = "Play_Text")] public TextMeshProUGUI _PLay_Text;
    [Inject(Id = "Game_Over_Text")] public TextMeshProUGUI _Game_Over_Text;
    [Inject(Id = "Connection_Failed_Text")] public TextMeshProUGUI _Connection_Failed_Text;
    [Inject(Id = "Call_Ends_Text")] public TextMeshProUGUI _Call_Ends_Text;
    /// <summary>
    /// Two CanvasGroups are exposed, one for rematch and one for new match.
    /// </summary>
    [Inject(Id = "Rematch_Canvas_Group")] public CanvasGroup _RematchCanvasGroup;
    [Inject(Id = "NewMatchCanvasGroup")] public CanvasGroup _NewMatchCanvasGroup;

    /// <summary>
    /// The Ids "2PPanel" and "4PPanel" start with digits, unlike the field names, which begin with
    /// an underscore.
    /// </summary>
    [Inject(Id = "2PPanel")] public RectTransform _2PPanel;
    [Inject(Id = "4PPanel")] public RectTransform _4PPanel;

    /// <summary>
    /// The 2P layout has two player slots and the 4P layout has four, each bound under its own Id.
    /// </summary>
    [Inject(Id = "2P_RematchPlayer1")] public RectTransform _2P_RematchPlayer1;
    [Inject(Id = "2P_RematchPlayer2")] public RectTransform _2P_RematchPlayer2;
    [Inject(Id = "4P_RematchPlayer1")] public RectTransform _4P_RematchPlayer1;
    [Inject(Id = "4P_RematchPlayer2")] public RectTransform _4P_RematchPlayer2;
    [Inject(Id = "4P_RematchPlayer3")] public RectTransform _4P_RematchPlayer3;
    [Inject(Id = "4P_RematchPlayer4")] public RectTransform _4P_RematchPlayer4;


}
