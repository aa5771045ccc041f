using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player's card on the rematch scene: name, score, picture, mic, winner effect,
/// and a speech bubble that shows the player's rematch state.
/// </summary>
public class EachRematchPlayerPrefabScript : MonoBehaviour, IRematchParticipant<RematchStatesForPlayer>
{
    [SerializeField] private TextMeshProUGUI _NameText;
    [SerializeField] private TextMeshProUGUI _ScoreText;
    [SerializeField] private TextMeshProUGUI _WinnerText;
    [SerializeField] private TextMeshProUGUI _SpeechBubbleText;
    [SerializeField] private Image _ProfileImage;
    [SerializeField] private GameObject _MicOn;
    [SerializeField] private GameObject _MicOff;
    [SerializeField] private GameObject _WinnerVFX;
    [SerializeField] private GameObject _SpeechBubble;

    public Animator _SpeechBubbleAnimator;

    private int _Id = -1;
    private RematchStatesForPlayer _State = RematchStatesForPlayer.REMATCH_NONE;
    private Dictionary<RematchStatesForPlayer, string> _BubbleTexts = new Dictionary<RematchStatesForPlayer, string>();

    public void SetId(int id)
    {
        _Id = id;
    }

    public void SetData(RematchUserInfo info)
    {
        _NameText.text = info.Name;
        _ScoreText.text = info.score;
        _ScoreText.gameObject.SetActive(!string.IsNullOrEmpty(info.score));
        if (info.ProfilePic != null)
        {
            _ProfileImage.sprite = info.ProfilePic;
        }
    }

    public void Localize(RLocalizationManager localizationManager, string languageKey)
    {
        Dictionary<string, string> vocab = localizationManager.GetlangMap()["lang_eng"];
        System.Func<string, string> convert = localizationManager.GetActionMap()[languageKey];
        _WinnerText.text = convert(LocalizationManager.Translate(vocab[ConfigCOMALocalisationKeys.REMATCH_WINNER]));
        _BubbleTexts[RematchStatesForPlayer.REMATCH_REQUESTED] = convert(LocalizationManager.Translate(vocab[ConfigCOMALocalisationKeys.REMATCH_MAIN_BUTTON]));
        _BubbleTexts[RematchStatesForPlayer.REMATCH_WAITING] = convert(LocalizationManager.Translate(vocab[ConfigCOMALocalisationKeys.REMATCH_REQUEST_SENT]));
        _BubbleTexts[RematchStatesForPlayer.REMATCH_REJECTED] = convert(LocalizationManager.Translate(vocab[ConfigCOMALocalisationKeys.REMATCH_REJECTED]));
        ShowBubble(_State);
    }

    public void SetMicStatus(bool isUnmuted, bool isTimedOut)
    {
        _MicOn.SetActive(isUnmuted && !isTimedOut);
        _MicOff.SetActive(!isUnmuted && !isTimedOut);
    }

    public void SetWinnerVFX(bool isWinner)
    {
        _WinnerVFX.SetActive(isWinner);
        _WinnerText.gameObject.SetActive(isWinner);
    }

    public void UpdateState(int id, RematchStatesForPlayer state)
    {
        if (id != _Id || state == _State)
        {
            return;
        }
        _State = state;
        ShowBubble(state);
    }

    public void Dispose()
    {
        _WinnerVFX.SetActive(false);
        _SpeechBubble.SetActive(false);
        _State = RematchStatesForPlayer.REMATCH_NONE;
    }

    private void ShowBubble(RematchStatesForPlayer state)
    {
        string text;
        if (!_BubbleTexts.TryGetValue(state, out text))
        {
            _SpeechBubble.SetActive(false);
            return;
        }
        _SpeechBubbleText.text = text;
        _SpeechBubble.SetActive(true);
        _SpeechBubbleAnimator.SetTrigger(state.ToString());
    }
}
