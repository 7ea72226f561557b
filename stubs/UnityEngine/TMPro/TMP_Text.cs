// Stand-in for Unity's TextMeshPro package (TMPro): not the project's own code.
using System;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Center = 4 }

    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1 }

    /// <summary>A text graphic: the text it shows with its size, alignment and style.</summary>
    public class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public FontStyles fontStyle { get; set; } = FontStyles.Normal;
    }
}
