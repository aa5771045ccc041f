// The board's turn timer (EE), base of the analog and digital timers: shows the time left, moves to the active player, takes the player's colour.
using UnityEngine;

namespace EE
{
    public abstract class ExperienceEngineTimer : MonoBehaviour
    {
        [SerializeField]
        protected float warningThreshold = 0.25f;

        [SerializeField]
        protected bool useWarningColor = true;

        [SerializeField]
        protected Color warningColor = new Color(1, 0, 0);

        [SerializeField]
        private ElementPosition[] positionPerPlayer = new ElementPosition[4];

        protected virtual void Awake()
        {
            // the timer prefab animates its fade in and out
            if (GetComponentInChildren<Animator>(true) == null)
            {
                gameObject.AddComponent<Animator>();
            }
        }

        public abstract void UpdateTime(int remainingTime, int totalTime);

        public virtual void UpdatePlayerColor(Color color)
        {
            foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>(true))
            {
                spriteRenderer.color = color;
            }
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide(bool isInstant)
        {
            gameObject.SetActive(false);
        }

        public void MoveToPlayer(int playerIndex, bool isHotSeatMode)
        {
            if (playerIndex < 0 || playerIndex >= positionPerPlayer.Length)
            {
                return;
            }

            Transform positionTransform = isHotSeatMode ? positionPerPlayer[playerIndex].hotSeatTransform : positionPerPlayer[playerIndex].transform;
            if (positionTransform != null)
            {
                transform.position = positionTransform.position;
                transform.localRotation = positionTransform.localRotation;
            }
        }
    }
}
