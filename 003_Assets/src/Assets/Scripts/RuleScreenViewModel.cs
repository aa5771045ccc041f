/*
 * Collects the rule screen's references: a hide button, one Image for each of the classic, cricket
 * and quick rules, and a set of header and body labels for each of those three modes. Zenject
 * injects every field by field type and Id. The class has no behaviour, so other code decides
 * which rule image to show and what text each label gets.
 */
using Zenject;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class RuleScreenViewModel : MonoBehaviour
{
    /// <summary>
    /// The field is named _HideRuleButton but its Id is "HideRulePanelButton"; the binding uses the
    /// Id.
    /// </summary>
    [Inject(Id = "HideRulePanelButton")] public Button _HideRuleButton;
    /// <summary>
    /// The three rule images are Images, not RectTransforms, so the bindings must supply Image
    /// components.
    /// </summary>
    [Inject(Id = "ClassicRule")] public Image _ClassicRule;
    [Inject(Id = "CricketRule")] public Image _CricketRule;
    [Inject(Id = "QuickRule")] public Image _QuickRule;



    /// <summary>
    /// Each mode has four headers, for the title, how to win, how to play and special rules.
    /// </summary>
    [Inject(Id = "CricketHeader")] public TextMeshProUGUI _CricketHeader;
    [Inject(Id = "CricketWinHeader")] public TextMeshProUGUI _CricketWinHeader;
    [Inject(Id = "CricketPlayHeader")] public TextMeshProUGUI _CricketPlayHeader;
    [Inject(Id = "CricketSpecialHeader")] public TextMeshProUGUI _CricketSpecialHeader;

    /// <summary>
    /// Cricket's body labels end with a second special label. The classic and quick groups instead
    /// end with a third play label, so the three groups do not line up one-to-one.
    /// </summary>
    [Inject(Id = "CricketWin1")] public TextMeshProUGUI _CricketWin1;
    [Inject(Id = "CricketWin2Small")] public TextMeshProUGUI _CricketWin2Small;
    [Inject(Id = "CricketPlay1")] public TextMeshProUGUI _CricketPlay1;
    [Inject(Id = "CricketPlay2")] public TextMeshProUGUI _CricketPlay2;
    [Inject(Id = "CricketSpecial1")] public TextMeshProUGUI _CricketSpecial1;
    [Inject(Id = "CricketSpecial2")] public TextMeshProUGUI _CricketSpecial2;



    [Inject(Id = "ClassicHeader")] public TextMeshProUGUI _ClassicHeader;
    [Inject(Id = "ClassicWinHeader")] public TextMeshProUGUI _ClassicWinHeader;
    [Inject(Id = "ClassicPlayHeader")] public TextMeshProUGUI _ClassicPlayHeader;
    [Inject(Id = "ClassicSpecialHeader")] public TextMeshProUGUI _ClassicSpecialHeader;

    /// <summary>
    /// The classic body labels list ClassicPlay3 after ClassicSpecial1, and the quick group repeats
    /// that same order.
    /// </summary>
    [Inject(Id = "ClassicWin1")] public TextMeshProUGUI _ClassicWin1;
    [Inject(Id = "ClassicWin2Small")] public TextMeshProUGUI _ClassicWin2Small;
    [Inject(Id = "ClassicPlay1")] public TextMeshProUGUI _ClassicPlay1;
    [Inject(Id = "ClassicPlay2")] public TextMeshProUGUI _ClassicPlay2;
    [Inject(Id = "ClassicSpecial1")] public TextMeshProUGUI _ClassicSpecial1;
    [Inject(Id = "ClassicPlay3")] public TextMeshProUGUI _ClassicPlay3;



    [Inject(Id = "QuickHeader")] public TextMeshProUGUI _QuickHeader;
    [Inject(Id = "QuickWinHeader")] public TextMeshProUGUI _QuickWinHeader;
    [Inject(Id = "QuickPlayHeader")] public TextMeshProUGUI _QuickPlayHeader;
    [Inject(Id = "QuickSpecialHeader")] public TextMeshProUGUI _QuickSpecialHeader;

    [Inject(Id = "QuickWin1")] public TextMeshProUGUI _QuickWin1;
    [Inject(Id = "QuickWin2Small")] public TextMeshProUGUI _QuickWin2Small;
    [Inject(Id = "QuickPlay1")] public TextMeshProUGUI _QuickPlay1;
    [Inject(Id = "QuickPlay2")] public TextMeshProUGUI _QuickPlay2;
    [Inject(Id = "QuickSpecial1")] public TextMeshProUGUI _QuickSpecial1;
    [Inject(Id = "QuickPlay3")] public TextMeshProUGUI _QuickPlay3;



    /// <summary>
    /// Despite its name, _OkGotItButton is a TextMeshProUGUI bound under "GotItText", so it holds
    /// the label rather than a Button.
    /// </summary>
    [Inject(Id = "GotItText")] public TextMeshProUGUI _OkGotItButton;
}
