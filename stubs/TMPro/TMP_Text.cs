// Stand-in for TMPro.TMP_Text, TextMeshProUGUI and TextMeshPro: the text is kept (the host prints it); sizes are a plain estimate from its length.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        const float FontSize = 36f;
        string content = "";

        public string text
        {
            get { return content; }
            set { content = value ?? ""; }
        }

        public void SetText(string sourceText) { text = sourceText; }

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }

        /// <summary>Half the font size per visible character (rich text tags left out), one font size per line.</summary>
        public float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in VisibleText().Split('\n')) widest = Mathf.Max(widest, line.Length * FontSize * 0.5f);
                return widest;
            }
        }

        public Bounds textBounds
        {
            get
            {
                float height = content.Length == 0 ? 0f : VisibleText().Split('\n').Length * FontSize;
                return new Bounds(Vector3.zero, new Vector3(preferredWidth, height, 0f));
            }
        }

        string VisibleText() { return Regex.Replace(content, "<[^>]*>", ""); }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
