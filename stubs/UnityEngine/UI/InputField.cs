// Stand-in for UnityEngine.UI.InputField: the text (cut to characterLimit) raises onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        string value = "";
        OnChangeEvent changed = new OnChangeEvent();

        public int characterLimit { get; set; }

        public OnChangeEvent onValueChanged
        {
            get { CheckCopied(); return changed; }
            set { CheckCopied(); changed = value; }
        }

        internal override void OnCopied() { changed = new OnChangeEvent(); }

        public string text
        {
            get { return value; }
            set
            {
                string next = (value ?? "").Replace("\0", "");
                if (characterLimit > 0 && next.Length > characterLimit) next = next.Substring(0, characterLimit);
                if (next == this.value) return;
                this.value = next;
                onValueChanged.Invoke(next);
            }
        }
    }
}
