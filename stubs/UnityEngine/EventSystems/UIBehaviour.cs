// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of every UI component; notices when Instantiate copied it.
using System;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // Not a UnityEngine.Object, so Instantiate's reference remapping leaves it pointing at the original.
        WeakReference self;

        protected UIBehaviour() { self = new WeakReference(this); }

        public virtual bool IsActive() { return isActiveAndEnabled; }

        /// <summary>Instantiate copies a component field by field; a copy renews what must not be shared (Unity does not copy runtime listeners).</summary>
        internal void CheckCopied()
        {
            if (ReferenceEquals(self.Target, this)) return;
            self = new WeakReference(this);
            OnCopied();
        }

        internal virtual void OnCopied() { }
    }
}
