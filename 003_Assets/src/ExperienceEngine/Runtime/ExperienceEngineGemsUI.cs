// The board's gem counter (EE): shows the gem amount.
using TMPro;
using UnityEngine;

namespace EE
{
    public class ExperienceEngineGemsUI : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro gemsText;

        private int gemCount;

        public void SetGemCount(int amount)
        {
            gemCount = amount;

            if (gemsText != null)
            {
                gemsText.SetText(amount.ToString());
            }
        }
    }
}
