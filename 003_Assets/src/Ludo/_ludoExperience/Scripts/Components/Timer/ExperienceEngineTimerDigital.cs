/*
 * Shows the countdown as whole seconds in a child TextMeshPro. The text switches to the warning
 * color once the remaining fraction reaches the threshold and goes back to the color captured in
 * Awake above it. Every update that reaches zero or less spawns the warning effect as a child of
 * the timer.
 */
using TMPro;
using UnityEngine;

namespace EE
{
    public class ExperienceEngineTimerDigital : ExperienceEngineTimer
    {
        [SerializeField]
        private GameObject warningVFX;

        private TextMeshPro textComponent;

        private Color initialTextColor;

        protected override void Awake()
        {
            base.Awake();
            
            textComponent = GetComponentInChildren<TextMeshPro>();  

            if (textComponent == null)
            {
                Debug.LogError("[ERROR] [EE] :: Timer component requires a TextMeshPro component to be present in any GameObject of its hierarchy");
            }

            // Captured once so later updates can restore the text color after a warning.
            initialTextColor = textComponent.color;
        }

        private void Reset()
        {

        }

        public override void UpdateTime(int remainingTime, int totalTime)
        {
            textComponent.SetText(remainingTime.ToString());

            // Example: 5 of 20 seconds gives 0.25, which triggers the warning at a threshold of
            // 0.25.
            float progress = (float)remainingTime / totalTime;;

            if (progress <= warningThreshold)
            {
                if(useWarningColor)
                {
                    textComponent.color = warningColor;
                }
            }
            else
            {
                if (useWarningColor)
                {
                    textComponent.color = initialTextColor;
                }
            }

            // This runs on each call with zero or negative time, so repeated calls at zero spawn
            // one more effect each time.
            if (remainingTime <= 0 && warningVFX != null)
            {
                GameObject vfx = Instantiate(warningVFX, transform.position, transform.rotation);
                vfx.transform.SetParent(transform);
            }
        }
    }
}
