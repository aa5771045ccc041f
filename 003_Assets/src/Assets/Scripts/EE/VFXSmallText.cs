// A short text VFX of the Cricket board (EE): "BOWLED!", "RUN OUT!", "HALF CENTURY!"...
using TMPro;
using UnityEngine;

namespace EE
{
    public class VFXSmallText : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro text;

        public void SetText(string value)
        {
            if (text != null)
            {
                text.SetText(value);
            }
        }
    }
}
