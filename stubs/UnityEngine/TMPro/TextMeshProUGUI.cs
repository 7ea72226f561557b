// Stand-in for Unity's TextMeshPro package (TMPro): not the project's own code.
namespace TMPro
{
    /// <summary>The text drawn on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
