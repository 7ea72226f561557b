// Stand-in for Unity's TextMeshPro package (TMPro): not the project's own code.
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A drop-down list: value is the index of the chosen option.</summary>
    public class TMP_Dropdown : Selectable
    {
        public int value { get; set; }
    }
}
