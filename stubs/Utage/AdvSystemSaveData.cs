// Stand-in for the visual-novel engine (Utage system save data and its gallery data): not the
// project's own code.
using System.Collections.Generic;

namespace Utage
{
    public class AdvSystemSaveData
    {
        public AdvGallerySaveData GalleryData { get; } = new AdvGallerySaveData();
    }

    /// <summary>The scene labels that have been played, which unlock their gallery items.</summary>
    public class AdvGallerySaveData
    {
        readonly HashSet<string> sceneLabels = new HashSet<string>();

        public void AddSceneLabel(string label) { if (!string.IsNullOrEmpty(label)) sceneLabels.Add(label); }
        public bool CheckSceneLabels(string label) => sceneLabels.Contains(label ?? "");
    }
}
