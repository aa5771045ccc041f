// A large banner text VFX of the Cricket board (EE): "ALL OUT", "OVER UP", "TIE BREAKER"..., placed at the given offsets.
using TMPro;
using UnityEngine;

namespace EE
{
    public class VFXLargeText : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro text;

        public void SetText(string value, float offsetX, float offsetY, float offsetZ)
        {
            if (text != null)
            {
                text.SetText(value);
                text.transform.localPosition = new Vector3(offsetX, offsetY, offsetZ);
            }
        }
    }
}
