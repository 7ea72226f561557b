// Stand-in for the visual-novel engine (Utage scene-gallery and sound-room setting rows): not the
// project's own code.
namespace Utage
{
    public class AdvSceneGallerySettingData
    {
        public AdvSceneGallerySettingData(string scenarioLabel, string title, string thumbnailPath)
        {
            ScenarioLabel = scenarioLabel; LocalizedTitle = title; ThumbnailPath = thumbnailPath;
        }
        public string ScenarioLabel { get; }
        public string LocalizedTitle { get; }
        public string ThumbnailPath { get; }
    }

    public class AdvSoundSettingData
    {
        public AdvSoundSettingData(string title) { LocalizedTitle = title; }
        public string LocalizedTitle { get; }
    }
}
