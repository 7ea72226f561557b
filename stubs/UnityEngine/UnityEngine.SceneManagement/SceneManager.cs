// Stand-in for the Unity engine (UnityEngine.SceneManagement): not the project's own code.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; }
        internal Scene(string name) { this.name = name; }
        public bool IsValid() => !string.IsNullOrEmpty(name);
        public int buildIndex => Host.SceneNames.ToList().IndexOf(name);
    }

    /// <summary>Loads the scenes that the host registered with Host.RegisterScene.</summary>
    public static class SceneManager
    {
        internal static string active = "";
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings => Host.SceneNames.Count();
        public static Scene GetActiveScene() => new Scene(active);
        public static void LoadScene(string sceneName) => Host.LoadScene(sceneName);
        public static void LoadScene(int buildIndex) => Host.LoadScene(Host.SceneNames.ElementAt(buildIndex));

        internal static void RaiseLoaded(string name) => sceneLoaded?.Invoke(new Scene(name), LoadSceneMode.Single);
        internal static void Clear() => sceneLoaded = null;
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) =>
            buildIndex >= 0 && buildIndex < Host.SceneNames.Count() ? $"Assets/Scenes/{Host.SceneNames.ElementAt(buildIndex)}.unity" : "";
    }
}
