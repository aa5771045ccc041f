// The "your turn" VFX (EE): placed over the active player's picture, in the player's colour.
using UnityEngine;

namespace EE
{
    public class VFXPlayerTurn : MonoBehaviour
    {
        public void AdjustToPlayerUI(ExperienceEnginePlayerUI playerUI, Color playerColor, bool isHotSeatMode)
        {
            Transform imageTransform = playerUI.GetPlayerImageTransform();
            if (imageTransform != null)
            {
                transform.position = imageTransform.position;
                transform.localRotation = isHotSeatMode ? imageTransform.localRotation : Quaternion.identity;
            }

            VFXColorizer colorizer = GetComponent<VFXColorizer>();
            if (colorizer != null)
            {
                colorizer.SetColor(playerColor);
            }
        }
    }
}
