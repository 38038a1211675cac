/*
 * Behaviour tree leaf that requests a full async load of the named scene and succeeds at once; the
 * request does nothing if that scene is already current.
 */
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class OpenSceneActionBehaviourTreeNode : IBehaviourTreeNode
    {
        private string _sceneName;

        public OpenSceneActionBehaviourTreeNode(string sceneName)
        {
            _sceneName = sceneName;
        }

        public BehaviourState Update()
        {
            ClientSingleton.Instance.TransitionManager.LoadScene(_sceneName);
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
