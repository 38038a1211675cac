/*
 * Static hub for four scene notifications: a full scene change, its later acknowledgment, and the
 * start of loading or unloading an additive scene. Subscribers attach through the events, and the
 * Trigger methods invoke them. The name passed to TriggerSceneChange is kept so that
 * TriggerSceneChangeHandled can report it without being told again.
 */
namespace Belvevik.Kotr.Events
{
    class TransitionManager
    {
        private static SceneChangedEvent _onSceneChange;
        private static SceneChangedEvent _onSceneChangeHandled;
        private static SceneChangedEvent _onSceneAdditiveLoading;
        private static SceneChangedEvent _onSceneAdditiveUnloading;

        /// <summary>
        /// Holds the name from the last TriggerSceneChange call that had subscribers, and
        /// TriggerSceneChangeHandled passes it back out.
        /// </summary>
        static string _newSceneName;

        public static event SceneChangedEvent OnSceneChange
        {
            add { _onSceneChange += value; }
            remove { _onSceneChange -= value; }
        }

        public static event SceneChangedEvent OnSceneChangeHandled
        {
            add { _onSceneChangeHandled += value; }
            remove { _onSceneChangeHandled -= value; }
        }

        public static event SceneChangedEvent OnSceneAdditiveLoading
        {
            add { _onSceneAdditiveLoading += value; }
            remove { _onSceneAdditiveLoading -= value; }
        }

        public static event SceneChangedEvent OnSceneAdditiveUnloading
        {
            add { _onSceneAdditiveUnloading += value; }
            remove { _onSceneAdditiveUnloading -= value; }
        }

        public delegate void SceneChangedEvent(string name);

        public static void TriggerSceneChangeHandled()
        {
            if (null != _onSceneChangeHandled)
            {
                _onSceneChangeHandled(_newSceneName);
            }
        }

        public static void TriggerSceneChange(string name)
        {
            if (null != _onSceneChange)
            {
                // The name is stored only when someone is subscribed, so with no subscribers a
                // later TriggerSceneChangeHandled reports the previous name.
                _newSceneName = name;
                _onSceneChange(name);
            }
        }

        public static void TriggerSceneAdditiveLoading(string name)
        {
            if (null != _onSceneAdditiveLoading)
            {
                // Any exception from a handler is swallowed here, and handlers after the throwing
                // one in the chain are not invoked.
                try{
                    _onSceneAdditiveLoading(name);
                }catch(System.Exception){}
            }
        }

        public static void TriggerSceneAdditiveUnloading(string name)
        {
            if (null != _onSceneAdditiveUnloading)
            {
                try{
                    _onSceneAdditiveUnloading(name);
                }catch(System.Exception){}
            }
        }
    }
}
