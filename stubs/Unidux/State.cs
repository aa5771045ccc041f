// Stand-in for Unidux's StateElement and StateBase: a state part that says whether a reducer changed it since the
// store last published; Clone makes a deep copy (Unidux used BinaryFormatter, which .NET 10 lacks).
using System;

namespace Unidux
{
    [Serializable]
    public class StateElement : ICloneable
    {
        bool _stateChanged;

        public bool IsStateChanged { get { return _stateChanged; } }

        public void SetStateChanged(bool changed = true) { _stateChanged = changed; }

        public virtual object Clone() { return StateCloner.DeepCopy(this); }
    }

    [Serializable]
    public class StateBase : StateElement
    {
    }
}
