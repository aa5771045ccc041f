// The free-hit wheel of the Cricket board (EE): shown to the local player, who taps it to spin; when the wheel stops it reports to the board.
using System.Collections;
using UnityEngine;

namespace EE
{
    public class ExperienceEngineFreeHitMiniGame : MonoBehaviour
    {
        public delegate void EndOfMiniGameCallback(int playerNumber, int result);
        public event EndOfMiniGameCallback EndOfMiniGameEvent;

        // the wheel leaves the runs to the game's own draw, as for a computer player
        private const int GameDrawsTheResult = -1;

        [SerializeField]
        private GameObject freeHitResultVFX;

        [SerializeField]
        private Transform freeHitResultVfxPosition;

        [SerializeField]
        private ElementPosition[] positionPerPlayer = new ElementPosition[4];

        [SerializeField]
        private float spinDuration = 2f;

        [SerializeField]
        private float outroDuration = 0.5f;

        private Animator animator;
        private int currentPlayerNumber;
        private bool canSpin = false;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        /// <summary>
        /// The local player's tap on the wheel
        /// </summary>
        private void OnMouseDown()
        {
            if (!canSpin || GlobalOverlayHandler.IsAnyOverlayActive())
            {
                return;
            }

            canSpin = false;
            StartCoroutine(Spin());
        }

        private IEnumerator Spin()
        {
            if (animator != null)
            {
                animator.SetTrigger("Spin");
            }

            yield return new WaitForSeconds(spinDuration);

            if (EndOfMiniGameEvent != null)
            {
                EndOfMiniGameEvent(currentPlayerNumber, GameDrawsTheResult);
                EndOfMiniGameEvent = null;
            }
        }

        private IEnumerator Outro()
        {
            if (animator != null)
            {
                animator.SetTrigger("PlayOutro");
            }

            yield return new WaitForSeconds(outroDuration);

            Hide();
        }

        public void Hide()
        {
            canSpin = false;
            gameObject.SetActive(false);
        }

        public GameObject GetFreeHitResultVFX()
        {
            return freeHitResultVFX;
        }

        public Transform GetFreeHitResultVfxPosition()
        {
            return freeHitResultVfxPosition;
        }

        public void ShowForPlayer(int playerNumber, int playerId, bool isHotSeatMode)
        {
            currentPlayerNumber = playerNumber;

            if (playerId >= 1 && playerId <= positionPerPlayer.Length)
            {
                Transform positionTransform = isHotSeatMode ? positionPerPlayer[playerId - 1].hotSeatTransform : positionPerPlayer[playerId - 1].transform;
                if (positionTransform != null)
                {
                    transform.position = positionTransform.position;
                    transform.localRotation = positionTransform.localRotation;
                }
            }

            gameObject.SetActive(true);
            canSpin = true;
        }

        public void PlayOutro()
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(Outro());
            }
        }
    }
}
