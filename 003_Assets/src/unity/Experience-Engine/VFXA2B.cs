// The A-to-B reward VFX of the Treasure board (EE): a number of icons fly from a token to the player's gem counter.
using System.Collections;
using UnityEngine;

namespace EE
{
    public class VFXA2B : MonoBehaviour
    {
        private Vector3 from;
        private Vector3 to;
        private Sprite icon;
        private int count;
        private float duration;
        private float delay;
        private int arrived;

        private IEnumerator Fly()
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            arrived = 0;
            float interval = count > 0 ? duration / count : 0f;
            for (int i = 0; i < count; ++i)
            {
                yield return new WaitForSeconds(interval);
                arrived++;
            }
        }

        /// <summary>
        /// Sends count icons from one point to another over the duration; a negative delay starts at once
        /// </summary>
        public void Initialize(Vector3 fromPosition, Vector3 toPosition, Sprite iconSprite, int iconCount, float flyDuration, float startDelay)
        {
            from = fromPosition;
            to = toPosition;
            icon = iconSprite;
            count = iconCount;
            duration = flyDuration;
            delay = startDelay;

            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(Fly());
            }
        }
    }
}
