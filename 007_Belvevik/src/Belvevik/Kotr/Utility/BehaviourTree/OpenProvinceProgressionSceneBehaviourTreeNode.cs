/*
 * Behaviour tree leaf that makes the scene manager start black and requests an additive async load
 * of LevelProgression with tutorial_intro set. It reports success immediately, whether or not the
 * transition cooldown lets the load start.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class OpenProvinceProgressionSceneBehaviourTreeNode : IBehaviourTreeNode
    {
        public OpenProvinceProgressionSceneBehaviourTreeNode() { }

        public BehaviourState Update()
        {
            SceneGOManager.StartBlack = true;
            var args = new Dictionary<string, object> { { "tutorial_intro", true } };
            ClientSingleton.Instance.TransitionManager.LoadSceneWithArgs(
                    "LevelProgression", false, args, true, true);
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {

        }
    }
}
