/*
 * Keeps the player's chosen dice type in one object that survives scene loads. Any caller can
 * reach it through GetInstance, which creates the object on demand if none has woken yet, and
 * later copies destroy themselves in Awake.
 */
namespace EE {
    using UnityEngine;
    public class ExperienceEngineUserCustomizationSingleton : MonoBehaviour {
        private static ExperienceEngineUserCustomizationSingleton instance = null;

        [SerializeField]
        DiceType diceType;

        /// <summary>
        /// Singleton behavior
        /// </summary>
        void Awake() {
            // A later copy destroys its own GameObject, so the first instance and its stored dice
            // type remain.
            if (instance != null) {
                Destroy(gameObject);
            }
            else {
                // Marks the owning GameObject to persist, so the stored choice carries over when
                // scenes change.
                DontDestroyOnLoad(this);
                instance = this;
            }
        }

        /// <summary>
        /// Provide access api for getter and setter
        /// </summary>
        public void SetDiceType(EE.DiceType type) {
            diceType = type;
        }

        public DiceType GetDiceType() {
            return diceType;
        }
        /// <summary>
        /// When nothing has registered, this creates a new GameObject with this component;
        /// AddComponent runs Awake at once, which sets instance, and the assignment here stores the
        /// same object.
        /// </summary>
        public static ExperienceEngineUserCustomizationSingleton GetInstance() {
            if (instance == null) {
                GameObject gameObj = new GameObject("EE - UserCustomization");
                instance = gameObj.AddComponent<ExperienceEngineUserCustomizationSingleton>();
            }
            return instance;
        }
    }
}
