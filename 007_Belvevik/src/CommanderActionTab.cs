/*
 * Builds and shows a row of action buttons for the commander in one roster slot. SetCommanderData
 * rebuilds the row from the commander's state. CommanderWasSelected then shows the row for the
 * matching slot, clicks its only button directly, or hides it. Each button reports its action, the
 * tab's Index and the commander id through ActionCallback. Callers set AutoSelection and
 * DefenseScreenOpen beforehand to steer these choices.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;

public class CommanderActionTab : MonoBehaviour
{
	public delegate void CommanderActionDelegate(CommanderActionButton.CommanderActions action, int rosterIndex, int commanderId);

	[SerializeField] private GameObject _centeredBackground;
	[SerializeField] private DigitWidgetContainer _row;
	[SerializeField] private GameObject _holder;

	public CommanderActionDelegate ActionCallback;
	
	/// <summary>
	/// The state the row was last built for; a different state triggers a rebuild.
	/// </summary>
	private CommanderState _lastState;
	
	private int _commanderId;
	private int _numberActions;
	
	public int NumberActions {  get { return _numberActions; } }
	
	/// <summary>
	/// Kept so a one-button row can be triggered without showing the tab.
	/// </summary>
	private GameObject _firstActionButton = null;
	
	private bool _firstSet = true;

	public void StatusButtonClicked(GameObject statusButton)
	{
	}
	
	public void Show()
	{
		_holder.SetActive(true);
		_row.ForceReposition( false );
	}

	public void Hide()
	{
		_holder.SetActive(false);
	}
	
	public int Index { get; set; }
	public bool DefenseScreenOpen { get; set; }
	
	/// <summary>
	/// Reads the action from the clicked button and adds this tab's Index and the stored commander
	/// id. Clicks are dropped while no callback is set.
	/// </summary>
	private void ActionButonPressed(GameObject actionButton)
	{
		if(ActionCallback != null)
		{
			CommanderActionButton comp = actionButton.GetComponent<CommanderActionButton>();
			
			ActionCallback(comp.GetAction(), Index, _commanderId );
		}
	}

	public bool AutoSelection { get; set; }
	
	/// <summary>
	/// Any open overlay counts, whichever screen it is.
	/// </summary>
	private bool AnyScreenOpen()
	{
		return ClientSingleton.Instance.UIStateManager.GetUIOverlayCount() > 0;
	}
	
	public void CommanderWasSelected( CommanderData data )
	{
		// A null selection, or a selection for another slot, hides this tab.
		if(data != null && data.RosterSlot.Index == Index)
		{
			SetCommanderData( data );
			
			// With one action, no auto-selection and no overlay open, the tab is not shown.
			// Instead the first button's click handler runs at once, as if it were pressed.
			if(AutoSelection || _numberActions > 1 || AnyScreenOpen())
			{
				Show();
			}
			else
			{
				_firstActionButton.GetComponent<CommanderActionButton>().Listener.onClick( _firstActionButton );
			}
		}
		else
		{
			Hide();
		}
		
		// AutoSelection applies to a single selection only.
		AutoSelection = false;
	}
	
	private void AddDivider(List<GameObject> rowItems)
	{
		// Dividers use the background's atlas in white at 35% opacity and sit 10 units lower. They
		// add nothing to totalWidth.
		Divider divider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
		divider.SpriteAtlas = _centeredBackground.GetComponent<UISprite>().atlas;
		divider.SpriteColor = new Color(1, 1, 1, 0.35f);
				
		divider.SizePixelSize(2, 40, true, -10, Divider.FivePointPivot.Top);
		
		divider.Image.transform.localPosition = new Vector3(0, -10);
				
		rowItems.Add(divider.gameObject);
	}
	
	public void SetCommanderData(CommanderData data, bool forceUpdate = false)
	{
		// The id is updated on every call, even when the buttons are not rebuilt.
		_commanderId = data.Id;
		
		// if we've already done so, do not destroy and recreate the buttons --- can cause issues with button clicking
		if( forceUpdate || _firstSet || data.Commander.State != _lastState)
		{
			// A rebuild happens only when forced, on the first call, or after a state change. A
			// change in DefenseScreenOpen alone needs forceUpdate to swap the defence button.
			_firstSet = false;
			_lastState = data.Commander.State;
		
			_numberActions = 0;
			_firstActionButton = null;
		
			// Removes the previous buttons before the new ones are added.
			_row.ClearWidgets(true);
		
			int totalWidth = 0;
			
			List<GameObject> rowItems = new List<GameObject>();
			
			GameObject firstButton = Utilities.InstantiatePrefab("CommanderActionButton");
			_firstActionButton = firstButton;
			CommanderActionButton firstComponent = firstButton.GetComponent<CommanderActionButton>();
			
			// The commanders-screen button comes first in every rebuilt row, so a row has at least
			// one action.
			firstComponent.Setup(CommanderActionButton.CommanderActions.ShowInCommandersScreen);
			firstComponent.Listener.onClick += ActionButonPressed;
			
			rowItems.Add(firstButton);
			// Each button adds 78 units of width.
			totalWidth += 78;
			_numberActions++;
			
			// if is in a defense, then allow a quick method of accessing and removing from defenses
			// (otherwise, the player would need to load up the defenses screen, choose it, and then press remove)
			if(data.Commander.State == CommanderState.DEFENDING)
			{
				// A defending commander gets a remove button while the defence screen is open, or
				// a button that opens that screen otherwise.
				AddDivider(rowItems);
					
				GameObject removeButton = Utilities.InstantiatePrefab("CommanderActionButton");
				CommanderActionButton removeComponent = removeButton.GetComponent<CommanderActionButton>();
				removeComponent.Setup((DefenseScreenOpen? CommanderActionButton.CommanderActions.RemoveFromDefenses : CommanderActionButton.CommanderActions.ShowDefencesScreen));
				removeComponent.Listener.onClick += ActionButonPressed;
				rowItems.Add(removeButton);
				totalWidth += 78;
				_numberActions++;
			}
			
			if( data.Commander.State == CommanderState.HOLDING ||
				data.Commander.State == CommanderState.GATHERING ||
				data.Commander.State == CommanderState.ATTACKING ||
				data.Commander.State == CommanderState.TRAVELLING ||
				data.Commander.State == CommanderState.RETURNING)
			{
				// Commanders in any of these map states get a view-on-map button.
				AddDivider(rowItems);
					
				GameObject viewOnMapButton = Utilities.InstantiatePrefab("CommanderActionButton");
				CommanderActionButton viewOnMapComponent = viewOnMapButton.GetComponent<CommanderActionButton>();
				viewOnMapComponent.Setup(CommanderActionButton.CommanderActions.ViewOnMap);
				viewOnMapComponent.Listener.onClick += ActionButonPressed;
				rowItems.Add(viewOnMapButton);
				totalWidth += 78;
				_numberActions++;
			}

			// Recall is offered for a subset of the map states; RETURNING and ATTACKING
			// get no recall.
			if( data.Commander.State == CommanderState.GATHERING ||
				data.Commander.State == CommanderState.HOLDING ||
				data.Commander.State == CommanderState.TRAVELLING)
			{
				// Only gathering, holding and travelling commanders get this button.
				AddDivider(rowItems);
				
				GameObject recallButton = Utilities.InstantiatePrefab("CommanderActionButton");
				CommanderActionButton recallComponent = recallButton.GetComponent<CommanderActionButton>();
				recallComponent.Setup(CommanderActionButton.CommanderActions.Recall);
				recallComponent.Listener.onClick += ActionButonPressed;
				rowItems.Add(recallButton);
				totalWidth += 78;
				_numberActions++;
			}
			
			// Centres the row at x = -39 - (totalWidth - 78) / 2. One button (78) gives -39, and
			// three buttons (234) give -117.
			_row.transform.localPosition = new Vector3(-39 + ((totalWidth - 78) * -0.5f), _row.transform.localPosition.y, 1);

			// The background spans the buttons' total width, which leaves dividers out.
			_centeredBackground.GetComponent<UISprite>().width = Mathf.RoundToInt(totalWidth);

			// Buttons and dividers are added in the order they were collected.
			_row.AddWidgetsInOrder(rowItems, true);

			// reposition (factoring out items that don't result in a full size width
			_row.ForceReposition( false );
		}
	}
}
