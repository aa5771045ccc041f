/*
 * Plays entry and exit animator triggers for a popup, using zoom or bounce trigger names depending
 * on isbouncy. OnEnable fires the entry trigger each time the object is enabled, and
 * UIExitTransition fires the matching exit trigger. DisableParent reads the store and dispatches
 * hide actions for each open choice popup, private-code popup, in-game confirmation panel or rule
 * screen.
 */
namespace EE {
    using UnityEngine;

    [RequireComponent(typeof(Animator))]
    public class PopupTransitionAnim : MonoBehaviour {
        private Animator animator;
        /// <summary>
        /// True selects BounceIn and BounceOut; false selects ZoomIn and ZoomOut.
        /// </summary>
        public bool isbouncy = true;

        void Awake() {
            animator = GetComponent<Animator>();
            // RequireComponent normally guarantees an Animator; the null checks keep the trigger
            // calls from running if it is missing.
            if (animator == null) {
                string errorMessage = string.Format("{0} has no Animator component attached. ExperienceEngineGenericUIAnim requires an Animator component", gameObject.name);
                Debug.LogError("[ERROR] [EE] :: " + errorMessage);
            }
        }
        /// <summary>
        /// Runs on every enable, so each time the popup is shown again it replays the entry
        /// animation.
        /// </summary>
        void OnEnable() {
            if (!isbouncy) {
                if (animator != null) {
                    animator.SetTrigger("ZoomIn");
                }
            }
            if (isbouncy) {
                if (animator != null) {
                    animator.SetTrigger("BounceIn");
                }
            }
        }
        /// <summary>
        /// Only fires the exit trigger; this component does not deactivate the object itself.
        /// </summary>
        public void UIExitTransition() {
            if (!isbouncy) {
                if (animator != null) {
                    animator.SetTrigger("ZoomOut");
                    Debug.Log("UIExit called");
                }
            }
            if (isbouncy) {
                if (animator != null) {
                    animator.SetTrigger("BounceOut");
                    Debug.Log("UIExit called");
                }
            }
        }
        /// <summary>
        /// Each status is checked on its own, so several open panels are all closed in one call.
        /// </summary>
        public void DisableParent() {
            if (LPUnidux.LPStore.State.ChoicePopup.VsComputerChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE) {
                ChoicePopup.ShowVsComputer(false);
            }
            if (LPUnidux.LPStore.State.ChoicePopup.LocalChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE) {
                ChoicePopup.ShowLocal(false);
            }
            if (LPUnidux.LPStore.State.ChoicePopup.OnlineChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE) {
                ChoicePopup.ShowOnline(false);
            }
            // Closing the private popup also closes its enter-code view and resets the join button
            // state.
            if (LPUnidux.LPStore.State.ChoicePopup.PrivateChoicePopupStatus == ChoicePopupState.ChoicePopupStatus.ACTIVE) {
                NewModeScreenPopup.ShowPrivate(false);
                NewModeScreenPopup.ShowPrivateEnterCode(false);
                NewJoinButtonStatusActions.DispatchUnclickedJoinButtonStatus();
            }
            // The in-game confirmation panel is hidden through a store action rather than a direct
            // popup call.
            if (LPUnidux.LPStore.State.HeaderDisplayState.InGameAreYouSurePanelDisplay ==HeadersDisplayState.DisplayStatus.ACTIVE  ) {
                InGameHeaderDisplayActions.DispatchHideInGameAreYouSureAction();
            }
            // The rule screen is checked through its Show flag rather than a popup status.
            if (LPUnidux.LPStore.State.RuleState.Show) {
                RuleScreenDisplayActions.DispatchHideRuleSceneAction();
            }
        }
    }
}
