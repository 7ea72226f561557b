// Stand-in for the visual-novel engine (Utage AdvUguiLoadGraphicFile): not the project's own code.
// Loads a texture by path (Resources, as the host registers it) into the RawImage on its object.
using UnityEngine;
using UnityEngine.UI;

namespace Utage
{
    public class AdvUguiLoadGraphicFile : MonoBehaviour
    {
        public void LoadTextureFile(string path)
        {
            var texture = Resources.Load<Texture>(path ?? "");
            if (texture == null) Debug.LogError("AdvUguiLoadGraphicFile: " + path + " is not found");
            var raw = GetComponent<RawImage>();
            if (raw != null) raw.texture = texture;
        }
    }
}
