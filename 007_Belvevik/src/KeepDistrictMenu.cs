/*
 * District menu for the keep. Each frame it pins itself over the district on screen. When zoomed
 * in, it shows a localized troop total as extra detail. Clicks on its button go to the recruit
 * handler set by outside code.
 */
using UnityEngine;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class KeepDistrictMenu : DistrictMenu,
								IDistrictMenu, 
								IKeepRadialMenu{
	
	public UIImageButton _button;
	public UILabel _extraInfo;
	public GameObject _extraInfoShadow;
	OnPressCollectButton _pressRecruitButton;
	private bool _showingExtras = false;

	public void ShowExtraDetails( bool show )
	{
		// The tween runs only when the state changes, so repeated zoom events do not replay it.
		// Playing forward corresponds to hidden extras, which matches the forward play in the base
		// Start.
		if (_showingExtras!=show)
		{
			_showingExtras = show;
			
			if (_tweenGroup != null)
			{
				_tweenGroup.Play( !_showingExtras );
			}
		}
	}
		
	public void SetTotalNumberToops( int total )
	{ 
		_extraInfo.text = L10NUtils.LocalizeNumber(total);
	}

	public void SetRecruitButtonHandler( OnPressCollectButton handler )
	{
		this._pressRecruitButton = handler;
	}
	
	void Awake()
	{
		UIEventListener.Get(_button.gameObject).onClick += Click;
		
		// Zoom effect
		SettlementControl.OnZoomChange += ZoomChanged;
	}
	
	protected override void Started() {
		base.Started();
		// Applies the current zoom at start, so the details match the camera before any zoom event
		// arrives.
		ZoomChanged(PanZoom.SceneCamera.orthographicSize);
	}
	
	void OnDestroy() {
		// The zoom event is static, so without this unsubscribe the destroyed menu would keep
		// receiving it.
		SettlementControl.OnZoomChange -= ZoomChanged;
	}
	
	void ZoomChanged( float zoomLevel ) {
		ShowExtraDetails( zoomLevel < SHOWING_ZOOM_LEVEL );
	}
	
	void Update()
	{
		if (_cam!=null)
		{
			// The anchor's world position goes through the scene camera to a viewport point and
			// back through the UI camera to world space, which pins the holder over the anchor.
			Vector3 v = _cam.WorldToViewportPoint( transform.position );
			Vector3 v2 = _uicam.ViewportToWorldPoint( v );
			_holder.transform.position = new Vector3(	v2.x,
			                                         	v2.y,
			                                         	transform.position.z );
		
			// The extra info sits below the anchor. The drop scales as 1024 over screen height:
			// -0.2 on a screen 1024 pixels high, about -0.27 at 768.
			Vector3 posWithOffset = transform.position + new Vector3( 0, -0.2f * (1024f / UnityEngine.Screen.height), 0 );
			
			v = _cam.WorldToViewportPoint( posWithOffset );
			v2 = _uicam.ViewportToWorldPoint( v );
			_extraInfoGroup.transform.position = new Vector3(	v2.x,
			                                         			v2.y,
			                                         			transform.position.z );
		}

	}
	
	void Click( GameObject go )
	{
		if (_pressRecruitButton!=null)
		{
			_pressRecruitButton();
		}
	}
}
