// Stand-in for UnityEngine.UI.Selectable: the interactable flag and the graphic it tints (the scene's Image on the same object).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        Graphic target;

        public bool interactable { get; set; } = true;

        /// <summary>The scene gives a selectable the graphic on its own object; when none is there, a blank Image stands for it.</summary>
        public Graphic targetGraphic
        {
            get
            {
                if (target == null) target = GetComponent<Graphic>() ?? gameObject.AddComponent<Image>();
                return target;
            }
            set { target = value; }
        }

        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        public virtual bool IsInteractable() { return interactable; }
    }
}
