/*
 * Mediates a shrine attack screen. The constructor routes the screen's attack and recall events to
 * ConquerableTileService. Each periodic or manual refresh reads the tile at the screen's target
 * point from realm data and passes it to the screen, along with the carry fill of a gathering
 * commander. OnDestroy detaches both event handlers, so the screen stops calling into this
 * mediator.
 */
using System.Collections.Generic;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Buffs;

namespace Belvevik.Kotr.View.WorldMap.Mediators
{
	public class ShrineAttackScreenMediator : BaseMediator
	{
		private ShrineAttackScreen _ui;
		private Tile _conqTile;
		public ShrineAttackScreenMediator (ShrineAttackScreen ui) : base ()
		{
			_ui = ui;
			// The handler is removed before it is added, so building the mediator again on the
			// same screen still leaves one subscription and a press sends one request.
			_ui.OnAttack -= AttackTile;
			_ui.OnAttack += AttackTile;
			
			_ui.OnRecall -= RecallCommander;
			_ui.OnRecall += RecallCommander;

			RegisterEvents();
			ManualRefresh();
		}

		public void RequestShrineData(Tile tile, PlayerAggregateCallback callback)
		{
			// Nothing is looked up when there is no callback or no occupying player; in that case
			// the callback is never invoked.
			if (callback == null || !tile.IsConquerable() || !tile.ConquerableTileData.IsOccupied)
			{
				return;
			}

			InfoAggregratorService.GetAggregatePlayerInfo(tile.ConquerableTileData.UserId, callback, false);
		}
		
		private void RecallCommander(int commanderId)
		{
			ConquerableTileService.RecallCommander(commanderId);
		}
		
		private void AttackTile(MapPoint point, int withCommanderId, TravelPath path)
		{			
			ConquerableTileService.SendCommander(point, withCommanderId, path);
		}

		public override void PeriodicUpdate ()
		{
			base.PeriodicUpdate ();
			RefreshTileDetails();
		}

		public void ManualRefresh()
		{
			RefreshTileDetails();
		}

		private void RefreshTileDetails()
		{
			MapPoint mapPoint = _ui.TargetPoint;
			Refresh();
			_conqTile = RealmService.GetRealmData().GetTile(mapPoint.X, mapPoint.Y);
			if (_conqTile != null)
			{
				float commanderFill = 0f;
				// The fill stays 0 unless the local player holds the tile and its commander is
				// gathering. For example, another player's tile, or a commander in any other
				// state, shows an empty bar.
				if (_conqTile.ConquerableTileData.State == ConquerableTileState.OCCUPIEDBYME)
				{
					CommanderData commander = CommanderService.GetCommander(_conqTile.ConquerableTileData.CommanderId);
					if (commander != null && commander.Commander != null && commander.Commander.State == CommanderState.GATHERING)
					{
						commanderFill = commander.CarryCapacityProgress;
					}
				}

				_ui.UpdateTile (_conqTile, commanderFill);
			}
		}

		public List<BuffInfo> GetBuffs(int buffId)
		{
			return BuffService.GetBuffInfo(buffId);
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			_ui.OnAttack -= AttackTile;
			_ui.OnRecall -= RecallCommander;
		}
	}
}
