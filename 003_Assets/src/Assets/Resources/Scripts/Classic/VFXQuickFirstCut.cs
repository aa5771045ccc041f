// The first-cut VFX of Quick mode (EE): flies from the cut token to the attacker's first home cell, which it opens.
using UnityEngine;

namespace EE
{
    public class VFXQuickFirstCut : MonoBehaviour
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
