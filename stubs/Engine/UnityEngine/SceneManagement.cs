// Stand-in for the Unity engine's SceneManager (not the real engine): a load goes to EngineLoop.LoadScene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { EngineLoop.LoadScene(sceneName, false); }
    }
}
