/*
 * Runs a three-chest pick sequence driven by an Animator. ShowForPlayer places and activates the
 * object and subscribes one-shot handlers, and the intro's end enables clicking. A click on a
 * chest sets the animator's pickedChest and locks input, ShowResult passes the gem count, and the
 * result's end hides and resets everything. State is shared through canInteract, the chest
 * colliders and the animator parameters pickedChest, numOfGems and PlayOutro. The Raise methods
 * must be called for the sequence to move from one stage to the next.
 */
using UnityEngine;

namespace EE
{
    public class ExperienceEngineChestPicker : MonoBehaviour
    {
        public delegate void GenericCallback();

        [SerializeField]
        private Collider2D chestACollider;
        [SerializeField]
        private Collider2D chestBCollider;
        [SerializeField]
        private Collider2D chestCCollider;
        private Animator animator;

        /// <summary>
        /// Gates Update: stays false until the intro-end handler turns it on, and goes false again
        /// after a pick or Hide.
        /// </summary>
        private bool canInteract = false;

        [SerializeField]
        private ElementPosition[] positionPerPlayer = new ElementPosition[4];

        public event GenericCallback EndOfIntroEvent;
        public event GenericCallback EndOfResultEvent;
        public event GenericCallback ClickedChestEvent;

        private void Awake()
        {
            animator = GetComponent<Animator>();

            if (animator == null)
            {
                string message = string.Format("{0} does not have an Animator component attached. ExperienceEngineChestPicker requires an Animator component.", this.name);
                Debug.LogError("[ERROR] [EE] :: " + message, this);
            }
        }

        private void OnDestroy()
        {
            EndOfIntroEvent = null;
        }

        private void Update()
        {
            // Only the frame the left button is pressed counts, so holding it down yields a single
            // pick.
            if (canInteract == true && Input.GetMouseButtonDown(0) == true)
            {
                HandleChestClick(Input.mousePosition);
            }
        }

        private bool IsPositionInsideCollider(Collider2D collider, Vector2 pos)
        {
            // A zero-direction raycast finds the collider containing the point. Comparing
            // transforms means a hit on any other collider, or on a disabled chest collider,
            // returns false.
            Vector2 worldPoint = Camera.main.ScreenToWorldPoint(pos);
            Transform hitTransform = Physics2D.Raycast(worldPoint, Vector2.zero).transform;

            if (hitTransform == collider.transform)
            {
                return true;
            }

            return false;
        }

        private void HandleChestClick(Vector2 mousePos)
        {
            bool clickedChestA = IsPositionInsideCollider(chestACollider, mousePos);
            bool clickedChestB = IsPositionInsideCollider(chestBCollider, mousePos);
            bool clickedChestC = IsPositionInsideCollider(chestCCollider, mousePos);

            if (clickedChestA || clickedChestB || clickedChestC)
            {
                // Chest A wins over B, and B over C, if more than one test passes. The animator
                // gets 1, 2 or 3, with 0 kept for no pick.
                int pickedChest = clickedChestA ? 1 : (clickedChestB ? 2 : 3);

                animator.SetInteger("pickedChest", pickedChest);
                // Locks input right after the first valid pick, so a second click cannot change
                // pickedChest.
                SetInteractive(false);
            }
        }

        private void ResetParameters()
        {
            // Zero means no chest picked and no gems, so the next showing starts from a clean
            // animator state.
            animator.SetInteger("pickedChest", 0);
            animator.SetInteger("numOfGems", 0);
        }

        private void SetInteractive(bool isInteractive)
        {
            chestACollider.enabled = isInteractive;
            chestBCollider.enabled = isInteractive;
            chestCCollider.enabled = isInteractive;

            canInteract = isInteractive;
        }

        /// <summary>
        /// Invokes every subscriber and then clears the list, so the handlers added by
        /// ShowForPlayer run only once per showing.
        /// </summary>
        public void RaiseEndOfIntro()
        {
            if (EndOfIntroEvent != null)
            {
                EndOfIntroEvent();
                EndOfIntroEvent = null;
            }
        }

        public void RaiseClickedChest()
        {
            if (ClickedChestEvent != null)
            {
                ClickedChestEvent();
                ClickedChestEvent = null;
            }
        }

        public void RaiseEndOfResult()
        {
            if (EndOfResultEvent != null)
            {
                EndOfResultEvent();
                EndOfResultEvent = null;
            }
        }

        public void Hide()
        {
            SetInteractive(false);
            ResetParameters();

            this.gameObject.SetActive(false);
        }

        public void ShowForPlayer(int playerId, bool isHotSeatMode)
        {
            // Hot-seat mode uses the alternate transform. A null transform leaves the object where
            // it already is.
            Transform positionTransform = isHotSeatMode ? positionPerPlayer[playerId-1].hotSeatTransform : positionPerPlayer[playerId-1].transform;

            if (positionTransform != null)
            {
                this.transform.position = positionTransform.position;
                this.transform.localRotation = positionTransform.localRotation;
                this.transform.localScale = positionTransform.localScale;
            }

            this.gameObject.SetActive(true);

            // These subscriptions are dropped when the matching Raise method fires, so each call
            // to ShowForPlayer adds one fresh pair.
            this.EndOfIntroEvent += () => SetInteractive(true);
            this.EndOfResultEvent += () => Hide();
        }

        public void ShowResult(int result)
        {
            // Ignored while the object is hidden, so a result sent after Hide has no effect.
            if (this.gameObject.activeInHierarchy == true)
            {
                animator.SetInteger("numOfGems", result);
            }
        }

        public void PlayOutro()
        {
            if (this.gameObject.activeInHierarchy == true)
            {
                animator.SetTrigger("PlayOutro");
            }
        }
    }
}
