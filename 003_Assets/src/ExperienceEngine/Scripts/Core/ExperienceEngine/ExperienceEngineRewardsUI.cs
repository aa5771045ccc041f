/*
 * Shows reward amounts in text slots: each amount fills and enables the slot at its index, and
 * slots beyond the supplied amounts are hidden.
 */
namespace EE {
    using UnityEngine;
    using TMPro;
    public class ExperienceEngineRewardsUI : MonoBehaviour {
        public GameObject[] rewardGameObjects;
        public TextMeshPro[] rewardTexts;

        public void SetRewardAmounts(int[] amounts) {
            int amountsLength = rewardTexts.Length;
            // Extra amounts are only logged, because the loop bound below stays at the slot count.
            if (amounts.Length > rewardTexts.Length) {
                string errorMessage = "ExperienceEngineRewardsUI :: [amounts] parameter length is greater than the [rewardsTexts] length";
                Debug.LogError("[ERROR] [EE] :: " + errorMessage);
            }

            // For example, 2 amounts and 4 slots hide slots 2 and 3 and fill slots 0 and 1.
            // rewardGameObjects must be at least as long as rewardTexts.
            if (amounts.Length < rewardTexts.Length) {
                amountsLength = amounts.Length;
                for (int i = amounts.Length; i < rewardTexts.Length; ++i) {
                    rewardGameObjects[i].SetActive(false);
                }
            }

            for (int i = 0; i < amountsLength; ++i) {
                rewardTexts[i].text = amounts[i].ToString();
                rewardGameObjects[i].SetActive(true);
            }
        }
    }
}
