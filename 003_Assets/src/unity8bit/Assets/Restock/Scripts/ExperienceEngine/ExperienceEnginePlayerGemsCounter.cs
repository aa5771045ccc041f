/*
 * Shows a player's gem total as a TextMeshPro number that counts toward a new value one step at a
 * time. UpdateGems stores the target and restarts the counting coroutine, which reads the
 * displayed number as its starting point, so the text and targetGems can differ while it runs.
 * SetHotSeatMode moves the counter to one of two placement transforms. GetPlayer reads the id from
 * the required player element.
 */
using System.Collections;
using UnityEngine;
using TMPro;

namespace EE
{
    [RequireComponent(typeof(ExperienceEnginePlayerElement))]
    public class ExperienceEnginePlayerGemsCounter : MonoBehaviour
    {
        [SerializeField]
        private Transform regularTransform;
        [SerializeField]
        private Transform hotSeatTransform;

        [SerializeField]
        private TextMeshPro gemsText;

        private int targetGems = 0;

        private Coroutine gemsAnimation;

        [SerializeField]
        private float textAnimDelay = 0.05f;

        private void Awake()
        {
            if (gemsText == null)
            {
                string message = string.Format("{0} does not have a Gems Text - TextMeshPro object assigned. ExperienceEnginePlayerGemsCounter requires its Score Text property to be assigned.", this.name);
                Debug.LogError("[ERROR] [EE] :: " + message, this);
            }
        }

        private IEnumerator AnimateNumber(TextMeshPro text, int finalNumber)
        {
            if (text == null)
            {
                yield break;
            }

            // The text must hold an integer, because counting restarts from what is displayed;
            // int.Parse throws otherwise.
            int currentNum = int.Parse(text.text);

            int diff = finalNumber - currentNum;
            int absDiff = Mathf.Abs(diff);
            int summand = diff > 0 ? 1 : -1;

            // Example: text 3 and finalNumber 7 give four steps of +1, each after textAnimDelay,
            // which is 0.2 seconds at the default. Equal values make no steps.
            for (int i = 0; i < absDiff; i += 1)
            {
                yield return new WaitForSeconds(textAnimDelay);

                currentNum = currentNum + summand;
                text.text = currentNum.ToString();
            }
        }

        public int GetGems()
        {
            return targetGems;
        }

        public int GetPlayer()
        {
            return GetComponent<ExperienceEnginePlayerElement>().GetPlayer();
        }

        public void SetHotSeatMode(bool isHotSeat)
        {
            Transform positionTransform = isHotSeat ? hotSeatTransform : regularTransform;

            if (positionTransform != null)
            {
                this.transform.position = positionTransform.position;
                this.transform.localRotation = positionTransform.localRotation;
                this.transform.localScale = positionTransform.localScale;
            }
        }

        public void ResetGems()
        {
            // Only the shown text is reset; targetGems keeps its value.
            gemsText.text = 0.ToString();
        }

        public void UpdateGems(int gems)
        {
            targetGems = gems;
            if (gemsAnimation != null)
            {
                // Stopping the running count lets the new one continue from the number currently
                // shown, rather than two coroutines writing the text.
                StopCoroutine(gemsAnimation);
            }
            gemsAnimation = StartCoroutine(AnimateNumber(gemsText, targetGems));
        }
    }
}
