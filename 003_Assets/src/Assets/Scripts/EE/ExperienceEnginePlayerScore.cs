// A player's runs and wickets on the Cricket board (EE); pressing it shows the player's score history.
using TMPro;
using UnityEngine;

namespace EE
{
    [RequireComponent(typeof(ExperienceEnginePlayerElement))]
    public class ExperienceEnginePlayerScore : MonoBehaviour
    {
        public delegate void GenericCallback();
        public event GenericCallback MouseDownEvent;
        public event GenericCallback MouseUpEvent;

        [SerializeField]
        private TextMeshPro scoreText;

        [SerializeField]
        private Transform regularTransform;

        [SerializeField]
        private Transform hotSeatTransform;

        private int score = 0;
        private int wickets = 0;
        private bool lastWasFreeHit = false;

        private void OnMouseDown()
        {
            if (MouseDownEvent != null)
            {
                MouseDownEvent();
            }
        }

        private void OnMouseUp()
        {
            if (MouseUpEvent != null)
            {
                MouseUpEvent();
            }
        }

        private void UpdateText()
        {
            if (scoreText != null)
            {
                scoreText.SetText(score + "-" + wickets);
            }
        }

        public int GetPlayer()
        {
            return GetComponent<ExperienceEnginePlayerElement>().GetPlayer();
        }

        public int GetScore()
        {
            return score;
        }

        public int GetWicket()
        {
            return wickets;
        }

        public void ResetScore()
        {
            score = 0;
            wickets = 0;
            lastWasFreeHit = false;
            UpdateText();
        }

        public void UpdateScore(int newScore, int newWickets, bool isFreeHit)
        {
            score = newScore;
            wickets = newWickets;
            lastWasFreeHit = isFreeHit;
            UpdateText();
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
    }
}
