/*
 * Clears the tutorial's completion state and marks the settlement as not yet loaded, once per
 * construction or reset, and always succeeds.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.Services;

public class ResetTutorialStateBehaviourTreeNode : IBehaviourTreeNode
{
    private bool _done;

    public ResetTutorialStateBehaviourTreeNode()
    {
        
    }

    public BehaviourState Update()
    {
        if (!_done)
        {
            _done = true;
            ClientSingleton.Instance.TutorialManager.ResetCompleteState();
            ClientSingleton.Instance.SettlementHasBeenLoaded = false;
        }

        return BehaviourState.BTN_SUCCESS;
    }

    public void ResetState()
    {
        _done = false;
    }
}
