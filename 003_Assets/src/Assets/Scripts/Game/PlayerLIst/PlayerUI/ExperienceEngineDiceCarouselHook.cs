/*
 * Turns a click on the sibling carousel into a dice choice: Start subscribes to the carousel's
 * click event, and the clicked index picks an entry from carouselOptions for the shared
 * customization object.
 */
namespace EE {
    using UnityEngine;

    [RequireComponent(typeof(ExperienceEngineCarouselUI))]
    public class ExperienceEngineDiceCarouselHook : MonoBehaviour {
        public DiceType[] carouselOptions;
        ExperienceEngineCarouselUI carouselUI;

        void Start() {
            carouselUI = GetComponent<ExperienceEngineCarouselUI>();
            carouselUI.ElementClickedEvent += SetDiceType;
        }

        void SetDiceType(int elementIndex) {
            // elementIndex must lie inside carouselOptions, so the inspector array needs one entry
            // per carousel element in the same order.
            DiceType diceType = carouselOptions[elementIndex];
            ExperienceEngineUserCustomizationSingleton.GetInstance().SetDiceType(diceType);
        }
    }
}
