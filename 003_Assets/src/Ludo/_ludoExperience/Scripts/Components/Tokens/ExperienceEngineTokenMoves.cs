/*
 * Pops up a row of move-choice graphics above the token and reports the chosen number.
 * ShowAvailableMoves builds one parent holding a background and one graphic per move, shifts the
 * group back inside the camera view, and accepts input after 0.2 seconds. Further calls are
 * ignored while the popup exists. Update raycasts each left click: a move graphic yields its move
 * and clears the popup, the token or background keeps it open, and anything else clears it.
 */
using EE.AudioSystem;
using System;
using System.Collections;
using UnityEngine;

namespace EE
{
    [RequireComponent(typeof(ExperienceEngineToken))]
    public class ExperienceEngineTokenMoves : MonoBehaviour
    {
        [SerializeField]
        private GameObject backgroundGraphic;

        /// <summary>
        /// Indexed by move count minus two: 2 moves use element 0 and 3 moves use element 1. Fewer
        /// than two moves is outside this range.
        /// </summary>
        [SerializeField]
        private Vector3[] bgScalePerMoveCount = new Vector3[2];

        [SerializeField]
        private Vector3 bgDistanceFromToken = new Vector3(0, 55.3f, 0);

        [SerializeField]
        private float distancePerMoveGraphic = 53.5f;

        /// <summary>
        /// Indexed by move value minus one, covering moves 1 to 6.
        /// </summary>
        [SerializeField]
        private GameObject[] movesGraphics = new GameObject[6];

        private GameObject availableMovesParentGO = null;
        private GameObject backgroundGameObject;
        private GameObject[] activeMovesGameObjects;

        private bool canInteract = false;

        private Action<int> moveSelectionCallback = null;

        private void Update()
        {
            if (Input.GetMouseButtonDown(0) && availableMovesParentGO != null && canInteract)
            {
                var raycastPos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // A zero-direction raycast returns the 2D collider under the click point.
                RaycastHit2D hit = Physics2D.Raycast(raycastPos, Vector2.zero);
                
                if (hit.transform != null)
                {
                    bool didHitSomething = false;
                    for (int i = 0; i < activeMovesGameObjects.Length; ++i)
                    {
                        if (hit.transform == activeMovesGameObjects[i].transform)
                        {
                            didHitSomething = true;
                            // InitMoves named each graphic after its move number, so parsing the
                            // name recovers the move.
                            int selectedMove = int.Parse(hit.transform.name);
                            moveSelectionCallback(selectedMove);

                            Clear();
                        }
                    }

                    // Clicks on the token itself or on the background leave the popup open.
                    if (hit.transform == transform || hit.transform == backgroundGameObject.transform)
                        didHitSomething = true;

                    if (!didHitSomething)
                        Clear();
                }
                else
                {
                    Clear();
                }
            }
        }

        private void InitBackground(int[] availableMoves)
        {
            backgroundGameObject = Instantiate(backgroundGraphic, bgDistanceFromToken + gameObject.transform.position,
                Quaternion.identity);

            // Pushes the background 5 units further along world z than the move graphics.
            backgroundGameObject.transform.Translate(0, 0, 5, Space.World);
            backgroundGameObject.transform.localScale = bgScalePerMoveCount[availableMoves.Length - 2];

            backgroundGameObject.transform.SetParent(availableMovesParentGO.transform);
        }

        private void InitMoves(int[] availableMoves)
        {
            activeMovesGameObjects = new GameObject[availableMoves.Length];

            // The flag is true for an odd count. Odd counts sit centered on the middle graphic,
            // and even counts shift half a step left.
            bool isEvenNum = availableMoves.Length % 2 != 0;
            // Example: 3 moves give ceil(1.5) − 1 = 1; 2 moves give ceil(1) − 1 = 0.
            int midIndex = (int)(Mathf.Ceil((float)availableMoves.Length / 2) - 1);

            for (int i = 0; i < availableMoves.Length; ++i)
            {
                var move = availableMoves[i];

                float newMultiplier = 0;

                if (i != midIndex)
                {
                    var difference = i - midIndex;
                    newMultiplier = distancePerMoveGraphic * difference;
                }

                // Example with spacing 53.5: 3 moves sit at −53.5, 0 and 53.5. 2 moves sit at
                // −26.75 and 26.75, symmetric around the token.
                newMultiplier = isEvenNum ? newMultiplier : newMultiplier - (distancePerMoveGraphic / 2);

                var distanceFromBG = new Vector3(newMultiplier, bgDistanceFromToken.y, 0);

                activeMovesGameObjects[i] = Instantiate(movesGraphics[move - 1], distanceFromBG + gameObject.transform.position,
                    Quaternion.identity);
                activeMovesGameObjects[i].name = move.ToString();

                activeMovesGameObjects[i].transform.SetParent(availableMovesParentGO.transform);
            }
        }

        private void AdjustToCamera()
        {
            // The background prefab must carry a Collider2D, whose bounds are compared with the
            // camera edges.
            var boundsGO = backgroundGameObject.GetComponent<Collider2D>();

            Vector3 minBoundsWorldspace = boundsGO.bounds.min;
            Vector3 maxBoundsWorldspace = boundsGO.bounds.max;

            Vector3 cameraMinEdgeWorldspace = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));
            Vector3 cameraMaxEdgeWorldspace = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));

            float xOffset = GetOffsetFromViewport(minBoundsWorldspace.x, maxBoundsWorldspace.x, cameraMinEdgeWorldspace.x, cameraMaxEdgeWorldspace.x);
            float yOffset = GetOffsetFromViewport(minBoundsWorldspace.y, maxBoundsWorldspace.y, cameraMinEdgeWorldspace.y, cameraMaxEdgeWorldspace.y);

            if(xOffset != 0 || yOffset != 0)
            {
                // The whole group moves together, so background and graphics stay aligned.
                availableMovesParentGO.transform.Translate(xOffset, yOffset, 0, Space.World);
            }
        }

        /// <summary>
        /// Example: bounds −12 to −2 against edges −10 to 10 return +2, pushing right. The left
        /// edge is checked first, so a group wider than the view is only fixed on that side.
        /// </summary>
        private float GetOffsetFromViewport(float pointMin, float pointMax, float minEdge, float maxEdge)
        {
            float outOffset = 0;
            
            if (pointMin < minEdge)
            {
                outOffset = (minEdge - pointMin);
            }
            else if (pointMax > maxEdge)
            {
                outOffset = (maxEdge - pointMax);
            }

            return outOffset;
        }

        public void ShowAvailableMoves(int[] availableMoves)
        {
            if (availableMovesParentGO != null)
            {
                return;
            }

            availableMovesParentGO = new GameObject("Available Moves");
            availableMovesParentGO.transform.position = transform.position;
            availableMovesParentGO.transform.SetParent(gameObject.transform);

            InitBackground(availableMoves);
            InitMoves(availableMoves);
            AdjustToCamera();

            StartCoroutine(EnableMovesInteraction());
        }

        private IEnumerator EnableMovesInteraction()
        {
            yield return new WaitForSeconds(0.2f);
            canInteract = true;
        }

        public void Clear()
        {
            // The field is not reset. Once destroyed, Unity's equality reports it as null, which
            // lets ShowAvailableMoves build a new popup.
            Destroy(availableMovesParentGO);
            canInteract = false;
        }

        public void SetCallback(Action<int> callback)
        {
            moveSelectionCallback = callback;
        }
    }
}
