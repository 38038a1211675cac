/*
 * Drives a civic district's menu: each frame it pins NGUI widgets over a world object, and it
 * reveals an extra production-efficiency label once the settlement camera zooms in far enough.
 * Zoom changes arrive through a static SettlementControl event that Awake subscribes to and
 * OnDestroy drops, and Started replays the current camera size so the menu matches the zoom at
 * once.
 */
#region

using Belvevik.Kotr.Events;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Shared.Utility;
using UnityEngine;
using Screen = UnityEngine.Screen;
using Belvevik.Shared.Utility.Locale;
#endregion
public class CivicDistrictMenu : DistrictMenu, ICivicDistrictMenu
{
    public UIImageButton _button;
    public UILabel _extraInfo;
    public GameObject _extraInfoShadow;

    private OnPressCollectButton _pressWorkerButton;

    private bool _showingExtras;

    /// <summary>
    /// Extras hidden plays the tween forward and extras shown plays it backward; the change check
    /// keeps repeated zoom events on the same side of the threshold from restarting it.
    /// </summary>
    public void ShowExtraDetails(bool show)
    {
        //only do the work if the value is changing.
        if (_showingExtras != show)
        {
            _showingExtras = show;
            if (_tweenGroup != null)
            {
                _tweenGroup.Play(!_showingExtras);
            }
        }
    }

   
    public void SetWorkerButtonHandler(OnPressCollectButton handler)
    {
        _pressWorkerButton = handler;
    }

   public void SetProductionEfficiency(int efficiency)
   {
       _extraInfo.text = string.Format(L10NUtils.Localize("production_efficiency"), L10NUtils.LocalizeNumber(efficiency));
   }
   
    private void Awake()
    {	
        // The static event holds this instance, which is why OnDestroy must unsubscribe.
        UIEventListener.Get(_button.gameObject).onClick += Click;
        SettlementControl.OnZoomChange += ZoomChanged;
    }

    protected override void Started()
    {
        base.Started();
        // make the call to ZoomChanged, to force the panel open or close.
        ZoomChanged(PanZoom.SceneCamera.orthographicSize);
    }
	
	private void OnDestroy()
	{
		SettlementControl.OnZoomChange -= ZoomChanged;		
	}

	private void Update()
    {
		if (_cam != null)
		{
		//do our best to get ngui in the viewport of the camera.
		//world to viewport
		Vector3 vpPoint = _cam.WorldToViewportPoint(transform.position);
		//viewport to UICamera
		Vector3 uiWorld = _uicam.ViewportToWorldPoint(vpPoint);
		
		_holder.transform.position = new Vector3(uiWorld.x, uiWorld.y, transform.position.z);
		// The offset scales with screen height: at 1024 pixels it is -0.2, at 768 it is -0.2 ×
		// 1024/768 ≈ -0.267.
		Vector3 extraInfoPoint = transform.position + new Vector3(0, -.2f*(1024f/Screen.height), 0);
		vpPoint = _cam.WorldToViewportPoint(extraInfoPoint);
		uiWorld = _uicam.ViewportToWorldPoint(vpPoint);
		
		_extraInfoGroup.transform.position = new Vector3(uiWorld.x, uiWorld.y, transform.position.z);
		}
    }
   
    private void ZoomChanged(float zoomLevel)
    {
       // A smaller orthographic size means a closer zoom, so extras show only below
       // SHOWING_ZOOM_LEVEL.
       ShowExtraDetails(zoomLevel < SHOWING_ZOOM_LEVEL);
    }
    private void Click(GameObject go)
    {
        if (_pressWorkerButton != null)
        {
            _pressWorkerButton();
        }
    }
}
