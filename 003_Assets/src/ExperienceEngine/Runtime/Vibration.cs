// Device vibration (EE): there is no device here, so a vibration is logged.
using UnityEngine;

namespace EE
{
    public static class Vibration
    {
        public static void Vibrate(long milliseconds)
        {
            Debug.Log("[EE] :: Vibrate " + milliseconds + " ms");
        }
    }
}
