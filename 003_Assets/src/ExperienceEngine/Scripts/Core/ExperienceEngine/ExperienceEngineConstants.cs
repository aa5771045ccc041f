/*
 * Fixed default colours for players one to four, as RGB values from 0 to 1 with full alpha.
 */
namespace EE {
    using UnityEngine;

    /// <summary>
    /// EE Default player colors.
    /// </summary>
    public static class DefaultColors {
        public static readonly Color Player1 = new Color(0.92f, 0.26f, 0.21f);
        public static readonly Color Player2 = new Color(0.2f, 0.66f, 0.33f);
        public static readonly Color Player3 = new Color(0.98f, 0.74f, 0.02f);
        public static readonly Color Player4 = new Color(0.26f, 0.52f, 0.96f);
    }
}
