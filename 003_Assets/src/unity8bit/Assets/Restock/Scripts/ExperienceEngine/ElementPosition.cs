// Where a board element stands for one player (EE), in the normal and in the hot-seat layout. A struct, so that an array of them is never null inside.
using System;
using UnityEngine;

namespace EE
{
    [Serializable]
    public struct ElementPosition
    {
        public Transform transform;
        public Transform hotSeatTransform;
    }
}
