// Stand-in for UnityEngine.UI.Button: onClick, run by a click (OnPointerClick) when the button is active and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { CheckCopied(); return clicked; }
            set { CheckCopied(); clicked = value; }
        }

        internal override void OnCopied() { clicked = new ButtonClickedEvent(); }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
    }
}
