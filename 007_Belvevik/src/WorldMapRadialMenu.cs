/// <summary>
/// Base for world-map radial menus. It holds the sprite names that subclasses return as segment
/// icons; the kick and leave icons share one sprite name. SetSettlementCrest turns on the center
/// icon and has its SigilSpriteController set up the given user's sigil with the kingdom name.
/// </summary>
public abstract class WorldMapRadialMenu : RadialMenu, IRadialMenu, IWorldMapRadialMenu
{

	protected const string ATTACK_ICON = "icons_20px_attack";
	protected const string SCOUT_ICON = "icon_20px_scout";
	protected const string BOOKMARK_ICON = "icons_20px_bookmark";
	protected const string SHIELD_ICON = "icons_20px_shield";
	protected const string WATCHTOWER_ICON = "icons_20px_watchtower";
	protected const string MOVEKINGDOM_ICON = "icons_20px_move";
	protected const string MAIL_ICON = "icons_20px_mail";
	protected const string SETTLMENT_ICON = "icons_20px_settlement";
	protected const string DUMMY_ICON = "";
	protected const string ALLIANCE_CREATE_ICON = "alliance_create";
	protected const string ALLIANCE_LEAVE_ICON = "alliance_leave";
	protected const string ALLIANCE_JOIN_ICON = "alliance_join";
	protected const string ALLIANCE_DECIDE_ICON = "alliance_decision";
	protected const string ALLIANCE_KICK_ICON = "alliance_leave";


	public void SetSettlementCrest(string userID, string kingdomName)
	{
		_centerIcon.gameObject.SetActive(true);
		_centerIcon.GetComponent<SigilSpriteController>().SetupSigilOwner(userID, kingdomName, true);
	}


}
