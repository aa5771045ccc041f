// Hide animation of a player UI part (EE): toggled off, then made inactive when the animation is over.
using UnityEngine;

namespace EE
{
    public class ExperienceEngineGenericUIAnim : MonoBehaviour
    {
        public void SetToggleUI()
        {
            Animator animator = GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetTrigger("Toggle");
            }
        }

        public void SetInactive()
        {
            gameObject.SetActive(false);
        }
    }
}
