/*
 * Drives an analog countdown graphic. UpdateTime turns remaining over total time into a 0–1
 * fraction, writes it to the fill property of the sprite's shared material, and flips the
 * animator's timing-out flag and an optional warning tint once the fraction drops to the
 * threshold. It also shrinks an optional center graphic toward a tiny scale. Awake caches the
 * animator, the sprite's starting color and the center's starting scale, which UpdateTime and
 * UpdatePlayerColor reuse, so Awake must run before any update. Show and Hide fade through
 * animator triggers, and Show keeps the timer inactive in local multiplayer and versus-computer
 * choices.
 */
using UnityEngine;

namespace EE
{
    public class ExperienceEngineTimerAnalog : ExperienceEngineTimer
    {
        [SerializeField]
        private SpriteRenderer timerSpriteRenderer;

        [SerializeField]
        private GameObject timerCenterGraphic;

        /// <summary>
        /// Scale the center graphic reaches at zero progress. It is the start point of the Lerp in
        /// UpdateTime.
        /// </summary>
        private readonly Vector3 CenterEndScale = new Vector3(0.01f, 0.01f, 0.01f);

        private Animator animator = null;

        private Color originalColor;

        private Vector3 centerDefaultScale;

        protected override void Awake()
        {
            base.Awake();

            animator = GetComponentInChildren<Animator>();

            if(animator == null)
            {
                Debug.LogError("[ERROR] [EE] :: Timer Analog component requires an Animator component in any element of its hierarchy");
            }

            if(timerSpriteRenderer == null)
            {
                Debug.LogError("[ERROR] [EE] :: Timer Analog component requires an SpriteRenderer component to be assigned");
            }

            originalColor = timerSpriteRenderer.color;

            if(timerCenterGraphic != null)
                centerDefaultScale = timerCenterGraphic.transform.localScale;
        }

        public override void UpdateTime(int remainingTime, int totalTime)
        {
            // Example: 3 of 10 seconds left gives 0.3. A full timer gives 1 and an expired one
            // gives 0.
            float progress = (float)remainingTime / totalTime;

            if (timerSpriteRenderer != null && timerSpriteRenderer.sharedMaterial != null)
            {
                // Writing to sharedMaterial changes the material asset itself, so every renderer
                // sharing that material shows the same fill.
                timerSpriteRenderer.sharedMaterial.SetFloat("_Fill", progress);
            }
            else
            {
                LudoLogger.LogNullException("ExperienceEngineTimerAnalog", "UpdateTime", "sharedMaterial");
            }

            // warningThreshold is compared as a fraction, not as seconds. With a threshold of
            // 0.25, 2 of 10 seconds (0.2) enters the warning branch and 3 of 10 (0.3) leaves it.
            if (progress <= warningThreshold)
            {
                animator.SetBool("isTimingOut", true);

                if(useWarningColor)
                {
                    timerSpriteRenderer.color = warningColor;
                }
            }
            else
            {
                animator.SetBool("isTimingOut", false);

                if (useWarningColor)
                {
                    timerSpriteRenderer.color = originalColor;
                }
            }

            if (timerCenterGraphic != null)
                timerCenterGraphic.transform.localScale = Vector3.Lerp(CenterEndScale, centerDefaultScale, progress);
        }

        public override void UpdatePlayerColor(Color color)
        {
            Color normalizedPlayerColor = color;
            // Keeps the sprite's original alpha so a player color cannot change the timer's
            // transparency.
            normalizedPlayerColor.a = originalColor.a;

            base.UpdatePlayerColor(normalizedPlayerColor);
        }

        public override void Show()
        {
            // In these two modes the timer is switched off outright instead of fading in.
            if(LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.LOCAL_MULTIPLAYER || LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.VS_COMPUTER)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
                // Clearing the opposite trigger first stops a still-pending FadeOut from firing
                // after the FadeIn.
                animator.ResetTrigger("FadeOut");
                animator.SetTrigger("FadeIn");
            }
        }

        public override void Hide(bool isInstant)
        {
            // The animated fade is used only when the object is active in the hierarchy and an
            // instant hide was not requested. In every other case the object is deactivated at
            // once.
            if(!isInstant && gameObject.activeInHierarchy)
            {
                animator.ResetTrigger("FadeIn");
                animator.SetTrigger("FadeOut");
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
