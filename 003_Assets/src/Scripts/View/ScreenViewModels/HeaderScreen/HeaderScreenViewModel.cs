/*
 * Supplies the header's back and sound buttons, injected by Zenject under their Ids.
 */
using UnityEngine.UI;
using Zenject;
using UnityEngine;

public class HeaderScreenViewModel : MonoBehaviour
{
    [Inject(Id = "HeaderBackButton")]
    public Button _BackButton;
    [Inject(Id = "HeaderSoundButton")]
    public Button _SoundButton;
}
