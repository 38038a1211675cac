/*
 * One action button of a commander tab. Setup stores the action and shows a matching icon on the
 * background sprite; for GoldAction it shows a separate gold button instead. Awake applies the
 * stored action, which defaults to ShowInCommandersScreen, so a new button shows the commander
 * icon until Setup is called again.
 */
using UnityEngine;
using Belvevik.Shared.Utility;

public class CommanderActionButton : MonoBehaviour 
{
	public enum CommanderActions
	{
		ShowInCommandersScreen = 0,
		ShowDefencesScreen,
		RemoveFromDefenses,
		ViewOnMap,
		Recall,
		GoldAction,
		Swap
	}
	
	[SerializeField] private UISprite _background;
	[SerializeField] private UINetworkImageButton _goldButton;
	
	/// <summary>
	/// CommanderActionTab subscribes to this listener's onClick, and can also invoke it directly to
	/// simulate a press.
	/// </summary>
	public UIEventListener Listener;
	
	private CommanderActions _action = CommanderActions.ShowInCommandersScreen;
	
	public CommanderActions GetAction() { return _action; }
	
	private void Awake()
	{
		Setup(_action);
	}
	
	public void Setup(CommanderActions action)
	{
		// GetAction returns this stored value, and the tab uses it to tell its buttons apart.
		_action = action;
		
		// The gold button starts hidden and the background shown on every call; only GoldAction
		// shows the gold button and hides the background.
		_goldButton.gameObject.SetActive(false);
		_background.gameObject.SetActive(true);
		
		switch(_action)
		{
			case CommanderActions.ShowInCommandersScreen:
				_background.ChangeSprite("icon_footer_commander");
				break;
				
			case CommanderActions.RemoveFromDefenses:
				_background.ChangeSprite("icon_defense_remove");
				break;
				
			case CommanderActions.ShowDefencesScreen:
				_background.ChangeSprite("icon_footer_defense");
				break;
				
			case CommanderActions.ViewOnMap:
				_background.ChangeSprite("icon_footer_map");
				break;
				
			case CommanderActions.Recall:
				_background.ChangeSprite("icon_footer_recall");
				break;
					
			case CommanderActions.Swap:
				_background.ChangeSprite("icon_footer_swap");
				break;
				
			case CommanderActions.GoldAction:
				_background.gameObject.SetActive(false);
				_goldButton.gameObject.SetActive(true);
				break;
		}
	}
	
}
