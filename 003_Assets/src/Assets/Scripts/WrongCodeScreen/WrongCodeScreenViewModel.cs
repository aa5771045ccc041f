/*
 * Holds the exit button, header and button text for the wrong-code popup, filled by Zenject
 * identifier-matched field injection.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class WrongCodeScreenViewModel : MonoBehaviour
{
    #region Values

    [Zenject.Inject(Id = "exitToLobbyWrongCode")]
    public Button _ExitToLobbyButton;
    [Zenject.Inject(Id = "PopupHeader")]
    public TextMeshProUGUI _PopupHeader;
    [Zenject.Inject(Id = "ExitButtonText")]
    public TextMeshProUGUI _ExitButtonText;

    #endregion
}
