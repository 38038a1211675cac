// Stand-in for the Unity engine's SceneManager (not the real engine): loads go to EngineLoop.LoadScene; the active scene is the last one loaded.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }

        public string name { get; private set; }
        public int buildIndex { get; private set; }
        public bool isLoaded { get { return name != null && name == Application.loadedLevelName; } }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { EngineLoop.LoadScene(sceneName, false); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineLoop.LoadScene(sceneName, mode == LoadSceneMode.Additive); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineLoop.LoadScene(sceneName, false); }

        public static Scene GetActiveScene() { return new Scene(Application.loadedLevelName, Application.loadedLevel); }
    }
}
