/*
 * Fills a toast with a player's avatar and message, then hides its GameObject one second after
 * ShowToast. SetInfo takes the avatar texture from AudioChatManager's shared image array by server
 * player ID and falls back to the default avatar's sprite when that slot is empty. ShowToast
 * cancels any pending hide before scheduling a new one, so repeated calls push the hide back.
 */
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class AudioChatToastDisplayer : MonoBehaviour
{
    [SerializeField]
    Image PlayerIconRenderer;

    [SerializeField]
    TextMeshProUGUI message;

    [SerializeField]
    private Image DefaultAvatar;

    private float largeScale = 50f;
    private float smallScale = 0.5f;
    private IDisposable _toastDisposable = Disposable.Empty;

    /// <param name="ServerplayerId"></param>
    /// <param name="msg"></param>
    public void SetInfo(int ServerplayerId, string msg)
    {
        Texture2D texture = AudioChatManager.GetPlayerImages(ServerplayerId);
        if (texture != null)
        {
            // The pivot (1,1) anchors the new sprite at its top-right corner.
            PlayerIconRenderer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(1, 1));
        }
        else
        {
            PlayerIconRenderer.sprite = DefaultAvatar.sprite;
        }

        message.text = msg;
    }

    public void ShowToast()
    {
        _toastDisposable.Dispose();
        _toastDisposable = Observable.Timer(TimeSpan.FromSeconds(1))
            .Do(_ =>
            {
                if (gameObject != null)
                {
                    gameObject.SetActive(false);
                }
            })
            .Subscribe();
    }
}
