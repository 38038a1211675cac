/*
 * Forwards attack requests from a PvE attack screen to PveService and lets the screen ask whether
 * a target still exists.
 */
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Model.WorldMap;

namespace Belvevik.Kotr.View.WorldMap.Mediators
{
    public class SendPVEAttackScreenMediator : BaseMediator
    {
        SendPVEAttackScreen _ui;

        public SendPVEAttackScreenMediator(SendPVEAttackScreen ui)
        {
            _ui = ui;
            // Removing before adding means this constructor never leaves the handler subscribed
            // twice on the same screen; OnDestroy removes it again.
            _ui.OnAttack -= AttackPVE;
            _ui.OnAttack += AttackPVE;

            RegisterEvents();
        }

        void AttackPVE(MapPoint point, int withCommanderId, TravelPath path)
        {
            PveService.InitiateAttack(point, withCommanderId, path);
        }
        
        public bool DoesTargetStillExist( string targetId, int x, int y )
        {
            return PveService.DoesTargetExist(targetId,x,y);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            _ui.OnAttack -= AttackPVE;
        }

    }
}
