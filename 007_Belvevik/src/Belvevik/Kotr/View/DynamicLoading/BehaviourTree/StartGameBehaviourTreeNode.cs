/*
 * Hands off from the loading tree to the game once the kingdom model has its race spec. It sends a
 * funnel event, marks the first-time experience complete in metrics, sets the camera zoom limits
 * and raises the request-to-load-game event.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Server.Api;
using Belvevik.Server.Events;
using Belvevik.Kotr.Utility.BehaviourTree;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    class StartGameBehaviourTreeNode : BaseMediator, IBehaviourTreeNode
    {
        private bool _started;
        public StartGameBehaviourTreeNode()
        {
        }

        public Belvevik.Kotr.Utility.BehaviourTree.BehaviourState Update()
        {
            if (!_started)
            {
                // With no race spec, only a warning is logged, yet _started is still set and
                // success returned. ResetState does nothing, so this node will not start the game
                // on later ticks.
                if (KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().RaceSpec == null)
                {
                    Logger.LogUi(LogLevel.WARN, "RaceSpec should be set by now");
                }
                else
                {
                    MetricsManager metricsManager = ClientSingleton.Instance.MetricsManager;
                    metricsManager.SendFunnelEvent("fte_p02", "starting_game");
                    
                    // Mark FTE Complete
                    metricsManager.SetFTEComplete();
                    
                    // Setup the client zoom default and minimum;
                    ClientSingleton.Instance.UIStateManager.SetMinMaxZ(500,100);

                    // let everyone though eventbus know they can load the game
                    Startup.TriggerRequestToLoadGame();

                }
                // Set on both paths, so the hand-off is attempted at most once per node.
                _started = true;
            }

            return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {}
    }

}
