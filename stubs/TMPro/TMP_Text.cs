// TextMesh Pro stand-in: TMP_Text keeps its text, font and margins; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text { get; set; } = "";

        public TMP_FontAsset font { get; set; }

        public Vector4 margin { get; set; }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }
}
