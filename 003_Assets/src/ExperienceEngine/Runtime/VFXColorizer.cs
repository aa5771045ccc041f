// Tints a VFX (EE): its sprites and particles take the given colour.
using UnityEngine;

namespace EE
{
    public class VFXColorizer : MonoBehaviour
    {
        public void SetColor(Color color)
        {
            foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>(true))
            {
                spriteRenderer.color = new Color(color.r, color.g, color.b, spriteRenderer.color.a);
            }

            foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>(true))
            {
                ParticleSystem.MainModule main = particles.main;
                main.startColor = color;
            }
        }
    }
}
