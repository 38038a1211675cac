/*
 * Behaviour tree leaf that writes the mediator's account email to PlayerPrefs under "username",
 * clears the "password" key and always reports success; it holds no state between ticks.
 */
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Utility.BehaviourTree;
using UnityEngine;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class SaveEmailAndPasswordToPlayerPrefsBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        public SaveEmailAndPasswordToPlayerPrefsBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
        }
        public Belvevik.Kotr.Utility.BehaviourTree.BehaviourState Update()
        {
            PlayerPrefs.SetString("username", _manager.AccountInfo.EMail);
            // Removes any previously saved password entry, so only the email persists in
            // PlayerPrefs.
            PlayerPrefs.DeleteKey("password");
            return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_SUCCESS;
        }

        /// <summary>
        /// Nothing to reset, since Update keeps no progress between calls.
        /// </summary>
        public void ResetState()
        {}
    }
}
