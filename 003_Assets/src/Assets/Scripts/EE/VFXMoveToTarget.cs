// A VFX (EE) that flies to a target on the board, e.g. runs or gems to the player's counter.
using UnityEngine;

namespace EE
{
    public class VFXMoveToTarget : MonoBehaviour
    {
        [SerializeField]
        private float speed = 10f;

        private Transform target;

        private void Update()
        {
            if (target == null)
            {
                return;
            }

            transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
            if (Vector3.Distance(transform.position, target.position) <= 0.01f)
            {
                target = null;
            }
        }

        public void SetTarget(Transform newTarget)
        {
            target = newTarget;
        }
    }
}
