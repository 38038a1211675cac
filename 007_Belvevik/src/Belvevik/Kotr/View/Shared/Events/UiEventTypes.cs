/*
 * Collects the string names of UI events: button and form actions, asset loading, upgrades,
 * harvest and silver conversion, worker and military spawning, maintenance, kingdom tile selection
 * and map panning, and battles and their reports. Each value is spelled the same as its constant's
 * name.
 */
namespace Belvevik.Kotr.View.Shared.Events
{
	/// <summary>
	/// The members are const, so their values are compiled into any code that references them, and
	/// changing a value means rebuilding those callers. Keep every value distinct, or two event
	/// names would compare as equal.
	/// </summary>
	public class UiEventTypes
	{
		public const string BUTTON_CLICKED = "BUTTON_CLICKED";
		
		public const string FORM_SUBMITTED = "FORM_SUBMITTED";
		
		public const string REQUEST_DYNAMIC_LOAD = "REQUEST_DYNAMIC_LOAD";
		
		public const string INIT_ASSET_LOADER = "INIT_ASSET_LOADER";
		
		public const string START_UPGRADE_BUTTON_CLICKED = "START_UPGRADE_BUTTON_CLICKED";
		
		public const string CANCEL_UPGRADE_BUTTON_CLICKED = "CANCEL_UPGRADE_BUTTON_CLICKED";
		
		public const string UPGRADE_WORKERS_CHANGED = "UPGRADE_WORKERS_CHANGED";
		
		public const string SUBMIT_HARVEST = "SUBMIT_HARVEST";
		
		public const string SUBMIT_SILVER_CONVERSION_SLIDER = "SUBMIT_SILVER_CONVERSION_SLIDER";
		
		public const string SUBMIT_WORKER_SLIDER = "SUBMIT_WORKER_SLIDER";
		
		public const string SPAWN_WORKERS = "SPAWN_WORKERS";
		
		public const string SPAWN_MILITARY = "SPAWN_MILITARY";
		
		public const string CANCEL_MILITARY_SPAWN = "CANCEL_MILITARY_SPAWN";
		
		public const string CANCEL_WORKER_SPAWN = "CANCEL_WORKER_SPAWN";
		
		public const string DISBAND_MILITARY_UNITS = "DISBAND_MILITARY_UNITS";
		
		public const string PAY_MAINTENANCE = "PAY_MAINTENANCE";
		
		public const string SETTLEMENT_WORKERS_CHANGED = "SETTLEMENT_WORKERS_CHANGED";
		
		public const string SELECT_KINGDOM_TILE = "SELECT_KINGDOM_TILE";
		
		public const string GRID_PAN_EVENT = "GRID_PAN_EVENT";
		
		public const string SUBMIT_BATTLE = "SUBMIT_BATTLE";
		
		public const string BATTLE_REPORTS_CLICKED = "BATTLE_REPORTS_CLICKED";
		
		public const string MARK_BATTLE_REPORTS = "MARK_BATTLE_REPORTS";
		
		public const string GET_PENDING_BATTLES = "GET_PENDING_BATTLES";
	}
}
