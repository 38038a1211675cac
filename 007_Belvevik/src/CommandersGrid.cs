/*
 * Keeps a grid of commander status buttons in sync with commander data and reports selection,
 * change, add and remove events to subscribers. A mediator created in InitWidgetMediator pushes
 * CommanderData into UpdateCommanderFromModel, which finds or lazily creates the matching button
 * through CreateOrGetCommander and then picks the locked, unrostered or normal display. Clicks on
 * any button land in StatusButtonClicked, which makes the selection radio-style across
 * _commandersArr. Updates that arrive while the component is disabled are dropped, so no buttons
 * are created for them.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility;
using UnityEngine;
using Logger = Belvevik.Lumberjack.Logger;

/// <summary>
/// The four delegate types are kept as single multicast fields; every Subscribe method removes the
/// callback before adding it, so subscribing the same callback twice still calls it once per event.
/// </summary>
public class CommandersGrid : MediatedUi, IMediatedWidget
{
    public delegate void CommanderChangeHandler(CommanderData commander);
	public delegate void OnCommanderSelect(CommanderData commander);
	public delegate void OnCommanderAdd(int commanderId, int index);
	public delegate void OnCommanderRemove(int commanderId, int index);
    
    [SerializeField]
    private Transform _buttonHolder;
    [SerializeField]
    private List<StatusButton> _commandersArr = new List<StatusButton>();
    
    public static int COMMANDERS_SIZE = 8;

    private CommanderChangeHandler _onCommanderChange;
    private OnCommanderSelect _onCommanderSelect;
    private OnCommanderAdd _onCommanderAdd;
    private OnCommanderRemove _onCommanderRemove;
	
	private bool _enabled;
	
	/// <summary>
	/// Needs at least one button in _commandersArr. The first button is selected and subscribers
	/// get the first entry of CommanderService.GetAllCommanders(), not the data read from that
	/// button.
	/// </summary>
	public void SelectDefaultCommander()
	{
		foreach (StatusButton button in _commandersArr)
        {
            button.Selected = false;
        }
        
        // Select the first one
        _commandersArr[0].Selected = true;
		
		if (_onCommanderSelect != null)
		{
			_onCommanderSelect(CommanderService.GetAllCommanders()[0]);
		}
	}
    
    /// <summary>
    /// Any click selects the clicked button and clears the rest, but subscribers hear about it only
    /// when the button's view is in GridView state.
    /// </summary>
    void StatusButtonClicked(GameObject go)
    { 
        Logger.LogUi(LogLevel.DEBUG, "Big commander GRID button clicked");
        CommanderStateView state = go.GetComponent<CommanderStateView>();
            
        foreach (StatusButton button in _commandersArr)
        {
            button.Selected = false;
        }
                    
        state.GetComponent<StatusButton>().Selected = true;
        
        if (_onCommanderSelect != null && state.ViewState == CommanderStateView.State.GridView)
        {
            _onCommanderSelect(CommanderService.GetCommander(state.CommanderId));
        }
    }

    public void SubscribeCommandersChange(CommanderChangeHandler callback)
    {
        _onCommanderChange -= callback;
        _onCommanderChange += callback;
    }
    
    public void SubscribeCommanderSelect(OnCommanderSelect callback)
    {
        _onCommanderSelect -= callback;
        _onCommanderSelect += callback;
    }
    
    public void SubscribeCommanderAdd(OnCommanderAdd callback)
    {
        _onCommanderAdd -= callback;
        _onCommanderAdd += callback;
    }
    
    public void SubscribeCommanderRemove(OnCommanderRemove callback)
    {
        _onCommanderRemove -= callback;
        _onCommanderRemove += callback;
    }

    #region IMediatedWidget impl
    public void InitWidgetMediator()
    {
        // Sets UpdateInterval to 1 on the mediated base.
        _mediator = new CommandersGridMediator(this);
        UpdateInterval = 1f;
    }

    public void DestroyWidgetMediator()
    {
        RemoveMediator();
    }
    #endregion

    /// <summary>
    /// Matches on CommanderId with a linear scan. When nothing matches, a new button is built,
    /// parented under _buttonHolder with zero offset and unit scale, and wired to
    /// StatusButtonClicked.
    /// </summary>
    private CommanderStateView CreateOrGetCommander(CommanderData commander)
    {
        foreach (StatusButton button in _commandersArr)
        {
            CommanderStateView state = button.GetComponent<CommanderStateView>();

            if (state.CommanderId == commander.Id)
            {
                return state;
            }
        }
		
		StatusButton newButton = Utilities.InstantiatePrefab("CommanderStatusButton").GetComponent<StatusButton>();
        newButton.transform.parent = _buttonHolder;
        newButton.transform.localPosition = Vector3.zero;
        newButton.transform.localScale = Vector3.one;
            
        newButton.onClick += StatusButtonClicked;
		
        CommanderStateView newState = newButton.GetComponent<CommanderStateView>();
            
        newState.SetState(CommanderStateView.State.GridView);
        newState.SetCommanderData(commander);
        newState.ShowNoButton(); 
		
		// Count is read before the Add below, so only the very first button created starts out
		// selected, and only that one fires the select callback here.
		newButton.Selected = _commandersArr.Count ==  0 ? true : false;
		
		if (_onCommanderSelect != null && newButton.Selected)
		{
			_onCommanderSelect(commander);
		}

        // Asks the UIGrid to lay out its children again so the new button gets a slot.
        _buttonHolder.GetComponent<UIGrid>().repositionNow = true;
        _commandersArr.Add(newButton);
        return newState;
    }
	
	private void OnEnable()
	{
		_enabled = true;
	}
	
	private void OnDisable()
	{
		_enabled = false;
	}

    /// <summary>
    /// The change callback fires before the view is updated. Locked takes priority over unrostered;
    /// only a rostered, unlocked commander gets its data pushed into the view again.
    /// </summary>
    public void UpdateCommanderFromModel(CommanderData commanderData)
    {
		if (!_enabled)
		{
			return;
		}
		
        CommanderStateView state = CreateOrGetCommander(commanderData);

        if (_onCommanderChange != null)
        {
            _onCommanderChange(commanderData);
        }
		
        if (commanderData.IsLocked)
        {
            state.ShowLockedState();
        }
        else if (!commanderData.IsRostered)
        {
            state.ShowRosteredGridState();
        }
        else
        {
            state.SetCommanderData(commanderData);
        }
    }
}
