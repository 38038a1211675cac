/*
 * Static relay for two scene notifications. Callers subscribe through the two events, and
 * scene-loading code calls the matching Trigger method, which invokes every subscriber with the
 * scene name.
 */
namespace Belvevik.Kotr.Events
{
    internal class App
    {
        private static SceneLoadedEvent OnSceneLoaded;
        private static SceneLoadedEvent OnPreSceneChangeEvent;

        public static event SceneLoadedEvent OnSceneLoadedDelegate
        {
            add { OnSceneLoaded += value; }
            remove { OnSceneLoaded -= value; }
        }

        public static event SceneLoadedEvent OnPreSceneChangeDelegate
        {
            add { OnPreSceneChangeEvent += value; }
            remove { OnPreSceneChangeEvent -= value; }
        }

        public delegate void SceneLoadedEvent(string sceneName);

        public static void TriggerOnSceneLoaded(string sceneName)
        {
            // A null delegate means there are no subscribers, so the call is skipped instead of
            // throwing.
            if (null != OnSceneLoaded)
            {
                OnSceneLoaded(sceneName);
            }
        }
        
        public static void TriggerOnPreSceneChange(string newSceneName)
        {
            if (null != OnPreSceneChangeEvent)
            {
                OnPreSceneChangeEvent(newSceneName);
            }
        }
    }
}
