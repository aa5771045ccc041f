// A token (batsman) of the Cricket board (EE): opening, tie-breaker and free-hit animations, each with its length for the board to wait on.
using UnityEngine;

namespace EE
{
    public class ExperienceEngineTokenCricket : ExperienceEngineToken
    {
        [SerializeField]
        private float openToCornerAnimDuration = 0.5f;

        [SerializeField]
        private float openToCellAnimDuration = 0.5f;

        [SerializeField]
        private float tieBreakerAnimDuration = 1f;

        public float GetOpenToCornerAnimDuration()
        {
            return openToCornerAnimDuration;
        }

        public void OpenToCorner()
        {
            animator.SetTrigger("OpenToCorner");
        }

        public float GetOpenToCellAnimDuration()
        {
            return openToCellAnimDuration;
        }

        public void TieBreakerUnlock()
        {
            animator.SetTrigger("TieBreakerUnlock");
        }

        public float GetTieBreakerAnimDuration()
        {
            return tieBreakerAnimDuration;
        }

        public void ShowFreeHitVFX()
        {
            animator.SetBool("isFreeHit", true);
        }

        public void HideFreeHitVFX()
        {
            animator.SetBool("isFreeHit", false);
        }
    }
}
