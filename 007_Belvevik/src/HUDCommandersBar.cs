/*
 * Drives a HUD strip of six commander status buttons. Awoken builds the buttons and their optional
 * action tabs. UpdateSizesAndPositions works out how many fit the screen width, and
 * CullStatusButtons shows only that window, as a left-aligned or right-aligned view the arrow
 * buttons switch between, refreshing each shown button from CommanderService. Roster data also
 * arrives through the public UpdateCommanderFromModel and SetNumCommandersRostered, and selections
 * go out through three subscribable callbacks. UI shown and hidden events move the bar off-screen
 * or back, and tab actions go to the mediator or open the Commanders, Defenses or map views.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.Events;
using Belvevik.StateManager.Client.Events;
using Screen = UnityEngine.Screen;
using TransitionManager = Belvevik.Kotr.Events.TransitionManager;

/// <summary>
/// Lays out, scrolls and selects the HUD commander buttons, passing commander actions to its
/// HudCommandersBarMediator.
/// </summary>
public class HudCommandersBar : MediatedUi, IUIManaged, IMediatedWidget
{
	/// <summary>
	/// Signature shared by the selected-commander and holding-change callbacks; both receive the
	/// commander's current data.
	/// </summary>
	public delegate void CommanderChangeHandler(CommanderData commander);
	/// <summary>
	/// Signature of the selection callback; it receives null when a selection is cleared or an
	/// empty slot is clicked.
	/// </summary>
	public delegate void OnCommanderSelect(CommanderData commander);

	/// <summary>
	/// Parent of every status button; Add reparents each button here and LateUpdate repositions it.
	/// </summary>
	[SerializeField]
	private UIGrid _grid;
	[SerializeField]
	private Transform _leftHolder;
	[SerializeField]
	private Transform _rightHolder;
	
	/// <summary>
	/// Its clipRange is set to the scroller width in UpdateSizesAndPositions, so buttons outside
	/// the window are masked.
	/// </summary>
	[SerializeField]
	private UIPanel _maskingPanel;

	/// <summary>
	/// Resized to the total width used, buttons reserve plus scroller.
	/// </summary>
	[SerializeField]
	private UISprite _bgSprite;

	/// <summary>
	/// Left arrow; clicking it returns the grid to offset zero, the start of the strip.
	/// </summary>
	[SerializeField]
	private UIImageButton _leftButton;
	/// <summary>
	/// Right arrow; clicking it shifts the grid left so the last buttons come into view.
	/// </summary>
	[SerializeField]
	private UIImageButton _rightButton;

	/// <summary>
	/// Counter badge for how many commanders lie off the left edge; it is shown only after
	/// scrolling right.
	/// </summary>
	[SerializeField]
	private GameObject _leftCircleHolder;
	[SerializeField]
	private UILabel _leftCircleNumber;

	/// <summary>
	/// Counter badge for how many rostered commanders lie off the right edge.
	/// </summary>
	[SerializeField]
	private GameObject _rightCircleHolder;
	[SerializeField]
	private UILabel _rightCircleNumber;

	[SerializeField]
	private GameObject _statusButtonPrefab;

	/// <summary>
	/// Filled with COMMANDERS_SIZE instantiated buttons in Awoken; the index in this array matches
	/// the roster slot index used by CullStatusButtons and UpdateCommanderFromModel.
	/// </summary>
	[SerializeField]
	private HUDCommanderStatusButton[] _commandersArr = new HUDCommanderStatusButton[COMMANDERS_SIZE];

	//Commanders shown
	[SerializeField]
	private GameObject _commanderActionTabPrefab;


	/// <summary>
	/// Also feeds each action tab's CommanderWasSelected, which Awoken subscribes, so tabs track
	/// the current selection.
	/// </summary>
	private OnCommanderSelect _onCommanderSelect;
	/// <summary>
	/// Fired from UpdateCommanderFromModel when refreshed data arrives for the commander whose id
	/// equals _selectedCommanderId.
	/// </summary>
	private CommanderChangeHandler _onSelectedCommanderChange;
	/// <summary>
	/// Fired when a commander is healing now, or was last recorded as healing in
	/// _previousStateForCommander.
	/// </summary>
	private CommanderChangeHandler _onCommanderHoldingChange;

	//SELECTED COMMANDER ID 
	int _selectedCommanderId = -4;

	//Is in use by the commander screen or no?
	bool _inUse = true;

	//Should this be reposition?
	bool _refresh = false;
	/// <summary>
	/// Number shown in the left badge; see the worked example in UpdateSizesAndPositions.
	/// </summary>
	private int _lhsCommandersNumber;
	/// <summary>
	/// Number shown in the right badge; zero whenever every rostered commander fits.
	/// </summary>
	private int _rhsCommandersNumber;

	//SCROLLING ZONE
	private int _spaceTakenByCommandersScroller;

	/// <summary>
	/// Full strip width for all six buttons: 6 * 74 + 5 * 10 = 494 at scale 1, set by
	/// UpdateConstSizesByScale.
	/// </summary>
	private int COMMANDERS_SCROLLING_WIDTH;
	/// <summary>
	/// Grid offset to use on the next layout; zero means the strip is at its start.
	/// </summary>
	private Vector3 _currResetPosition = Vector3.zero;

	/// <summary>
	/// Unscaled layout sizes in UI units; UpdateConstSizesByScale derives the working copies below
	/// from them.
	/// </summary>
	const int ORIGINAL_TOTAL_SCREEN_SPACE_UNAVAILABLE = 497;
	const int ORIGINAL_SPACE_RESERVED_FOR_BUTTONS = 50 + 20;
	const int ORIGINAL_LHS_PADDING_FOR_HOLDER = 35;
	const int ORIGINAL_COMMANDER_ICON_WIDTH = 74;
	const int ORIGINAL_COMMANDER_ICON_SPACING = 10;

	/// <summary>
	/// Working sizes, rewritten on every layout pass from the ORIGINAL_ values times the scale.
	/// </summary>
	private int TOTAL_SCREEN_SPACE_UNAVAILABLE = ORIGINAL_TOTAL_SCREEN_SPACE_UNAVAILABLE;
	private int SPACE_RESERVED_FOR_BUTTONS = ORIGINAL_SPACE_RESERVED_FOR_BUTTONS;
	private int LHS_PADDING_FOR_HOLDER = ORIGINAL_LHS_PADDING_FOR_HOLDER;
	private int COMMANDER_ICON_WIDTH = ORIGINAL_COMMANDER_ICON_WIDTH;
	private int COMMANDER_ICON_SPACING = ORIGINAL_COMMANDER_ICON_SPACING;

	//Keeps record of the previous state of each commander to see those constantly changing their state to homebound
	private Dictionary<int, CommanderState> _previousStateForCommander;

	/// <summary>
	/// Number of status buttons and roster slots the bar handles; the layout never shows more than
	/// this.
	/// </summary>
	public const int COMMANDERS_SIZE = 6;

	//HOW MANY COMMANDERS ARE ROSTERED?
	int _numCommndersRostered;

	//WHAT'S THE MAX NUM OF COMMANDER BUTTONS IN THE SCROLLING AREA
	int _spaceForNumCommanders;

	//Commanders Hud atlas
	private UIAtlas _hudCommandersAtlas;

	/// <summary>
	/// Counts buttons whose GameObject is active, which after CullStatusButtons is the size of the
	/// visible window.
	/// </summary>
	public int VisibleCommanderCount
	{
		get
		{
			int cmdrCount = 0;
			for( int i = 0; i < _commandersArr.Length; i++ )
			{
				if( _commandersArr[i].gameObject.activeSelf )
				{
					cmdrCount++;
				}
			}
			return cmdrCount;
		}
	}

	/// <summary>
	/// Starts negative, and the selection paths only store ids above zero, so it matches no
	/// commander until one is chosen.
	/// </summary>
	public int SelectedCommanderId
	{
		get
		{
			return _selectedCommanderId;
		}
	}

	/// <summary>
	/// When true, layout assumes a 2000-wide screen and skips sending screen blockers, and tabs get
	/// DefenseScreenOpen set.
	/// </summary>
	public bool OverrideScreenSize { get; set; }
	/// <summary>
	/// When true, the Commanders screen opens as a centered animated panel, and the bar ignores UI
	/// shown and hidden events.
	/// </summary>
	public bool OpenCommandersScreenAsPanel { get; set; }

	#region BingoUI

	/// <summary>
	/// Removing before adding keeps a callback from being registered twice; with unSubscribe true
	/// the call only removes it.
	/// </summary>
	public void SubscribeCommanderHoldingChange(CommanderChangeHandler callback, bool unSubscribe = false)
	{
		_onCommanderHoldingChange -= callback;
		if (!unSubscribe)
		{
			_onCommanderHoldingChange += callback;
		}
	}

	/// <summary>
	/// Same remove-then-add pattern, so repeated subscription leaves one registration.
	/// </summary>
	public void SubscribeSelectedCommanderChange(CommanderChangeHandler callback, bool unSubscribe = false)
	{
		_onSelectedCommanderChange -= callback;
		if (!unSubscribe)
		{
			_onSelectedCommanderChange += callback;
		}
	}

	/// <summary>
	/// Same remove-then-add pattern for the selection callback.
	/// </summary>
	public void SuscribeCommanderSelect(OnCommanderSelect callback, bool unSubscribe = false)
	{
		_onCommanderSelect -= callback;
		if (!unSubscribe)
		{
			_onCommanderSelect += callback;
		}
	}
	#endregion

	//IUIMANAGED
	IUIStateManager _stateManager;
	/// <summary>
	/// Local position captured at the end of Awoken; the bar returns here after being pushed
	/// off-screen.
	/// </summary>
	Vector3 _initialPosition;

	/// <summary>
	/// Builds all buttons before Start runs the first layout, so CullStatusButtons always finds a
	/// full array.
	/// </summary>
	protected override void Awoken()
	{
		// Cached for use by the screen-blocker and UI-instantiation calls.
		_stateManager = ClientSingleton.Instance.UIStateManager;        
		UIEventListener.Get(_leftButton.gameObject).onClick += HandleLeftClick;
		UIEventListener.Get(_rightButton.gameObject).onClick += HandleRightClick;

		_hudCommandersAtlas = ClientSingleton.Instance.TextureManager.LoadOrGetAtlas( "ngui_atlases/commander_hud_atlas" );

		// Unsubscribing first means a second Awoken call does not double the handlers.
		LevelProgression.OnProvinceLevelupAccepted -= OnLevelProgressionEvent;
		LevelProgression.OnSpecialLevelupAccepted -= OnLevelProgressionEvent;
		LevelProgression.OnTutorialIntroDismissed -= OnLevelProgressionEvent;

		LevelProgression.OnProvinceLevelupAccepted += OnLevelProgressionEvent;
		LevelProgression.OnSpecialLevelupAccepted += OnLevelProgressionEvent;
		LevelProgression.OnTutorialIntroDismissed += OnLevelProgressionEvent;

		//INSTANTIATE COMMANDER ICONS BUTTONS
		for (int i = 0; i < COMMANDERS_SIZE; i++)
		{
			// Each button may get an action tab as a child, placed 40 right and 100 up from it,
			// hidden until its button is clicked.
			_commandersArr[i] = ((GameObject)Instantiate(_statusButtonPrefab)).GetComponent<HUDCommanderStatusButton>();
			if (_commanderActionTabPrefab != null && _commandersArr[i] != null)
			{
				GameObject tabGameObject = ((GameObject)Instantiate(_commanderActionTabPrefab));
				tabGameObject.transform.parent = _commandersArr[i].gameObject.transform;
				tabGameObject.transform.localPosition = new Vector3(40, 100, 0);
				tabGameObject.transform.localScale = Vector3.one;

				CommanderActionTab cmdTab = tabGameObject.GetComponent<CommanderActionTab>();
				// The tab reports its actions back with its own Index, which equals the button's
				// slot index.
				cmdTab.ActionCallback += PerformCommanderAction;
				cmdTab.Index = i;

				// The tab's click handler is added before the bar's own StatusButtonClicked, so it
				// is invoked first on each click.
				_commandersArr[i].EventListener.onClick += cmdTab.StatusButtonClicked;

				_onCommanderSelect += cmdTab.CommanderWasSelected;
				cmdTab.Hide();
			}
			// Every button gets the shared atlas, the bar's click handler and a cleared selection
			// before being parented to the grid.
			_commandersArr[i].HudCommandersAtlas = _hudCommandersAtlas;
			_commandersArr[i].EventListener.onClick += StatusButtonClicked;
			_commandersArr[i].Selected = false;
			
			// Add marks the grid for repositioning on the next LateUpdate.
			Add(_commandersArr[i].gameObject);
		}

		Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate += HandleScreenSizeChange;
		// Captured after setup and before any UI event can move the bar.
		_initialPosition = transform.localPosition;
	}

	/// <summary>
	/// Drops every subscriber to the bar's callbacks and removes its handlers from the static
	/// events, which would otherwise keep calling into a destroyed object.
	/// </summary>
	protected override void OnDestroy()
	{
		_onCommanderSelect = null;
		_onSelectedCommanderChange = null;
		_onCommanderHoldingChange = null;

		Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= HandleScreenSizeChange;
		
		UIStateManagerEvents.OnUIShownDelegate -= OnUIShown;
		UIStateManagerEvents.OnUIHiddenDelegate -= OnUIHidden;
		TransitionManager.OnSceneChange -= OnSceneChanged;

		LevelProgression.OnProvinceLevelupAccepted -= OnLevelProgressionEvent;
		LevelProgression.OnSpecialLevelupAccepted -= OnLevelProgressionEvent;
		LevelProgression.OnTutorialIntroDismissed -= OnLevelProgressionEvent;

		TransitionManager.OnSceneAdditiveLoading -= OnAdditiveSceneLoad;
		TransitionManager.OnSceneAdditiveUnloading -= OnAdditiveSceneUnload;

		base.OnDestroy();
	}

	/// <summary>
	/// Any named UI except the four attack and loot screens sends the bar to y -5000, off-screen,
	/// and marks it not in use; a null or empty id, or one of those four, keeps it in use. The HUD
	/// blocker flag follows _inUse either way.
	/// </summary>
	private void OnUIShown(string resourceId)
	{
		if (!OpenCommandersScreenAsPanel)
		{
			if (!string.IsNullOrEmpty(resourceId) && !resourceId.Equals("SendPVEAttackScreen") && ! resourceId.Equals("SendTileAttackScreen")
				&& ! resourceId.Equals("ShrineAttackScreen") && ! resourceId.Equals("CollectLootScreen"))
			{
				this.transform.localPosition = new Vector3(transform.localPosition.x, -5000, transform.localPosition.z);
				_inUse = false;
				_stateManager.SetHudBlockerInUse(_inUse);
			} else 
			{
				_inUse = true;
				_stateManager.SetHudBlockerInUse(_inUse);
			}
		}
	}

	
	
	/// <summary>
	/// Restores the bar only when nothing is left on top or no overlays remain. It then clears
	/// every selection, hides every tab and marks the bar in use again.
	/// </summary>
	private void OnUIHidden(string resourceId, string resourceIdOnTop)
	{
		if (!OpenCommandersScreenAsPanel)
		{
			if (string.IsNullOrEmpty(resourceIdOnTop) || _stateManager.GetUIOverlayCount() == 0)
			{
				this.transform.localPosition = _initialPosition;
				for (int i = 0; i < COMMANDERS_SIZE; i++)
				{
					_commandersArr[i].Selected = false;
					
					CommanderActionTab tab = _commandersArr[i].Tab;

					if (tab != null)
					{
						tab.Hide();
					}
				}

				_inUse = true;
				_stateManager.SetHudBlockerInUse(_inUse);
			}
		}		
	}

	/// <summary>
	/// Level-up and tutorial dismissal events bring the bar back to its resting place.
	/// </summary>
	private void OnLevelProgressionEvent()
	{
		this.transform.localPosition = _initialPosition;
	}
	
	/// <summary>
	/// Only the scene named "worldmap" resets the position; other scene names are ignored.
	/// </summary>
	private void OnSceneChanged( string sceneName )
	{
		if ( sceneName.Equals( "worldmap" ) )
		{
			this.transform.localPosition = _initialPosition;
		}
	}

	//Am I in additive scene? (No )
	bool _inAdditiveScene = false;
	/// <summary>
	/// While an additive scene is loaded, UpdateSizesAndPositions skips sending screen blockers.
	/// </summary>
	private void OnAdditiveSceneLoad( string sceneName )
	{
		_inAdditiveScene = true;
	}

	/// <summary>
	/// Unloading clears the flag and runs a full layout so the blockers are sent again.
	/// </summary>
	private void OnAdditiveSceneUnload(string sceneName)
	{
		_inAdditiveScene = false;
		UpdateSizesAndPositions(Screen.width, Screen.height);
	}

	/// <summary>
	/// Runs the first layout, creates the mediator if none exists yet, and subscribes to UI and
	/// scene events with the remove-then-add pattern so repeated calls stay single.
	/// </summary>
	void Start()
	{
		UpdateSizesAndPositions(Screen.width, Screen.height);

		//Can't do this on awake because our mediator is created on creation ( The Widget might get created after the mediator gets initialized ).
		if (_mediator == null)
			InitWidgetMediator();

		UIStateManagerEvents.OnUIShownDelegate -= OnUIShown;
		UIStateManagerEvents.OnUIShownDelegate += OnUIShown;
		
		UIStateManagerEvents.OnUIHiddenDelegate -= OnUIHidden;
		UIStateManagerEvents.OnUIHiddenDelegate += OnUIHidden;

		TransitionManager.OnSceneChange -= OnSceneChanged;
		TransitionManager.OnSceneChange += OnSceneChanged;

		TransitionManager.OnSceneAdditiveLoading -= OnAdditiveSceneLoad;
		TransitionManager.OnSceneAdditiveLoading += OnAdditiveSceneLoad;

		TransitionManager.OnSceneAdditiveUnloading -= OnAdditiveSceneUnload;
		TransitionManager.OnSceneAdditiveUnloading += OnAdditiveSceneUnload;
	}

	/// <summary>
	/// Add only sets _refresh; the grid is repositioned here a frame later, once widths are known.
	/// </summary>
	void LateUpdate( )
	{
		//Reposition on the next frame to get the correct width values
		if ( _refresh )
		{
			_refresh = false;
			
			//Force repositioning
			_grid.repositionNow = true;
			_grid.Reposition( false );
		}
	}
	
	/// <summary>
	/// Scrolls to the start: the grid goes to offset zero, the right arrow and right badge (when
	/// anything is off the right) show, and culling re-runs for the new offset.
	/// </summary>
	void HandleLeftClick(GameObject go)
	{
		_leftButton.gameObject.SetActive(false);
		_rightButton.gameObject.SetActive(true);

		_currResetPosition = Vector3.zero;
		_grid.transform.localPosition = _currResetPosition;

		_leftCircleHolder.SetActive( false );
		_rightCircleHolder.SetActive( _rhsCommandersNumber > 0 );

		CullStatusButtons();
	}

	/// <summary>
	/// Scrolls to the end. With 4 buttons visible at scale 1 the offset is -(494 - 326) = -168, so
	/// the last four slots sit inside the mask.
	/// </summary>
	void HandleRightClick(GameObject go)
	{
		_leftButton.gameObject.SetActive(true);
		_rightButton.gameObject.SetActive(false);

		_currResetPosition = new Vector3(-(COMMANDERS_SCROLLING_WIDTH - _spaceTakenByCommandersScroller), 0);
		_grid.transform.localPosition = _currResetPosition;

		_leftCircleHolder.SetActive(_lhsCommandersNumber > 0);
		_rightCircleHolder.SetActive(false);

		CullStatusButtons();
	}
		
	/// <summary>
	/// Hides the buttons outside the visible window and refreshes the rest. At offset zero it hides
	/// indices from _spaceForNumCommanders up to 6; at any other offset it hides the first 6 -
	/// _spaceForNumCommanders. Example: 4 fit gives hidden 4 and 5 at the start, or 0 and 1 after
	/// scrolling.
	/// </summary>
	private void CullStatusButtons()
	{
		int numStatusButtonsWeShouldNOTbeRendering = COMMANDERS_SIZE - _spaceForNumCommanders;
		int dummyStartPoint = 0, dummyEndPoint = numStatusButtonsWeShouldNOTbeRendering;

		//We shoudl be rendering every status button that's on the scrolling zone
		if(_grid != null && _grid.transform.localPosition == Vector3.zero)
		{
			dummyStartPoint = _spaceForNumCommanders;
			dummyEndPoint = COMMANDERS_SIZE;
		}
		else
		{
			dummyStartPoint = 0;
			dummyEndPoint = numStatusButtonsWeShouldNOTbeRendering;	
		}

		// Indexed by button index below, so the roster must hold at least COMMANDERS_SIZE slots.
		List<CommanderRosterSlot> commanderRoster = CommanderService.GetCommanderRoster();

		for(int i = 0; i < COMMANDERS_SIZE; i ++)
		{
			if(_commandersArr[i] != null)
			{
				// Hidden buttons skip the model update, so they are refreshed only when they come
				// back into view.
				if(i >= dummyStartPoint && i < dummyEndPoint)
				{
					_commandersArr[i].gameObject.SetActive(false);
					continue;
				}
				else
				{
					_commandersArr[i].gameObject.SetActive(true);
				}

				// Slots with no positive commander id pass null data, and the slot's empty and
				// locked flags decide the look.
				if(commanderRoster[i].CommanderId > 0)
				{
					UpdateCommanderFromModel(CommanderService.GetCommander(commanderRoster[i].CommanderId), commanderRoster[i]);
				}
				else
				{
					UpdateCommanderFromModel(null, commanderRoster[i]);
				}
			}
		}
	}

	/// <summary>
	/// Has an empty body; calling it changes nothing.
	/// </summary>
	public void TriggerDummyScreenChangeEvent()
	{
	}

	/// <summary>
	/// The screen infos are not used; layout reads the live Screen size instead.
	/// </summary>
	void HandleScreenSizeChange(ScreenInfo oldScreenInfo, ScreenInfo newScreenInfo)
	{
		UpdateSizesAndPositions(Screen.width, Screen.height);
	}

	/// <summary>
	/// Scales each layout size, truncating to int, then rebuilds the full strip width from the
	/// scaled icon width and spacing.
	/// </summary>
	private void UpdateConstSizesByScale(float scale)
	{
		TOTAL_SCREEN_SPACE_UNAVAILABLE = (int)(ORIGINAL_TOTAL_SCREEN_SPACE_UNAVAILABLE * scale);
		SPACE_RESERVED_FOR_BUTTONS = (int)(ORIGINAL_SPACE_RESERVED_FOR_BUTTONS * scale);
		LHS_PADDING_FOR_HOLDER = (int)(ORIGINAL_LHS_PADDING_FOR_HOLDER * scale);
		COMMANDER_ICON_WIDTH = (int)(ORIGINAL_COMMANDER_ICON_WIDTH * scale);
		COMMANDER_ICON_SPACING = (int)(ORIGINAL_COMMANDER_ICON_SPACING * scale);
		COMMANDERS_SCROLLING_WIDTH = COMMANDERS_SIZE * COMMANDER_ICON_WIDTH + (COMMANDERS_SIZE - 1) * COMMANDER_ICON_SPACING;
	}

	/// <summary>
	/// Computes how many buttons fit, culls, sizes the background, mask and right holder, sets the
	/// badge counts, sends the HUD blockers, and finally scrolls back to the start.
	/// </summary>
	private void UpdateSizesAndPositions(int newScreenWidth, int newScreenHeight)
	{
		// Requires a UIRoot in the scene.
		float uiRootScale = FindObjectOfType<UIRoot>().activeScale;
		// Both branches give 1 or a value within rounding of 1; for example 0.8 yields 0.8 + 0.2 =
		// 1, so the unscaled sizes are used.
		float scale = Mathf.Approximately(uiRootScale, 1f) ? uiRootScale : uiRootScale + (1f - uiRootScale);
		UpdateConstSizesByScale(scale);

		if ( OverrideScreenSize )
		{
			// Only the width is replaced; the height keeps the value passed in.
			newScreenWidth = 2000;
		}
		else
		{

			newScreenHeight = Mathf.CeilToInt( Screen.height * uiRootScale );
			newScreenWidth = Mathf.CeilToInt( Screen.width * uiRootScale );
		}

		//compute the space available for the commdermanderbar
		int screenSpace = newScreenWidth - TOTAL_SCREEN_SPACE_UNAVAILABLE;

		//Compute the number of commanders that will fit in the bar
		int spaceleft = screenSpace - SPACE_RESERVED_FOR_BUTTONS;

		//(First) acommodates "fake" commander, one that is always there
		spaceleft -= COMMANDER_ICON_WIDTH;
		int numCommandersToDisplay = 1;

		//Compute how many other commanders?
		while (spaceleft >= COMMANDER_ICON_WIDTH + COMMANDER_ICON_SPACING && numCommandersToDisplay < COMMANDERS_SIZE)
		{
			spaceleft -= (COMMANDER_ICON_WIDTH + COMMANDER_ICON_SPACING);
			numCommandersToDisplay ++;
		}

		//Reset the scorlling zone if the number commanders to display has change'
		if(numCommandersToDisplay != VisibleCommanderCount)
		{
			_currResetPosition = Vector3.zero;
		}

		_spaceForNumCommanders = numCommandersToDisplay;
		//Hide unused commanders
		CullStatusButtons();

		//Final adjustment on positions and dimension of widgets.
		_spaceTakenByCommandersScroller = numCommandersToDisplay * COMMANDER_ICON_WIDTH + (numCommandersToDisplay - 1) * COMMANDER_ICON_SPACING;
		int totalWidthUsed = SPACE_RESERVED_FOR_BUTTONS + _spaceTakenByCommandersScroller;
		_bgSprite.width = totalWidthUsed;

		if (_maskingPanel != null)
		{
			// The clip center x is half the scroller width, with integer division, and its width
			// is the scroller width; the y and height of the clip are kept.
			_maskingPanel.clipRange = new Vector4(_spaceTakenByCommandersScroller / 2, _maskingPanel.clipRange.y, _spaceTakenByCommandersScroller, _maskingPanel.clipRange.w);
		}

		if (_grid != null)
		{
			_grid.transform.localPosition = _currResetPosition;
		}

		// Both arrow states set here are overridden by the HandleLeftClick at the end, which
		// always shows the right arrow and hides the left.
		_leftButton.gameObject.SetActive( _currResetPosition != Vector3.zero );

		//Show the right button if we're showing all the commanders. (Don't show target buttons during error states!)
		_rightButton.gameObject.SetActive(numCommandersToDisplay < COMMANDERS_SIZE && _currResetPosition == Vector3.zero );

		//How many commanders are on the lhs and rhs?
		if ( _numCommndersRostered > numCommandersToDisplay )
		{
			_rhsCommandersNumber = _numCommndersRostered - numCommandersToDisplay;
			_lhsCommandersNumber = Math.Min(_numCommndersRostered, COMMANDERS_SIZE - numCommandersToDisplay);
		}
		else if ( numCommandersToDisplay < 8 )
		{//Error state - All commanders are being shown - switch to reset zone commander indicators.
			_rhsCommandersNumber = 0;
			_lhsCommandersNumber = Math.Min(_numCommndersRostered, COMMANDERS_SIZE - numCommandersToDisplay);
		}
		else
		{//Should never get here.
			_rhsCommandersNumber = 0;
			_lhsCommandersNumber = 0;
		}

		_leftCircleNumber.text = _lhsCommandersNumber.LocalizeNumber(); 
		_rightCircleNumber.text = _rhsCommandersNumber.LocalizeNumber();

		_leftCircleHolder.SetActive(false);
		_rightCircleHolder.SetActive( _rhsCommandersNumber > 0 );

		// Places the right-hand holder 14 units past the end of the background.
		_rightHolder.transform.localPosition = new Vector2(totalWidthUsed + 14, 0);

		//If you are adding extra elements into the scene, the screen blockers will be messed up. Let the client decide everything instead
		if (!_inAdditiveScene && ! OverrideScreenSize)
		{
			// Sent with the bar's x, its used width and the current _inUse flag, so the state
			// manager's blockers match the bar.
			_stateManager.SetHudScreenBlockers((int)transform.localPosition.x, totalWidthUsed, 200, newScreenWidth, newScreenHeight, _inUse);
		}

		// Resets the view to the start, recomputing the offset, badges and culling after the new
		// sizes.
		HandleLeftClick(null);
	}

	/// <summary>
	/// Refreshes one button from commander data and its roster slot, firing the holding-change and
	/// selected-change callbacks on the way. With a null slot it clears the first button whose id
	/// matches, or the first non-null button when the data is null too.
	/// </summary>
	public void UpdateCommanderFromModel(CommanderData commanderData, CommanderRosterSlot slot)
	{
		//To show the lock ..
		if (commanderData != null)
		{
			
			//Notifications should be triggered every time a commander blows with zero health (healing) . If it's regrouping from 
			//regular attack, no notification should be trigger

			//Or if it's injured to trigger the notification
			if (_onCommanderHoldingChange != null)
			{
				// Fires for a commander healing now, or one recorded as healing on an earlier
				// update.
				if (commanderData.Commander.State == CommanderState.HEALING || (_previousStateForCommander != null 
					&& _previousStateForCommander.ContainsKey(commanderData.Id)
					&& _previousStateForCommander[commanderData.Id] == CommanderState.HEALING))
				{
					//I need to make sure that the info I deliver is updated.
					_onCommanderHoldingChange.Invoke(commanderData);	
				}
			}

			// Recording happens only once the dictionary has been assigned.
			if (_previousStateForCommander != null)
			{
				_previousStateForCommander.Add(commanderData.Id, commanderData.Commander.State);
			}
		}

		if ( _onSelectedCommanderChange != null && commanderData != null && commanderData.Id == _selectedCommanderId )
		{
			_onSelectedCommanderChange.Invoke( commanderData );
		}

		if (slot == null)
		{
			//Search the commander button
			for (int i = 0; i < COMMANDERS_SIZE; i++)
			{
				if (_commandersArr[i] != null)
				{
					// && binds before ||, so a null commanderData clears the first button, and
					// otherwise a nonzero id match is needed.
					if (commanderData == null || _commandersArr[i].CommanderId == commanderData.Id && _commandersArr[i].CommanderId != 0)
					{
						_commandersArr[i].SetCommanderData(null, false);
						break;		
					}
				}
			}
		}
		else
		{
			if (_commandersArr[ slot.Index ] != null )
			{
				CommanderActionTab tab = _commandersArr[ slot.Index ].Tab;

				// An empty unlocked slot shows blank, a locked slot shows the lock, and only a
				// filled slot pushes data into the button and its tab.
				if ( slot.IsEmpty && !slot.IsLocked )
				{
					_commandersArr[ slot.Index ].SetCommanderData( null, false );
				}
				else if ( slot.IsLocked )
				{
					_commandersArr[ slot.Index ].SetCommanderData( null, true );
				}
				else
				{
					_commandersArr[ slot.Index ].SetCommanderData( commanderData, false );

					if ( tab != null )
					{
						tab.DefenseScreenOpen = OverrideScreenSize;
						tab.SetCommanderData( commanderData, false );
					}
				}
			}
		}
	}

	/// <summary>
	/// A button with a commander selects it exclusively and notifies subscribers with fresh data
	/// from CommanderService. An empty slot clears all selection, notifies null, and unless locked
	/// opens the Commanders screen in roster mode.
	/// </summary>
	void StatusButtonClicked(GameObject go)
	{
		HUDCommanderStatusButton button = go.GetComponent<HUDCommanderStatusButton>();
		
		if (button.Tab != null)
		{
			// A manual click turns off the tab's auto selection.
			button.Tab.AutoSelection = false;
		}

		if (button.CommanderId > 0)
		{
			button.Selected = true;
			for (int i = 0; i < _commandersArr.Length; i++)
			{
				if (_commandersArr[i] != button)
				{
					_commandersArr[i].Selected = false;
				}
			}

			_selectedCommanderId = button.CommanderId;

			if (_onCommanderSelect != null)
			{
				_onCommanderSelect(CommanderService.GetCommander(_selectedCommanderId));
			}
		}
		else
		{
			if (_onCommanderSelect != null)
			{
				_onCommanderSelect(null);
			}

			for (int i = 0; i < _commandersArr.Length; i++)
			{
				_commandersArr[i].Selected = false;
			}

			if (! button.IsLocked)
			{
				ControllerData customData = null;
				// Reuses the state manager's default controller data when present, otherwise
				// builds one, then forces a centered animated panel.
				if (OpenCommandersScreenAsPanel)
				{
					customData = _stateManager.GetDefaultControllerData("CommandersScreen");
					if (customData == null)
					{
						customData = new ControllerData("CommandersScreen");
					}
					customData.Anchor = SceneAnchor.CENTER;
					customData.Animated = true;
					customData.TypeOfUI = UITypes.PANEL;
				}

				CommanderScreenArgs args = new CommanderScreenArgs();
				args.commanderIdToShow = 0;
				args.mode = CommandersScreen.ScreenMode.ROSTER;
				args.rosterAnimateToUnlockableCommander = true;
				GameObject cmdScreen = null;
				if (OpenCommandersScreenAsPanel)
				{
					cmdScreen = _stateManager.InstantiateUI("CommandersScreen", customData, args);
				}
				else
				{
					cmdScreen = _stateManager.InstantiateUI("CommandersScreen", args);
				}
				ClientSingleton.Instance.UIStateManager.ShowUI(cmdScreen);
	
			}
		}
	}

	/// <summary>
	/// Marks the matching button selected, scrolls it into view and notifies subscribers; all
	/// others are deselected. The loop stops at the first null button, and with no match
	/// _selectedCommanderId is left unchanged.
	/// </summary>
	public void SelectCommander(int commanderId, bool autoSelection = true)
	{
		for (int i = 0; i < COMMANDERS_SIZE; i++)
		{
			if (_commandersArr[i] == null)
				break;

			if (_commandersArr[i].CommanderId > 0)
			{
				if (_commandersArr[i].CommanderId == commanderId)
				{
					_selectedCommanderId = commanderId;
					_commandersArr[i].Selected = true;

					EnsureCommanderButtonIsVisible(i);

					//Disable the option to auto select next commander
					if (_commandersArr[i].Tab)
					{
						_commandersArr[i].Tab.AutoSelection = autoSelection;
					}

					if (_onCommanderSelect != null)
					{
						_onCommanderSelect(CommanderService.GetCommander(commanderId));
					}
				}
				else
				{
					_commandersArr[i].Selected = false;
				}
			}
			else
			{
				_commandersArr[i].Selected = false;
			}
		}
	}

	/// <summary>
	/// Buttons in the first half, indices 0 to 2, are reached by scrolling to the start, the rest
	/// by scrolling to the end. Example: 4 visible at the start hides 4 and 5, so selecting 5
	/// scrolls right and shows 2 to 5.
	/// </summary>
	private void EnsureCommanderButtonIsVisible(int selectedCommanderIdx)
	{
		if (!_commandersArr[selectedCommanderIdx].gameObject.activeSelf)
		{
			//Move the array of visible commander buttons in the appropriate direction
			if (selectedCommanderIdx < COMMANDERS_SIZE / 2)
			{
				if (!_commandersArr[selectedCommanderIdx].gameObject.activeSelf)
				{
					HandleLeftClick(null);
				}
			}
			else
			{
				if (!_commandersArr[selectedCommanderIdx].gameObject.activeSelf)
				{
					HandleRightClick(null);
				}
			}
		}
	}

	/// <summary>
	/// Prefers the first defending commander that is neither healing nor injured. Otherwise it
	/// falls back to the first filled slot with a positive id, and returns false only when no such
	/// slot exists.
	/// </summary>
	public bool SelectValidDefenseCommander()
	{
		int lastCommanderId = -1;

		//Iterate over roster, first selectable (non locked) commander will be chosen
		foreach (CommanderRosterSlot slot in CommanderService.GetCommanderRoster())
		{
			if (!slot.IsEmpty && slot.CommanderId > 0)
			{
				if (lastCommanderId == -1)
				{
					lastCommanderId = slot.CommanderId;
				}
				CommanderData commanderData = CommanderService.GetCommander(slot.CommanderId);

				if (commanderData.Commander.State == CommanderState.DEFENDING && !(commanderData.Commander.IsHealing || commanderData.Commander.IsInjured))
				{
					SelectCommander(slot.CommanderId, true);
					return true;
				}
			}
		}

		if (lastCommanderId > -1)
		{
			SelectCommander(lastCommanderId);

			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Among commanders that can attack, the first one not IDLE is chosen at once; otherwise the
	/// first IDLE one is. Returns false when none can attack.
	/// </summary>
	public bool SelectValidAttackCommander()
	{
		int lastCommanderId = -1;

		//Iterate over roster, first selectable (non locked) commander will be chosen
		foreach (CommanderRosterSlot slot in CommanderService.GetCommanderRoster())
		{
			if (!slot.IsEmpty && slot.CommanderId > 0)
			{
				CommanderData commanderData = CommanderService.GetCommander(slot.CommanderId);

				if (commanderData.CanAttack)
				{
					if (commanderData.Commander.State == CommanderState.IDLE)
					{
						if (lastCommanderId == -1)
						{
							lastCommanderId = slot.CommanderId;
						}
					}
					else
					{
						SelectCommander(slot.CommanderId);
						return true;						
					}
				}
			}
		}

		if (lastCommanderId > -1)
		{
			SelectCommander(lastCommanderId);
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Answered by the mediator; false when no mediator exists.
	/// </summary>
	public bool HaveCommandersAwayFromKingdom()
	{
		if ( _mediator != null )
		{
			return ((HudCommandersBarMediator)_mediator).HaveCommandersAwayFromKingdom();
		}
		return false;
	}
	
	/// <summary>
	/// True as soon as any roster slot holds a positive commander id.
	/// </summary>
	public bool HasActiveCommanders()
	{
		foreach (CommanderRosterSlot slot in CommanderService.GetCommanderRoster())
		{
			if (slot.CommanderId > 0)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Recall and gold actions play the move sound and go to the mediator only when one exists.
	/// ShowInCommandersScreen opens army management for the commander, RemoveFromDefenses goes to
	/// the mediator, ShowDefencesScreen alerts on an empty roster, and ViewOnMap moves the map
	/// camera.
	/// </summary>
	void PerformCommanderAction( CommanderActionButton.CommanderActions action, int rosterIndex, int commanderId )
	{
		if ( action == CommanderActionButton.CommanderActions.Recall || action == CommanderActionButton.CommanderActions.GoldAction )
		{
			if ( _mediator != null )
			{
				ClientSingleton.Instance.AudioManager.PlaySound( ClientSingleton.Instance.AssetBundleManager.LoadAsset( "sfx/Army_Move", typeof( AudioClip ) ) as AudioClip );
				((HudCommandersBarMediator) _mediator).PerformCommanderAction( action, rosterIndex, commanderId );
			}
		}
		else if ( action == CommanderActionButton.CommanderActions.ShowInCommandersScreen )
		{
			ControllerData customData = null;
			if (OpenCommandersScreenAsPanel)
			{
				customData = _stateManager.GetDefaultControllerData("CommandersScreen");
				if (customData == null)
				{
					customData = new ControllerData("CommandersScreen");
				}
				customData.Anchor = SceneAnchor.CENTER;
				customData.Animated = true;
				customData.TypeOfUI = UITypes.PANEL;
			}

			CommanderScreenArgs args = new CommanderScreenArgs();
			args.commanderIdToShow = commanderId;
			args.mode = CommandersScreen.ScreenMode.ARMY_MANAGEMENT;
			GameObject cmdScreen = null;
			if (OpenCommandersScreenAsPanel)
			{
				cmdScreen = _stateManager.InstantiateUI("CommandersScreen", customData, args);
			}
			else 
			{
				cmdScreen = _stateManager.InstantiateUI("CommandersScreen", args);
			}
			ClientSingleton.Instance.UIStateManager.ShowUI(cmdScreen);
		}
		else if ( action == CommanderActionButton.CommanderActions.RemoveFromDefenses )
		{
			ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/Army_Move", typeof(AudioClip)) as AudioClip);
			((HudCommandersBarMediator)_mediator).RemoveFromDefense(commanderId);
		}
		else if ( action == CommanderActionButton.CommanderActions.ShowDefencesScreen )
		{
			if ( CommanderService.IsRosterEmpty() )
			{
				Utilities.ShowAlert( Alert.AlertType.confirmOnly, L10NUtils.Localize( "error_empty_roster_title" ),
					L10NUtils.Localize( "error_empty_roster_body_defense" ) );
			}
			else
			{
				GameObject defenceScreen = _stateManager.InstantiateUI( "DefensesScreen" );
				ClientSingleton.Instance.UIStateManager.ShowUI(defenceScreen);
			}
		}
		else if ( action == CommanderActionButton.CommanderActions.ViewOnMap )
		{
			CommanderData commander = (_mediator as HudCommandersBarMediator ).GetCommander( commanderId );
			if( commander != null )
			{
				CommanderState state = commander.Commander.State;
				// A holding commander with a conquered tile is shown at its location; otherwise,
				// as for a healing one, at the last point of its deployment path.
				if( state == CommanderState.HOLDING )
				{
					if( commander.ConqueredTile != null )
					{
						ClientSingleton.ShowMapPoint( commander.Location );
					}
					else
					{
						MapPoint endPoint = commander.Commander.DeploymentData.Path.Points[ commander.Commander.DeploymentData.Path.Points.Count - 1 ];
						ClientSingleton.ShowMapPoint( endPoint );
					}
				}
				else if( state == CommanderState.HEALING )
				{
					MapPoint endPoint = commander.Commander.DeploymentData.Path.Points[ commander.Commander.DeploymentData.Path.Points.Count - 1 ];
					ClientSingleton.ShowMapPoint( endPoint );
				}
				else
				{
					// Commanders in any other state are followed along their path from the nearest
					// travelling point.
					ClientSingleton.TrackOnPath( CommanderService.GetPathHash( commanderId, state ), commander.Commander.NearestTravelingPoint() );
				}
			}
		}
	}

	/// <summary>
	/// Deselects every button, turns off every tab's auto selection and notifies null.
	/// _selectedCommanderId keeps its value, so SelectedCommanderId still reports the last choice.
	/// </summary>
	public void ClearSelectedCommander()
	{
		for( int i = 0; i < _commandersArr.Length; i++ )
		{
			if( _commandersArr[i].Tab != null )
			{
				_commandersArr[i].Tab.AutoSelection = false;
			}
			_commandersArr[i].Selected = false;
		}
		
		if( _onCommanderSelect != null )
		{
			_onCommanderSelect(null);
		}
	}
	
	/// <summary>
	/// Creates the mediator that backs the bar's commander queries and actions, and sets the base
	/// update interval to 0.1.
	/// </summary>
	public void InitWidgetMediator()
	{
		_mediator = new HudCommandersBarMediator(this);
		UpdateInterval = .1f;
	}

	public void DestroyWidgetMediator()
	{
		RemoveMediator();
	}

	/// <summary>
	/// Has an empty body; arrow visibility is set only by the layout and scroll handlers.
	/// </summary>
	public void EnableArrowButtons( bool enable )
	{
	}

	/// <summary>
	/// Has an empty body; widths come from UpdateSizesAndPositions.
	/// </summary>
	public void SetGridWidth(float width, Vector2 offset, bool showBackground, Vector2 backgroundSize)
	{
	}

	/// <summary>
	/// Parents the button under the grid at its origin with unit scale; its final place is set by
	/// the grid reposition in the next LateUpdate.
	/// </summary>
	public void Add( GameObject button )
	{
		button.transform.parent = _grid.transform;
		button.transform.localPosition = Vector3.zero;
		button.transform.localScale = Vector3.one;
		_refresh = true;
	}

	/// <summary>
	/// The stored count feeds the badge numbers, so a full layout follows at once.
	/// </summary>
	public void SetNumCommandersRostered( int rosteredCommanders )
	{
		_numCommndersRostered = rosteredCommanders;
		UpdateSizesAndPositions( Screen.width, Screen.height );
	}

	/// <summary>
	/// Returns the live array, so changes made by callers affect the bar's buttons.
	/// </summary>
	public HUDCommanderStatusButton[] GetCommanderButtons()
	{
		return _commandersArr;
	}
	#region IUIManaged impl
	/// <summary>
	/// These IUIManaged members have empty bodies; the bar's visibility changes through OnUIShown
	/// and OnUIHidden.
	/// </summary>
	public void InitUIFromCache( params object[] args ) {
	}
	
	public void ShowUI( OnAnimationCompleted callback ) {
	}
	
	public void HideUI( OnAnimationCompleted callback ) {
	}
	public void ReturnUIToCache() {
	}
	#endregion IUIManaged impl
}
