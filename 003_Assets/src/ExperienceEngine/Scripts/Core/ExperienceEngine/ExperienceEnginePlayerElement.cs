namespace EE {
    using UnityEngine;

    /// <summary>
    /// Used for player identification in the game
    /// used for spawning player piece and tracking points
    /// the player number is set from a different script, dont set from inspector
    /// </summary>
    ///
    public class ExperienceEnginePlayerElement : MonoBehaviour {
        //Used to update color
        [SerializeField] SpriteRenderer[] colorSpriteRenderers;
        [SerializeField] ParticleSystem[] particles = null;

        [SerializeField]
        int player = 1;

        /// <summary>
        /// Runs in the editor when inspector values change. It only clamps values outside 1..4.
        /// </summary>
        private void OnValidate() {
            if (player > 4 || player < 1) {
                player = Mathf.Clamp(player, 1, 50);
            }
        }

        void Reset() {
            // Runs when the component is reset in the editor. It collects renderers on this object
            // and its active children.
            colorSpriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
        }

        /// <summary>
        /// Update the color of the player pieces, only change the rgb not alpha value of the sprite
        /// </summary>
        /// <param name="col"> Color of the pieces</param>
        public void UpdateColor(Color col) {
            if (colorSpriteRenderers == null) return;
            for (int i = 0; i < colorSpriteRenderers.Length; i++) {
                SpriteRenderer r = colorSpriteRenderers[i];
                if (r != null)
                    r.color = new Color(col.r, col.g, col.b, r.color.a);
            }

            if (particles != null) {
                for (int i = 0; i < particles.Length; i++) {
                    if (particles[i] != null) {
                        // Active systems are stopped and cleared so particles already emitted in
                        // the old colour disappear.
                        if (particles[i].gameObject.activeInHierarchy)
                            particles[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

                        ParticleSystem.MainModule main = particles[i].main;
                        // Particle colour uses a fixed alpha of 0.5, whatever col.a is.
                        main.startColor = new Color(col.r, col.g, col.b, 0.5f);
                    }
                }
            }
        }

        /// <summary>
        /// Accessor for the player member
        /// this function is most commonly used to get the number 
        ///  of the player for checking which pieces belong to which 
        ///  player during game play
        /// it is a more robust form of capturing pevious 
        ///  transform.parent checks throughout core EE code
        /// </summary>
        /// <returns> return the value of the player member</returns>
        public int GetPlayer() {
            return player;
        }

        /// <summary>
        /// Retrieves the gameobject of the spriterenderers
        /// </summary>
        /// <returns>An array of game objects</returns>
        public GameObject[] GetSpriteGameObjects() {
            GameObject[] ret = new GameObject[colorSpriteRenderers.Length];
            for (int i = 0; i < ret.Length; ++i) {
                ret[i] = colorSpriteRenderers[i].gameObject;
            }
            return ret;
        }

        public Color GetPlayerColor() {
            // Reads the first renderer's colour. Returns white when the array is null or its first
            // slot is empty.
            if (colorSpriteRenderers != null && colorSpriteRenderers[0] != null) return colorSpriteRenderers[0].color;
            else return new Color(1, 1, 1);
        }

        public void SetPlayer(int newPlayer) {
            // Any value is stored clamped to 1..50, matching the editor clamp.
            player = Mathf.Clamp(newPlayer, 1, 50);
        }
    }
}
