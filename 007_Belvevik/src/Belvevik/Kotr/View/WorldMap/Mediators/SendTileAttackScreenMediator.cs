/*
 * Drives a screen for sending a commander to a conquerable resource tile or recalling one. Attack
 * and recall events from the screen go straight to ConquerableTileService. On construction and on
 * every periodic update, the tile at the screen's target point is read from the realm data. The
 * screen then gets the amount left and the gathering progress, or is told that the tile is gone
 * when no tile exists there.
 */
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.View.WorldMap.Mediators
{
    public class SendTileAttackScreenMediator : BaseMediator
    {
        SendTileAttackScreen _ui;

        /// <summary>
        /// Set again on every refresh; null means no tile is at the target point.
        /// </summary>
        Tile _resTile;

        public SendTileAttackScreenMediator(SendTileAttackScreen ui)
        {
            _ui = ui;
            // Each handler is removed before it is added, so it is never subscribed twice;
            // OnDestroy removes both.
            _ui.OnAttack -= AttackTile;
            _ui.OnAttack += AttackTile;
            _ui.OnRecall -= RecallCommander;
            _ui.OnRecall += RecallCommander;
            
            RegisterEvents();
            // Refreshing here fills the screen at once instead of waiting for the first periodic
            // update.
            ManualRefresh();
        }

        void RecallCommander(int commanderId)
        {
            ConquerableTileService.RecallCommander(commanderId);
        }

        void AttackTile(MapPoint point, int withCommanderId, TravelPath path)
        {
            ConquerableTileService.SendCommander(point, withCommanderId, path);
        }

        public override void PeriodicUpdate()
        {
            base.PeriodicUpdate();
            RefreshTileDetails();
        }

        public void ManualRefresh()
        {
            RefreshTileDetails();
        }

        void RefreshTileDetails()
        {
            MapPoint point = _ui.TargetPoint;
            _resTile = RealmService.GetRealmData().GetTile(point.X, point.Y);
            if (_resTile != null)
            {
                ResourceTileDescriptor desc = _resTile.ConquerableTileData.GetConquerableTileDescriptor<ResourceTileDescriptor>();
                // Amount still on the tile, for example a Count of 500 with 120 collected gives
                // 380.
                int amountPathToRevealSoFar = desc.Count - desc.CollectedAmount;

                // Stays 0 unless the tile is held by the player and its commander is currently
                // gathering.
                float tileCarryCapacityProgress = 0f;
                if (_resTile.ConquerableTileData.State == ConquerableTileState.OCCUPIEDBYME)
                {
                    CommanderData commanderData = CommanderService.GetCommander(_resTile.ConquerableTileData.CommanderId);
                    if (commanderData != null && commanderData.Commander != null)
                    {
                        if (commanderData.Commander.State == CommanderState.GATHERING)
                        {
                            tileCarryCapacityProgress = commanderData.CarryCapacityProgress;
                        }
                    }
                }

                _ui.UpdateTile(_resTile, amountPathToRevealSoFar, tileCarryCapacityProgress);
            }
            else
            {
                // A missing tile is read as depleted, so a tile that vanished between updates
                // lands here.
                _ui.TileMustHaveDepleted();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            _ui.OnAttack -= AttackTile;
            _ui.OnRecall -= RecallCommander;
        }
    }
}
