// A player's emoji panel on the board (EE): its buttons play an emoji for that player; the board listens to PlayEmojiEvent.
using UnityEngine;

namespace EE
{
    [RequireComponent(typeof(ExperienceEnginePlayerElement))]
    public class ExperienceEngineEmojiUI : MonoBehaviour
    {
        public delegate void PlayEmojiCallback(EmojiState state);
        public event PlayEmojiCallback PlayEmojiEvent;

        [SerializeField]
        private Vector3 hotSeatRotation;

        private Vector3 normalRotation;

        private void Awake()
        {
            normalRotation = transform.localEulerAngles;
        }

        /// <summary>
        /// Handler of the emoji buttons (the button passes the EmojiState as an int)
        /// </summary>
        public void PlayEmoji(int emoji)
        {
            if (PlayEmojiEvent != null)
            {
                PlayEmojiEvent((EmojiState)emoji);
            }
        }

        public int GetPlayer()
        {
            return GetComponent<ExperienceEnginePlayerElement>().GetPlayer();
        }

        public void SetHotseatMode(bool isHotSeatMode)
        {
            transform.localEulerAngles = isHotSeatMode ? hotSeatRotation : normalRotation;
        }

        public void ResetPlayEmojiEvent()
        {
            PlayEmojiEvent = null;
        }
    }
}
