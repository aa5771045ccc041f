// The balls-left counter of the Cricket board (EE).
using TMPro;
using UnityEngine;

namespace EE
{
    public class ExperienceEngineTurnCounter : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro counterText;

        private int counter;

        public void UpdateCounter(int value)
        {
            counter = value;

            if (counterText != null)
            {
                counterText.SetText(value.ToString());
            }
        }
    }
}
