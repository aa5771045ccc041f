// The emoji shown over a player's picture (EE): plays for a while, then ends and tells the player UI.
using System.Collections;
using UnityEngine;

namespace EE
{
    public class ExperienceEngineEmoji : MonoBehaviour
    {
        public delegate void GenericCallback();
        public event GenericCallback EndOfEmoji;

        [SerializeField]
        private float emojiDuration = 2f;

        private Animator animator;
        private bool isPlaying = false;
        private Coroutine playRoutine;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        private IEnumerator Play()
        {
            yield return new WaitForSeconds(emojiDuration);

            isPlaying = false;
            playRoutine = null;
            Hide();

            if (EndOfEmoji != null)
            {
                EndOfEmoji();
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            if (playRoutine != null)
            {
                StopCoroutine(playRoutine);
                playRoutine = null;
            }
            isPlaying = false;
            gameObject.SetActive(false);
        }

        public bool IsPlaying()
        {
            return isPlaying;
        }

        public void SetEmojiState(EmojiState state)
        {
            if (animator != null)
            {
                animator.SetInteger("emoji", (int)state);
            }

            if (gameObject.activeInHierarchy)
            {
                isPlaying = true;
                playRoutine = StartCoroutine(Play());
            }
        }

        public void ResetAnimator()
        {
            if (animator != null)
            {
                animator.Rebind();
            }
        }
    }
}
