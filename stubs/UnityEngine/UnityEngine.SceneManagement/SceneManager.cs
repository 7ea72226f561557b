// Stand-in for the Unity engine (UnityEngine.SceneManagement): not the project's own code.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        internal Scene(string name) { this.name = name; }
        public bool IsValid() => !string.IsNullOrEmpty(name);
    }

    /// <summary>Loads the scenes that the host registered with Host.RegisterScene.</summary>
    public static class SceneManager
    {
        internal static string active = "";

        public static int sceneCountInBuildSettings => Host.SceneNames.Count();
        public static Scene GetActiveScene() => new Scene(active);
        public static void LoadScene(string sceneName) => Host.LoadScene(sceneName);
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) =>
            buildIndex >= 0 && buildIndex < Host.SceneNames.Count() ? $"Assets/Scenes/{Host.SceneNames.ElementAt(buildIndex)}.unity" : "";
    }
}
