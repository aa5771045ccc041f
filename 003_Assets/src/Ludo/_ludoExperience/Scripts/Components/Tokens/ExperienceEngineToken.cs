/*
 * Controls one player token on the board. It moves the token along waypoints frame by frame,
 * switches which 2D collider is live, restacks render orders when tokens share a cell, and reports
 * clicks. MoveToCell, MoveAlongPath and MoveToCorner hand a path to InitMoveTowards. Update steps
 * toward each waypoint, and StopMoveTowards advances to the next one until the path ends. At that
 * point the one-shot EndOfMovementEvent fires with the multi-token cell and both are cleared.
 * SetCanInteractState and SetAvailableMoves prepare a click, and OnMouseDown forwards player,
 * zero-based token index and move to the selection callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using static LPUnidux;
using EE.AudioSystem;

using forRebuild;

namespace EE
{
    [RequireComponent(typeof(ExperienceEnginePlayerElement))]
    public class ExperienceEngineToken : MonoBehaviour
    {
        /// <summary>
        /// Stationary is the click target while waiting to be picked, Moving is used while
        /// travelling so cells can detect the token, and None turns both colliders off.
        /// </summary>
        private enum ColliderState
        {
            Stationary,
            Moving,
            None
        }

        public delegate void EndOfMovementCallback(ExperienceEngineCell targetCell);
        /// <summary>
        /// Subscribers are removed after each completed move, so anything waiting for the end of a
        /// move must subscribe again before every move.
        /// </summary>
        public event EndOfMovementCallback EndOfMovementEvent;

        /// <summary>
        /// Example: moveSpeed 5.5 becomes 550 world units per second at an aspect scale of 1.
        /// </summary>
        private const int SpeedMultiplier = 100;
        /// <summary>
        /// Per-slot step in ApplyMultiToken's render order. Each cell offset adds a further 100 on
        /// top of it.
        /// </summary>
        private const int SortingOrderDistPerPlayer = 14;
        private const int SortingOrderDistPerCell = 100;
        private const string ActiveSortingLayer = "EE-Tokens-Active";

        /// <summary>
        /// One-based id, kept at 1 or more by OnValidate and SetTokenID. AvailableMovesCallback
        /// subtracts one to get the option index.
        /// </summary>
        [SerializeField]
        protected int tokenId = 1;

        [SerializeField]
        private float moveSpeed = 5.5f;

        [SerializeField]
        private float cutTokenSpeed = 11f;

        [SerializeField]
        private Collider2D stationaryCollider;

        [SerializeField]
        private Collider2D movingCollider;

        [SerializeField]
        private Transform cornerPosition;

        protected ExperienceEnginePlayerElement playerElementComponent;
        protected Animator animator;

        private Collider2D colliderComponent;

        private Renderer[] renderersBySortOrder;
        private int minSortOrder;
        private int maxSortOrder;

        private Quaternion defaultRotation;
        private Vector3 defaultScale;

        /// <summary>
        /// Maps each index in renderersBySortOrder to that renderer's starting sorting layer, so
        /// SetSortingLayer can restore it.
        /// </summary>
        private Dictionary<int, string> sortingLayerPerRenderer = new Dictionary<int, string>();

        /// <summary>
        /// Relative board position. It is set to the destination as soon as a move starts and reset
        /// to 0 by ResetToCorner.
        /// </summary>
        protected int currentPosition = 0;
        private int pathIndex = 0;

        private Vector3 moveTarget;
        private Vector3[] pathToFollow;

        private float currentSpeed;

        private bool canClick = false;
        private bool moving = false;
        /// <summary>
        /// True only when the safe effect was shown for a single token. Multi-token safety leaves
        /// it false so ResetMultiToken can clear that effect.
        /// </summary>
        private bool isCellSafe = false;
        private bool cellHasGem = false;

        /// <summary>
        /// A click acts only when this holds exactly one move.
        /// </summary>
        private int[] availableMoves;

        private Action<int, int, int> tokenSelectionCallback = null;

        /// <summary>
        /// Handed to the end-of-move subscribers, then cleared.
        /// </summary>
        private ExperienceEngineCell multiTokenCell;

        protected virtual void Awake()
        {
            playerElementComponent = gameObject.GetComponent<ExperienceEnginePlayerElement>();
            animator = gameObject.GetComponent<Animator>();
            // Prefers the stationary collider and falls back to the moving one. SetColliderState
            // replaces it later.
            colliderComponent = stationaryCollider ?? movingCollider;

            defaultRotation = transform.rotation;
            defaultScale = transform.localScale;

            if (playerElementComponent == null)
            {
                string exceptionMessage = string.Format("[ERROR] [EE] :: {0} does not have an {1} component attached. {2} component requires an {1} component.",
                    gameObject.name, nameof(ExperienceEnginePlayerElement), nameof(ExperienceEngineToken));

                Debug.LogError(exceptionMessage, this);
            }

            if (animator == null)
            {
                string exceptionMessage = string.Format("[ERROR] [EE] :: {0} does not have an {1} component attached. {2} component requires an {1} component.",
                    gameObject.name, nameof(Animator), nameof(ExperienceEngineToken));

                Debug.LogError(exceptionMessage, this);
            }

            if (cornerPosition == null)
            {
                string exceptionMessage = string.Format("[ERROR] [EE] :: {0} does not have a corner position set.", gameObject.name);

                Debug.LogError(exceptionMessage, this);
            }

            if(colliderComponent == null)
            {
                string exceptionMessage = string.Format("[ERROR] [EE] :: {0} does not have a stationary and moving Collider2D attached . {1} requires at least one Collider2D component to be assigned",
                    gameObject.name, nameof(ExperienceEngineToken));

                Debug.LogError(exceptionMessage, this);
            }
                      
            // Needs at least one Renderer in the hierarchy, because First and Last throw on an
            // empty sequence.
            InitRenderingOrderData();

            animator.SetFloat("moveSpeed", moveSpeed);

            // Both colliders start off. SetAvailableMoves or a move enables one.
            SetColliderState(ColliderState.None);
        }

        private void OnValidate()
        {
            tokenId = tokenId < 1? 1 : tokenId;
        }

        /// <summary>
        /// Acts only when the token is clickable, has moves, no overlay is open and exactly one
        /// move exists. It then disables the colliders so a second click cannot select again.
        /// </summary>
        private void OnMouseDown()
        {
            if (canClick && availableMoves != null && !GlobalOverlayHandler.IsAnyOverlayActive())
            {
                if (availableMoves.Length == 1)
                {
                    AvailableMovesCallback(availableMoves[0]);

                    SetColliderState(ColliderState.None);
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }
        }

        private void Update()
        {
            if (moving)
            {
                // Example: 5.5 × 100 × scale 1 = 550 units per second, about 9.2 units per frame
                // at 60 fps. Corner moves use cutTokenSpeed (11), which doubles this.
                float speed = currentSpeed * SpeedMultiplier * ExperienceEngineAspectRatioHandler.GetAspectRatioScale();

                transform.position = Vector3.MoveTowards(transform.position, moveTarget, speed * Time.deltaTime);

                // MoveTowards never overshoots, so the token lands on the waypoint and the 0.1
                // tolerance ends that leg.
                if (Vector3.Distance(transform.position, moveTarget) <= 0.1f)
                {
                    StopMoveTowards();
                }
            }
        }

        private void AvailableMovesCallback(int move)
        {
            int player = GetPlayer();
            // Token id 1 becomes option index 0.
            int optionIndex = tokenId - 1;

            // SetTokenSelectionCallback must have been called before the first click reaches here.
            tokenSelectionCallback(player, optionIndex, move);
        }

        protected void InitMoveTowards(Vector3[] path, int relativeTokenPosition, bool isMovingToCorner)
        {
            // The path must hold at least one point, since its first element is read right away.
            animator.SetBool("isMoving", true);

            SetColliderState(ColliderState.Moving);
                        
            pathToFollow = path;
            pathIndex = 0;

            StartMoveTowards(pathToFollow[pathIndex]);

            // Recorded at the start, so GetRelativePosition reports the destination while the
            // token is still travelling.
            currentPosition = relativeTokenPosition;
            currentSpeed = moveSpeed;

            if (isMovingToCorner)
            {
                currentSpeed = cutTokenSpeed;
            }
        }

        private void StartMoveTowards(Vector3 targetPos)
        {
            moveTarget = targetPos;
            moving = true;

            // Each waypoint undoes any rotation and scale applied by ApplyMultiToken.
            ResetRotationAndScale();
        }

        private void StopMoveTowards()
        {
            moving = false;

            if (pathToFollow != null)
            {
                pathIndex++;
                bool pathCompleted = pathIndex >= pathToFollow.Length;

                if (!pathCompleted)
                {
                    StartMoveTowards(pathToFollow[pathIndex]);
                }
                else
                {
                    // The path is cleared before subscribers run. The animator flag and colliders
                    // are reset only after them.
                    ResetPath();

                    RaiseMovementEvent();
                }
            }
            else
            {
                RaiseMovementEvent();
            }
        }

        protected virtual void ResetPath()
        {
            pathIndex = 0;
            pathToFollow = null;
        }

        private void ResetRotationAndScale()
        {
            transform.rotation = defaultRotation;
            transform.localScale = defaultScale;
        }

        /// <summary>
        /// Call this after InitMoveTowards, so the collider handed to each cell is the moving one.
        /// Outside SHORT mode each cell is also tinted as walked on: white for a token sent to its
        /// corner, the player color otherwise.
        /// </summary>
        protected void EnableCollisionWithCells(ExperienceEngineCell[] cells, bool isCutToken)
        {
            foreach (ExperienceEngineCell cell in cells)
            {
                cell.SetCollisionTarget(colliderComponent);
                if (LPStore.State.Mode.CurrentMode != ModesState.Modes.SHORT)
                {
                    var cellColor = isCutToken ? new Color(1, 1, 1) : playerElementComponent.GetPlayerColor();
                    cell.SetWalkedOnColor(cellColor);
                }
            }
        }

        private void RaiseMovementEvent()
        {
            // Clearing after the call makes each subscription fire once.
            if (EndOfMovementEvent != null)
            {
                EndOfMovementEvent(multiTokenCell);

                // reset event
                EndOfMovementEvent = null;
                multiTokenCell = null;
            }

            // Runs whether or not anyone subscribed.
            animator.SetBool("isMoving", false);

            SetColliderState(ColliderState.None);
        }

        private void InitRenderingOrderData()
        {
            // Store the initial sorting order
            renderersBySortOrder = GetComponentsInChildren<Renderer>(true)
                .OrderBy(r => r.sortingOrder)
                .ToArray();

            maxSortOrder = renderersBySortOrder.Last().sortingOrder;
            minSortOrder = renderersBySortOrder.First().sortingOrder;

            // Store the initial sorting layer
            for (int i = 0; i < renderersBySortOrder.Length; ++i)
            {
                sortingLayerPerRenderer.Add(i, renderersBySortOrder[i].sortingLayerName);
            }
        }

        private void SetColliderState(ColliderState state)
        {
            if (state == ColliderState.None)
            {
                if (stationaryCollider != null)
                    stationaryCollider.enabled = false;
                if (movingCollider != null)
                    movingCollider.enabled = false;
            }
            else
            {
                // If the collider for the requested state is unassigned, the previous one stays in
                // use. Example: Moving with no moving collider keeps the stationary one enabled,
                // and it is not disabled because it equals colliderComponent.
                Collider2D colliderToUse = state == ColliderState.Moving ? movingCollider : stationaryCollider;
                Collider2D colliderToDisable = state == ColliderState.Moving ? stationaryCollider : movingCollider;

                colliderComponent = colliderToUse ?? colliderComponent;
                colliderComponent.enabled = true;

                if (colliderToDisable != null && colliderComponent != colliderToDisable)
                {
                    colliderToDisable.enabled = false;
                }
            }
        }

        private void SetRenderingOrder(int playerOrderOffset, int cellOrderOffset, bool orderByTokenId)
        {
            // Example: 3 renderers, min 10, max 12, token 3 ordered by id. Start is 12 + 3×1 = 15.
            // Player offset 2 adds 28 and cell offset 1 adds 100, giving 143, so the renderers
            // become 144, 145 and 146.
            int startingSortOrder = (tokenId == 1 || !orderByTokenId) ? minSortOrder
                : maxSortOrder + (renderersBySortOrder.Length * (tokenId-2));

            startingSortOrder += SortingOrderDistPerPlayer * playerOrderOffset;
            startingSortOrder += SortingOrderDistPerCell * cellOrderOffset;

            for (int i = 0; i < renderersBySortOrder.Length; ++i)
            {
                // Incrementing before assigning gives the first renderer start + 1.
                startingSortOrder += 1;
                renderersBySortOrder[i].sortingOrder = startingSortOrder;
            }
        }

        private void SetSortingLayer(bool isTokenActive)
        {
            for (int i = 0; i < renderersBySortOrder.Length; ++i)
            {
                // Active tokens move every renderer to the shared active layer. Inactive ones get
                // back the layer stored for that index.
                string sortingLayerName = isTokenActive ? ActiveSortingLayer : sortingLayerPerRenderer[i];

                renderersBySortOrder[i].sortingLayerName = sortingLayerName;
            }
        }

        public virtual void MoveToCell(ExperienceEngineCell cell, bool instantMove, int relativePosition)
        {
            // An instant move snaps to the cell's own transform with no rotation and reports the
            // end of movement right away. An animated move heads to the cell's default transform
            // and registers collision with it.
            if (instantMove)
            {
                if (transform != null)
                    transform.SetPositionAndRotation(cell.transform.position, Quaternion.identity);
                else
                {
                    LudoLogger.LogNullException("ExperienceEngineToken", "MoveToCell", "transform");
                }
                currentPosition = relativePosition;

                RaiseMovementEvent();
            }
            else
            {
                if(cell != null && cell.GetDefaultTransform() != null && cell.GetDefaultTransform().transform != null)
                {
                    InitMoveTowards(new Vector3[] { cell.GetDefaultTransform().transform.position },
                        relativePosition, false);
                }
                else
                {
                    LudoLogger.LogNullException("ExperienceEngineToken", "MoveToCell", "transform");
                }

                EnableCollisionWithCells(new ExperienceEngineCell[] { cell }, false);
            }
        }

        public virtual void MoveAlongPath(ExperienceEngineCell[] cells, int finalRelativePosition)
        {
            // Each cell adds its default-transform position as a waypoint, in array order.
            Vector3[] path = cells.Select(cell => cell.GetDefaultTransform().transform.position).ToArray();

            InitMoveTowards(path, finalRelativePosition, false);
            EnableCollisionWithCells(cells, false);
        }

        public void MoveToCorner(ExperienceEngineCell[] cells,  int relativeCornerPosition)
        {
            var path = cells.Select(cell => cell.GetDefaultTransform().transform.position).ToList();
            // The corner is appended as the final waypoint. This path uses the faster cut speed
            // and the white cell tint.
            path.Add(cornerPosition.position);

            InitMoveTowards(path.ToArray(), relativeCornerPosition, true);
            EnableCollisionWithCells(cells, true);
        }

        /// <summary>
        /// Teleports without raising the end-of-movement event, and clears the safe state and flag.
        /// </summary>
        public virtual void ResetToCorner()
        {
            transform.position = cornerPosition.position;
            ResetRotationAndScale();

            currentPosition = 0;

            ShowUnsafeVFX();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Unhide()
        {
            gameObject.SetActive(true);
        }

        /// Getters ///
        public int GetPlayer()
        {
            var playerElement = gameObject.GetComponent<ExperienceEnginePlayerElement>();
            return playerElement.GetPlayer();
        }

        public int GetTokenID()
        {
            return tokenId;
        }

        public int GetRelativePosition()
        {
            return currentPosition;
        }

        public Transform GetCornerPosition()
        {
            return cornerPosition;
        }

        /// Setters ///
        public void SetPlayer(int newPlayer)
        {
            var playerElement = gameObject.GetComponent<ExperienceEnginePlayerElement>();
            playerElement.SetPlayer(newPlayer);
        }

        public void SetTokenID(int newTokenId)
        {
            tokenId = newTokenId < 1 ? 1 : newTokenId;
        }

        public void SetCornerPosition(Transform newCornerPosition)
        {
            cornerPosition = newCornerPosition;
        }

        public void SetCanInteractState(bool state, bool isLocal)
        {
            if (animator != null)
            {
                animator.SetBool("isActive", state);
                animator.SetBool("isLocal", isLocal);
            }
            else
            {
                LudoLogger.LogNullException("ExperienceEngineToken", "SetCanInteractState", "animator");
            }

            // Only an active token owned by the local player can be clicked. Enabling interaction
            // does not turn a collider on; SetAvailableMoves does.
            canClick = (state && isLocal) ? true : false;

            if(!canClick)
            {
                SetColliderState(ColliderState.None);
            }
        }

        public void SetCanInteractState(bool state, bool isLocal, ExperienceEngineCell currentCell)
        {
            SetCanInteractState(state, isLocal);

            // Also moves the renderers to or from the active sorting layer.
            SetSortingLayer(state);
        }

        public void SetTokenSelectionCallback(Action<int, int, int> cb)
        {
            tokenSelectionCallback = cb;
        }

        public void SetAvailableMoves(int[] moves)
        {
            availableMoves = moves;

            // Arms the stationary collider so OnMouseDown can receive the click.
            SetColliderState(ColliderState.Stationary);
        }

        public void ShowSafeVFX(bool multiTokenSafe = false)
        {
            animator.SetBool("isSafe", true);

            // A multi-token call shows the effect but leaves the flag false.
            isCellSafe = !multiTokenSafe;
        }

        public void ShowUnsafeVFX()
        {
            if (gameObject.activeInHierarchy)
            {
                if (animator != null)
                {
                    animator.SetBool("isSafe", false);
                }
                else
                {
                    LudoLogger.LogNullException("ExperienceEngineToken", "ShowUnsafeVFX", "animator");
                }
            }

            // The flag is cleared even when the token is inactive and the animator is skipped.
            isCellSafe = false;
        }

        public void ShowInGemCellVFX()
        {
            if (gameObject.activeInHierarchy)
            {
                animator.SetBool("isInGemCell", true);
            }

            cellHasGem = true;
        }

        public void ShowLeftGemCellVFX()
        {
            if (gameObject.activeInHierarchy)
            {
                animator.SetBool("isInGemCell", false);
            }

            cellHasGem = false;
        }

        public void SetMultiTokenEventCell(ExperienceEngineCell targetCell)
        {
            multiTokenCell = targetCell;
        }

        public void ApplyMultiToken(ExperienceEngineCell targetCell)
        {
            int player = GetPlayer();

            // Takes the pose of the slot the cell assigns to this player and token id, including
            // its scale.
            Transform multiTokenTransfrom = targetCell.GetMultiTokenTransform(player, tokenId);
            transform.SetPositionAndRotation(multiTokenTransfrom.position, multiTokenTransfrom.rotation);
            transform.localScale = multiTokenTransfrom.localScale;

            int renderPos = targetCell.GetMultiTokenRenderOrderPerPlayer(player);
            // Sorts by the player's slot in the cell and the cell's offset, stacking by token id.
            SetRenderingOrder(renderPos, targetCell.GetRenderOrderOffset(), true);

            // The multi-token safe effect is shown when the player has several tokens here, unless
            // the token is already safe for a single-token reason.
            if (targetCell.HasMultipleTokesOfSamePlayer(player) && !isCellSafe)
            {
                ShowSafeVFX(true);
            }
        }

        public void ResetMultiToken(ExperienceEngineCell targetCell, bool tempReset = false)
        {
            // A token in mid-path is not pulled back to the cell.
            if(!moving)
                transform.position =targetCell.GetDefaultTransform().transform.position;

            ResetRotationAndScale();
            SetRenderingOrder(0, targetCell.GetRenderOrderOffset(), false);

            // Clears the effect only when it came from stacking and the reset is not temporary.
            if (!isCellSafe && !tempReset)
            {
                ShowUnsafeVFX();
            }
        }
    }
}
