/*
 * Runs a map navigation panel. It shows the realm row index and X/Y of the current view, pans to
 * typed coordinates or to home, toggles moving-kingdom mode, jumps to the big tower and shows its
 * king's info. It listens to the static MapControl.OnCoordsInRealmChanged event from Awake until
 * OnDestroy. The WorldMapManager is found by tag in Start, or earlier by DisplayCurrentCoords if
 * the event fires first. The Go button is turned on when a field is selected and turned off after
 * a pan or a coordinate refresh.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Events;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;

public class GoToTilePanel : MonoBehaviour, IUIManaged
{
	#region Private Members
	[SerializeField]
	private UISprite	_textDecor;
	[SerializeField]
	private UILabel		_realmName;
	[SerializeField]
	private UIImageButton _goButton;
	[SerializeField]
	private UIImageButton _homeButton;
	[SerializeField]
	private RadioButton _moveHomeButton;
	[SerializeField]
	private UIInput		_rTargetTile;
	[SerializeField]
	private UIInput		_xTargetTile;
	[SerializeField]
	private UIInput		_yTargetTile;
	[SerializeField]
	private UILabel		_rTargetTileLabel;
	[SerializeField]
	private UILabel		_xTargetTileLabel;
	[SerializeField]
	private UILabel		_yTargetTileLabel;
	[SerializeField]
	private UILabel		_kingTitleLabel;
	[SerializeField]
	private UILabel		_kingInfoLabel;
	[SerializeField]
	private UIEventListener _gotoTowerEL;

	private WorldMapManager _worldManager;
	private string _oldKingUserId = string.Empty;
	#endregion

	#region Public Methods
	public void SetRegionText(int regionId, bool isOurRegion)
	{
		_realmName.text = string.Format("worldmap_region_realm_name".Localize(), regionId);
	}
	#endregion

	#region Unity Overrides

	private void Awake()
	{
		// Removing before adding avoids double subscription; the static event keeps a reference to
		// this panel until OnDestroy removes it.
		MapControl.OnCoordsInRealmChanged -= DisplayCurrentCoords;
		MapControl.OnCoordsInRealmChanged += DisplayCurrentCoords;
      
        _gotoTowerEL.onClick += (go) =>
        {
            // Centers the map on the big tower tile's point, using the manager reference set in
            // Start.
            ClientSingleton.ShowMapPoint(_worldManager.GetTowerClick()._bigTowerTile.Point);
        };
	}

	/// <summary>
	/// By the time we are no longer holding a dialog, 
	/// lets kill this connection for good
	/// </summary>
	private void OnDestroy() 
	{
		MapControl.OnCoordsInRealmChanged -= DisplayCurrentCoords;
	}

	private void Start() 
	{
		// FindGameObjectWithTag returns null when no "MapManager" object exists, so this line
		// throws in that case.
		_worldManager = GameObject.FindGameObjectWithTag("MapManager").GetComponent<WorldMapManager>();

		_goButton.gameObject.GetComponent<UIEventListener>().onClick -= GoToPos;
		_goButton.gameObject.GetComponent<UIEventListener>().onClick += GoToPos;

		_homeButton.gameObject.GetComponent<UIEventListener>().onClick -= GoHome;
		_homeButton.gameObject.GetComponent<UIEventListener>().onClick += GoHome;

		_moveHomeButton.onStateChange -= EnterExitMovingKingdomMode;
		_moveHomeButton.onStateChange += EnterExitMovingKingdomMode;

		_rTargetTile.onSelect += RfieldSelected;
		_xTargetTile.onSelect += XfieldSelected;
		_yTargetTile.onSelect += YfieldSelected;

		// Fills the fields from the current coordinates right away instead of waiting for the
		// event.
		DisplayCurrentCoords(MapTouchCapture.GetCoordsInRealm());
	}

	public void MoveRadioButtonActive(bool active)
	{
		_moveHomeButton.isChecked = active;
	}

	/// <summary>
	/// Reads _moveHomeButton.isChecked rather than the state argument. Checking the button enters
	/// MovingKingdom mode only when no commanders are away from the kingdom; otherwise the button
	/// is unchecked again and an alert is shown. Unchecking it returns the map to Normal mode.
	/// </summary>
	private void EnterExitMovingKingdomMode(bool state, RadioButton button)
	{
		if (_moveHomeButton.isChecked)
		{
			bool noCommandersAndNotFull = !_worldManager.HaveCommandersAwayFromKingdom();
			if (noCommandersAndNotFull)
			{
				if (_worldManager.Mode != WorldMapManager.MapMode.MovingKingdom)
				{
					_worldManager.Mode = WorldMapManager.MapMode.MovingKingdom;
				}
			}
			else /* needs to send away commanders and reinforcements */
			{
				_moveHomeButton.isChecked = false;
				Utilities.ShowAlert(Alert.AlertType.confirmOnly, "move_kingdom_cannot_header".Localize(), "move_kingdom_cannot_body".Localize());
			}
		}
		else
		{
			if (_worldManager.Mode != WorldMapManager.MapMode.Normal)
			{
				_worldManager.Mode = WorldMapManager.MapMode.Normal;
			}
		}
	}

	/// <summary>
	/// Selecting any of the three fields enables the Go button.
	/// </summary>
	private void RfieldSelected(string selection)
	{
		_goButton.enabled = true;
	}

	private void XfieldSelected(string selection)
	{
		_goButton.enabled = true;
	}

	private void YfieldSelected(string selection)
	{
		_goButton.enabled = true;
	}

	private void GoToPos(GameObject button)
	{
		int row = 0;
		int x = 0;
		int y = 0;

		// Text that is not a valid int becomes 0, so inputs "12", "abc" and "" pan to row 12, x 0,
		// y 0.
		bool isValidInt = int.TryParse(_rTargetTile.text, out row);
		if (!isValidInt) row = 0;
		isValidInt = int.TryParse(_xTargetTile.text, out x);
		if (!isValidInt) x = 0;
		isValidInt = int.TryParse(_yTargetTile.text, out y);
		if (!isValidInt) y = 0;
		
		_worldManager.PanToRealmTile(row, x, y); 
		_goButton.enabled = false;
	}

	/// <summary>
	/// Home press to pan home.
	/// </summary>
	/// <param name="button"> Unused</param>
	private void GoHome(GameObject button)
	{
		_worldManager.PanHome();
	}

	private void DisplayCurrentCoords(MapPoint coordsInRealm)
	{
		if(_worldManager == null) 
		{
			_worldManager = GameObject.FindGameObjectWithTag("MapManager").GetComponent<WorldMapManager>();
		}

		// The row field comes from the grid's upper-left corner converted to a realm point and
		// then to an index; a negative index leaves the old text in place.
		var upperLeft = _worldManager.ConvertToRealmPoint(WorldMapMediator.GridUpperLeft);
		
		// Ends any editing in progress before the field texts are replaced.
		_rTargetTile.selected = false;
		_xTargetTile.selected = false;
		_yTargetTile.selected = false;

		int index = _worldManager.ConvertRealmPointToIndex(upperLeft);
		
		if (index >= 0)
		{
			_rTargetTile.text = index.ToString();
		}
		
		// X and Y pass through Utilities.Clamp with bounds 0 and GetRealmSize() before being
		// shown.
		_xTargetTile.text = Utilities.Clamp(coordsInRealm.X, 0, _worldManager.GetRealmSize()).ToString();
		_yTargetTile.text = Utilities.Clamp(coordsInRealm.Y, 0, _worldManager.GetRealmSize()).ToString();
		
		_goButton.enabled = false;
	}
	
	/// <summary>
	/// Polls the big tower's owner every frame and returns early while there is no tower tile. An
	/// empty id shows the no-king texts. A new id is remembered and triggers an asynchronous
	/// kingdom request whose callback sets the title from info.Name. A repeated id refreshes the
	/// occupy duration, so on the frame the king changes the info label is not updated until the
	/// next frame.
	/// </summary>
	void Update()
	{
		if(_worldManager.GetTowerClick()._bigTowerTile == null)
		{
			return;
		}
		
		string kingID = _worldManager.GetTowerClick()._bigTowerTile.ConquerableTileData.UserId;
		
		if(string.IsNullOrEmpty(kingID))
		{
			// Storing the empty id means a king who comes back, even with the same id, triggers a
			// new request.
			_oldKingUserId = kingID;
			_kingTitleLabel.text = "king_title_no_king".Localize();
			_kingInfoLabel.text = "king_info_no_king".Localize();
		}
		else if(_oldKingUserId != kingID)
		{
			_oldKingUserId = kingID;
			_worldManager.RequestKingdomInfo(kingID, (kingID2, info) =>
			{
				_kingTitleLabel.text = string.Format("king_title".Localize(), info.Name);
			}, false);
			
		}
		else
		{
			_kingInfoLabel.text = string.Format("king_info".Localize(), _worldManager.GetTowerClick()._bigTowerTile.ConquerableTileData.OccupyDuration.LocalizeTimeMinutes());
		}
	}
	#endregion

	#region IUIManaged
	/// <summary>
	/// The IUIManaged members are empty here.
	/// </summary>
	public void InitUIFromCache(params object[] args) { }
	
	public void ShowUI(OnAnimationCompleted callback) { }
	
	public void HideUI(OnAnimationCompleted callback) { }
	
	public void ReturnUIToCache() { }
	#endregion
}
