/*
 * Gathers the endpoint names used for requests to the game server as static readonly strings,
 * grouped by area: map, player sync, static models, commanders, military, districts and tasks,
 * market, battles, tiles, scouting, crafting, notifications, info, rewards, sigils and alliances.
 * Most are single path segments; the info and alliance ones contain slashes, and several alliance
 * ones carry a {0} placeholder meant for string.Format. Because these are readonly fields rather
 * than const, callers read the value at run time instead of having it baked in when they compile.
 */
namespace Belvevik.Kotr.Model
{
	public static class GameServerEndpoints
	{
		public static readonly string MAP_GET_STATIC_GRID = "get_static_grid";
		public static readonly string MAP_GET_DYNAMIC_GRID = "get_grid";

		/// <summary>
		/// The game sync request goes to the player state endpoint.
		/// </summary>
		public static readonly string GAME_SYNC_DATA = "get_player_state";
		
		public static readonly string STATIC_MODEL = "static_model";
		public static readonly string STATIC_MODEL_CRAFTING = "static_crafting_model";
		
		public static readonly string COMMANDER_INSURE_KILLSTREAK = "insure_kill_streak";
		public static readonly string COMMANDER_GET_BREAKDOWN = "commander_breakdown";
		public static readonly string COMMANDER_UNLOCK = "unlock_commander";
		public static readonly string COMMANDER_DEACTIVATE = "deactivate_commander";
		public static readonly string COMMANDER_ACTIVATE = "activate_commander";
		public static readonly string COMMANDER_HEAL = "heal_army";
		public static readonly string COMMANDER_SPEEDUP_HEAL = "speedup_healing";
		public static readonly string COMMANDER_RECALL = "recall_commander";
		public static readonly string COMMANDER_BUY_XP = "buy_commander_exp";
		public static readonly string COMMANDER_UPDATE_SQUAD = "update_squad";
		
		public static readonly string MILITARY_DISBAND_TROOPS = "disband_troops";

		public static readonly string DISTRICT_REPAIR = "repair_district";
		public static readonly string DISTRICT_REPAIR_WALL = "repair_wall";
		public static readonly string DISTRICT_HARVEST = "harvest_district";
		public static readonly string TASK_START = "start_task";
		/// <summary>
		/// Callers must use this constant; its value does not follow the field name.
		/// </summary>
		public static readonly string TASK_COLLECT = "awk_task";
		public static readonly string TASK_SPEEDUP = "speedup_task";
		public static readonly string UNLOCK_QUEUE_SLOT = "unlock_queue_slot";

		public static readonly string MARKET_BUY_SILVER = "buy_silver";
		public static readonly string MARKET_BUY_RES = "buy_res";
		
		public static readonly string BATTLE_FETCH_RESULTS = "get_battle_results";
		public static readonly string BATTLE_CREATE = "create_battle";
		public static readonly string BATTLE_CREATE_PVE = "initiate_pve_attack";
		public static readonly string BATTLE_GET_BATTLES = "get_battles";
		
		public static readonly string CONQ_TILE_RECALL = "recall_stationed_squad";
		public static readonly string CONQ_TILE_LOAD_SHRINES_TILES = "get_shrine_tiles";
		public static readonly string CONQ_TILE_SEND_ARMY = "conquer_tile";
		
		public static readonly string SCOUT_SEND = "initiate_scout";
		public static readonly string SCOUT_GET_REPORTS = "get_scout_reports";
		
		public static readonly string CRAFTING_EQUIP_ITEM = "equip_item";
		public static readonly string CRAFTING_RENT_SLOT = "unlock_commander_loot_slot";
		public static readonly string CRAFTING_OPEN_CHEST = "open_chest";
		public static readonly string CRAFTING_COLLECT_LOOT = "collect_loot";
		public static readonly string CRAFTING_SELL_ITEMS = "sell_inventory_items";
		public static readonly string CRAFTING_REFINE = "refine";
		public static readonly string CRAFTING_CRAFT = "craft_item";
		public static readonly string CRAFTING_EXTEND_INVENTORY = "extend_inventory";

		public static readonly string NOTIFICATION_ACKNOWLEDGE = "acknowledge_notifications";
		
		public static readonly string INFO_KINGDOM = "kingdom_info";
		/// <summary>
		/// Contains a slash, so it is a nested path rather than a single segment.
		/// </summary>
		public static readonly string INFO_ALLIANCE = "alliance/list";

		
		public static readonly string MAP_MOVE_UP_WORLD = "move_up_world";
		public static readonly string MAP_RELOCATE_KINGDOM = "relocate_kingdom_position";
		public static readonly string MAP_GET_PATHS = "get_public_paths";
		public static readonly string MAP_GET_INFO = "get_map_info";
		
		public static readonly string REWARD_CLAIM = "claim_reward";

		public static readonly string ACKNOWLEDGE_STATE = "acknowledge_state";

		public static readonly string SIGIL_SET = "update_sigil";

		/// <summary>
		/// The bare alliance path; the other alliance endpoints extend it with further segments.
		/// </summary>
		public static readonly string ALLIANCE_CREATE = "alliance";
		/// <summary>
		/// Must be passed through string.Format with one argument, e.g.
		/// string.Format(ALLIANCE_JOIN, "42") gives "alliance/42/join"; sent unformatted, the
		/// literal braces would go into the path.
		/// </summary>
		public static readonly string ALLIANCE_JOIN = "alliance/{0}/join";
		/// <summary>
		/// Accept, reject and kick put the formatted argument at the end of the path.
		/// </summary>
		public static readonly string ALLIANCE_ACCEPT = "alliance/accept/{0}";
		public static readonly string ALLIANCE_REJECT = "alliance/reject/{0}";
		/// <summary>
		/// Takes no argument, unlike the neighbouring alliance endpoints.
		/// </summary>
		public static readonly string ALLIANCE_LEAVE = "alliance/leave";
		public static readonly string ALLIANCE_KICK = "alliance/kick/{0}";
		public static readonly string SKIP_TUTORIAL = "skip_tutorial";
	}
}
