// The winner / runner-up banner VFX (EE) shown at the end of a game.
using TMPro;
using UnityEngine;

namespace EE
{
    public class VFXYahtzeeText : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro text;

        private Animator animator;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public void SetValues(string value, bool isWinner)
        {
            if (text != null)
            {
                text.SetText(value);
            }

            if (animator != null)
            {
                animator.SetBool("isWinner", isWinner);
            }
        }
    }
}
