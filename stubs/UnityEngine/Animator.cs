// Stand-in for UnityEngine.Animator: nothing animates; the parameters the code sets are kept and can be read back.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        Dictionary<string, object> values = new Dictionary<string, object>();
        StrongBox<Animator> valuesOwner = new StrongBox<Animator>();

        /// <summary>The parameters; a clone made by Instantiate takes its own copy on first use (the owner is boxed so the clone's remapping leaves it alone).</summary>
        Dictionary<string, object> parameters
        {
            get
            {
                if (!ReferenceEquals(valuesOwner.Value, this)) { values = new Dictionary<string, object>(values); valuesOwner = new StrongBox<Animator>(this); }
                return values;
            }
        }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }

        /// <summary>The animation event at the end of the clip a trigger plays (trigger: message), as the host's scenes hold the clips.</summary>
        public static readonly Dictionary<string, string> ClipEvents = new Dictionary<string, string>();

        /// <summary>A trigger stays set until ResetTrigger (no transition consumes it here); its clip's end event is sent the next frame.</summary>
        public void SetTrigger(string name)
        {
            parameters[name] = true;
            if (ClipEvents.TryGetValue(name, out string message)) Engine.Post(() => { if (this != null) gameObject.SendMessage(message); });
        }
        public void ResetTrigger(string name) { parameters[name] = false; }

        /// <summary>Back to the default state: every parameter cleared.</summary>
        public void Rebind() { parameters.Clear(); }
    }
}
