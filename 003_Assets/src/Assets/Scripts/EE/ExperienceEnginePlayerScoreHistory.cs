// A player's runs ball by ball in the current over, on the Cricket board (EE); shown while the player's score is pressed.
using System.Linq;
using TMPro;
using UnityEngine;

namespace EE
{
    [RequireComponent(typeof(ExperienceEnginePlayerElement))]
    public class ExperienceEnginePlayerScoreHistory : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro historyText;

        [SerializeField]
        private Transform regularTransform;

        [SerializeField]
        private Transform hotSeatTransform;

        private int[] history = new int[0];

        public int GetPlayer()
        {
            return GetComponent<ExperienceEnginePlayerElement>().GetPlayer();
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void SetHotSeatMode(bool isHotSeat)
        {
            Transform positionTransform = isHotSeat ? hotSeatTransform : regularTransform;

            if (positionTransform != null)
            {
                transform.position = positionTransform.position;
                transform.localRotation = positionTransform.localRotation;
                transform.localScale = positionTransform.localScale;
            }
        }

        public void UpdateHistory(int[] scores)
        {
            history = scores ?? new int[0];

            if (historyText != null)
            {
                historyText.SetText(string.Join(" ", history.Select(s => s.ToString()).ToArray()));
            }
        }
    }
}
