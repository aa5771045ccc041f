// The board's dice (EE): asked to roll for a player, tapped by a local player, rolls to the given result and fades out; each step ends on the frame clock.
using System;
using System.Collections;
using UnityEngine;

namespace EE
{
    public class ExperienceEngineDice : MonoBehaviour
    {
        public delegate void GenericCallback();
        public event GenericCallback FadeOutEvent;
        public event GenericCallback EndOfFadeOutEvent;

        [SerializeField]
        private float rollDuration = 1f;

        [SerializeField]
        private float fadeOutDuration = 0.3f;

        [SerializeField]
        private Renderer diceRenderer;

        [SerializeField]
        private ElementPosition[] positionPerPlayer = new ElementPosition[4];

        private Animator animator;

        private Coroutine rollRoutine;

        private Action<int> requestRollCallback;
        private Action<int> didRollCallback;

        private int currentPlayerNumber;
        private int currentResult;
        private bool canInteract = false;
        private bool isRolling = false;
        private bool isFadingOut = false;
        private bool isHidden = true;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        /// <summary>
        /// The local player's tap on the dice
        /// </summary>
        private void OnMouseDown()
        {
            if (!canInteract || isRolling || GlobalOverlayHandler.IsAnyOverlayActive())
            {
                return;
            }

            canInteract = false;

            if (requestRollCallback != null)
            {
                requestRollCallback(currentPlayerNumber);
            }
        }

        private IEnumerator Roll(int result, int intensity)
        {
            SetAnimatorBool("isRolling", true);
            SetAnimatorInteger("intensity", intensity);

            yield return new WaitForSeconds(rollDuration);

            isRolling = false;
            currentResult = result;
            SetAnimatorBool("isRolling", false);
            SetAnimatorInteger("result", result);

            if (didRollCallback != null)
            {
                didRollCallback(currentPlayerNumber);
            }
        }

        private IEnumerator FadeOut()
        {
            SetAnimatorTrigger("FadeOut");

            if (FadeOutEvent != null)
            {
                FadeOutEvent();
            }

            yield return new WaitForSeconds(fadeOutDuration);

            isFadingOut = false;

            if (EndOfFadeOutEvent != null)
            {
                EndOfFadeOutEvent();
                EndOfFadeOutEvent = null;
            }
        }

        private void SetAnimatorBool(string parameter, bool value)
        {
            if (animator != null)
            {
                animator.SetBool(parameter, value);
            }
        }

        private void SetAnimatorInteger(string parameter, int value)
        {
            if (animator != null)
            {
                animator.SetInteger(parameter, value);
            }
        }

        private void SetAnimatorTrigger(string parameter)
        {
            if (animator != null)
            {
                animator.SetTrigger(parameter);
            }
        }

        public void SetCallbacks(Action<int> requestRoll, Action<int> didRoll)
        {
            requestRollCallback = requestRoll;
            didRollCallback = didRoll;
        }

        public void InitStyle(ExperienceEngineDiceTypeData data)
        {
            if (data != null && data.GetMaterial() != null && diceRenderer != null)
            {
                diceRenderer.material = data.GetMaterial();
            }
        }

        public void SetInteractionState(bool state)
        {
            canInteract = state;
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

        public void ResetState()
        {
            if (rollRoutine != null)
            {
                StopCoroutine(rollRoutine);
                rollRoutine = null;
            }
            isRolling = false;
            canInteract = false;
            SetAnimatorBool("isRolling", false);
            SetAnimatorInteger("result", 0);
        }

        public bool IsFadingOut()
        {
            return isFadingOut;
        }

        public void Hide()
        {
            if (isHidden || isFadingOut)
            {
                return;
            }

            isHidden = true;
            isFadingOut = true;
            canInteract = false;
            StartCoroutine(FadeOut());
        }

        public void RequestRoll(int playerNumber, bool isLocal)
        {
            currentPlayerNumber = playerNumber;
            isHidden = false;
            canInteract = isLocal;
            SetAnimatorTrigger("FadeIn");
            SetAnimatorBool("isLocal", isLocal);
        }

        public void SetRolling(bool rolling, int result, int intensity)
        {
            if (!rolling)
            {
                ResetState();
                return;
            }

            isHidden = false;
            isRolling = true;
            canInteract = false;
            rollRoutine = StartCoroutine(Roll(result, intensity));
        }
    }
}
