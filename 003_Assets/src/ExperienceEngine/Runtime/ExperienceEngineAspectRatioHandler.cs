// Scales board objects (EE) for screens narrower than the 9:16 the board was laid out for.
using UnityEngine;

namespace EE
{
    public static class ExperienceEngineAspectRatioHandler
    {
        private const float ReferenceAspectRatio = 9f / 16f;

        public static float GetAspectRatioScale()
        {
            if (Screen.width <= 0 || Screen.height <= 0)
            {
                return 1f;
            }

            float aspectRatio = (float)Screen.width / Screen.height;
            return aspectRatio < ReferenceAspectRatio ? aspectRatio / ReferenceAspectRatio : 1f;
        }

        public static void ApplyAspectRatioScale(Transform target, bool is3d = false)
        {
            float scale = GetAspectRatioScale();
            Vector3 localScale = target.localScale;
            target.localScale = new Vector3(localScale.x * scale, localScale.y * scale, is3d ? localScale.z * scale : localScale.z);
        }
    }
}
