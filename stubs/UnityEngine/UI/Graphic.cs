// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: a UI element's colour and material, kept as values (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMaterial;
        Material ownMaterial;

        static Material DefaultMaterial
        {
            get { return defaultMaterial ?? (defaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }); }
        }

        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual Material material
        {
            get { return ownMaterial != null ? ownMaterial : DefaultMaterial; }
            set { ownMaterial = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
