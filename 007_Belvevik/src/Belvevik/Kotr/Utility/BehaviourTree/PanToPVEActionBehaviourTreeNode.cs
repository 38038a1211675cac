/*
 * Behaviour tree leaf that freezes map input and pans to the PVE camp of the configured level once
 * the realm service reports the realm loaded. It then polls the manager until the pan completes.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class PanToPVEActionBehaviourTreeNode : IBehaviourTreeNode
    {
        private TutorialManager _tutorialManager;
        private int _campLevel;
        private bool _isRunning;

        public PanToPVEActionBehaviourTreeNode(TutorialManager manager, int campLevel)
        {
            _campLevel = campLevel;
            _tutorialManager = manager;
        }
        
        public BehaviourState Update()
        {
            if (!_isRunning)
            {
                // The freeze is sent again on every tick until the pan starts, and map input is
                // not unfrozen here.
                MapControl.TriggerFreezeUserMapInteraction(true);
                var realmService = KotrContext.Instance.ServerContext.Api.Services.GetService<Service.RealmService>();
                if (!realmService.RealmIsLoaded)
                {
                    // Reports running without latching, so the realm is checked again on the next
                    // tick.
                    return BehaviourState.BTN_RUNNING;
                }
                _tutorialManager.PanToModelTileAction(true, _tutorialManager.GetModelTilePositionForPVECamp(_campLevel));
                _isRunning = true;
            }

            return _tutorialManager.HasPanCompleted() ? BehaviourState.BTN_SUCCESS : BehaviourState.BTN_RUNNING;
        }

        public void ResetState()
        {
            _isRunning = false;
        }

    }
}
