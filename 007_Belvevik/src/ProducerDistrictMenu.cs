/*
 * District menu for a resource producer. SetProducedAndCap stores the amounts that Update turns
 * into crate and background textures, and Update also keeps the menu pinned over the district on
 * screen. The collect click is registered only while there is something to collect. A click
 * unregisters it before calling the collect callback, and SetProducedAndCap or ShowResourceGain
 * registers it again. ShowHarvestEffect plays a sound, an effect and a spinner once per harvest,
 * until ShowResourceGain ends the harvest with a floating gain label.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class ProducerDistrictMenu : DistrictMenu,
								IDistrictMenu, 
								IProducerDistrictMenu {
	
	private const float SILVER_X_OFFSET = 0;
	private const float SILVER_Y_OFFSET = 210.0f;
	
	OnPressCollectButton _pressCollectButton;
	
	public UIImageButton _collectButton;
		
	public UILabel _resourceLabel;
	public UILabel _silverLabel;
	
	public GameObject _normalEffect;

	public UILabel _perHourRate;
	public GameObject _perHourShadow;
	
	public UILabel _producedTotal;
	public GameObject _producedTotalShadow;
	
    public UISprite _progressBar;

    //These are the new resource level indicators
    public UITexture _crateTexture;
    public UITexture _bgTexture;
    public List<Texture> _crateList;
    public List<Texture> _bgList;

    public GameObject _spinnerWheel;

    [SerializeField]
    private BaseTutorialStateHandler _tutorialHandler;

    private bool _showingExtras = false;
	
	private int _perHourRateValue = 0;
	/// <summary>
	/// ShowHarvestEffect sets this flag and ShowResourceGain clears it. While it is set, repeated
	/// harvest effects are ignored and SetProducedAndCap does not re-register the click.
	/// </summary>
	private bool _isHarvesting = false;

    private double _resourceCurrent = 0.0;
    /// <summary>
    /// Starts at 1 so that the crate ratio is defined before any cap is set.
    /// </summary>
    private double _resourceCap = 1.0;
    public double maxCap = 10000.0; //Maximum PH cap

    public void SetCollectButtonHandler( OnPressCollectButton handler )
    {
        this._pressCollectButton = handler;
    }

    void Update()
	{
        if (_crateList != null && _crateList.Count > 0)
        {
            double crateProportion = _resourceCurrent / _resourceCap;
            // A cap of 0 passed in later makes the ratio infinite or NaN; the Min clamps infinity,
            // and NaN is treated as an empty crate.
            if (double.IsNaN(crateProportion)) crateProportion = 0.0;
            // Each crate texture covers an equal slice of current over cap. With 4 textures and
            // 250 of 1000 the index is 1, and a full or overfull store clamps to the last texture,
            // index 3.
            Texture crateTexture = _crateList[(int)Math.Min(crateProportion * _crateList.Count, _crateList.Count - 1)];
            _crateTexture.transform.localScale = new Vector3(crateTexture.width, crateTexture.height, 1.0f); 
            _crateTexture.mainTexture = crateTexture;
        }
        
        if(_bgList != null && _bgList.Count > 0)
        {
            double crateProportion = _resourceCap / maxCap;
            // The background texture follows the cap relative to maxCap. A cap of 5000 with 4
            // textures picks index 2, and any cap at or above maxCap picks the last one.
            Texture bgTexture = _bgList[(int)Math.Min(crateProportion * _bgList.Count, _bgList.Count - 1)];
            _bgTexture.transform.localScale = new Vector3(bgTexture.width, bgTexture.height, 1.0f);
            _bgTexture.mainTexture = bgTexture;
        }

        if (_cam!=null)
        {
            // _cam stays null until SetupMenu, so positioning starts only after the menu is set
            // up; the projection then goes through the scene camera into viewport space and out
            // through the UI camera.
            Vector3 v = _cam.WorldToViewportPoint(transform.position);
            Vector3 v2 = _uicam.ViewportToWorldPoint(v);
            _holder.transform.position = new Vector3(v2.x,
                                                         v2.y,
                                                         transform.position.z);

            // The drop is -0.2 on a screen 1024 pixels high and grows on shorter screens, to about
            // -0.27 at 768.
            Vector3 posWithOffset = transform.position + new Vector3(0, -0.2f * (1024f / UnityEngine.Screen.height), 0);

            v = _cam.WorldToViewportPoint(posWithOffset);
            v2 = _uicam.ViewportToWorldPoint(v);
            _extraInfoGroup.transform.position = new Vector3(v2.x,
                                                                 v2.y,
                                                                 transform.position.z);
        }
	}
    
    public void SetIconData( Color iconBGColor, string iconName, string districtId ) {
        
        _progressBar.color = iconBGColor;
        
        _collectButton.normalSprite = iconName;
        _collectButton.disabledSprite = iconName;
        // The pressed and hover states look up the icon name with a _hover suffix.
        _collectButton.pressedSprite = iconName + "_hover";
        _collectButton.hoverSprite = iconName + "_hover";
        _collectButton.target.spriteName = iconName;
        
		_tutorialHandler.AdditionalInfo = districtId;
		_tutorialHandler.Value = null;
		_tutorialHandler.ReadyToRegister = true;
	}
	
	void Awake()
	{
		_resourceLabel.text = string.Empty;
		_silverLabel.text = string.Empty;
		
		
		// These tween groups clear their label text when they finish, so each gain message
		// disappears after its animation.
		_resourceLabel.transform.parent.GetComponent<TweenGroup>().onFinished += ResourceFinished;
		_silverLabel.transform.parent.GetComponent<TweenGroup>().onFinished += BonusFinished;
		
		// Zoom effect
		SettlementControl.OnZoomChange += ZoomChanged;
	}
	
	void OnDestroy() {
		SettlementControl.OnZoomChange -= ZoomChanged;
	}
	
	void ZoomChanged( float zoomLevel ) {
		ShowExtraDetails( zoomLevel < SHOWING_ZOOM_LEVEL );
	}
	
	public void Collect ()
	{
		// Calls the click path directly, whatever the current registration state; only a missing
		// collect handler stops it.
		OnCollectClick ( null );
	}
	
	protected override void Started() {
		base.Started();
		ZoomChanged(PanZoom.SceneCamera.orthographicSize);
	}
	
	void OnCollectClick( GameObject button )
	{
		if (_pressCollectButton!=null)
		{
			// Unregistering before the callback stops a second click from collecting again until
			// the click handler is restored.
			UIEventListener.Get(_collectButton.gameObject).onClick -= OnCollectClick; // force an unregister
			_pressCollectButton();
		}
	}
	
	void ResourceFinished( MonoBehaviour tweenGroup )
	{
		_resourceLabel.text = string.Empty;
	}
	
	void BonusFinished( MonoBehaviour tweenGroup )
	{
		_silverLabel.text = string.Empty;
	}
		
	public void ShowExtraDetails( bool show )
	{
		if (_showingExtras!=show)
		{
			_showingExtras = show;

			// The per-hour label's visibility is decided from the rate at the moment the extras
			// toggle, so a later SetPerHourRate does not change it until the next toggle.
			_perHourShadow.SetActive ( _perHourRateValue > 0 );
			_perHourRate.gameObject.SetActive( _perHourRateValue > 0 );
			
			if (_tweenGroup != null)
			{
				_tweenGroup.Play( !_showingExtras );
			}
		}
	}

	public void SetProducedAndCap(double produced, int cap)
	{
        _resourceCurrent = produced;
        _resourceCap = cap;
		// Produced is truncated to an int for display, so 12.9 shows as 12.
		_producedTotal.text = string.Format( L10NUtils.Localize("production_cap"), L10NUtils.LocalizeNumber((int)produced), L10NUtils.LocalizeNumber(cap));
        
        // Only a positive amount outside a harvest re-arms the click; removing first keeps a
        // single registration.
        if ( produced > 0 && !_isHarvesting )
        {
            UIEventListener.Get(_collectButton.gameObject).onClick -= OnCollectClick; // force an unregister
            UIEventListener.Get(_collectButton.gameObject).onClick += OnCollectClick;
        }
	}

	public void SetPerHourRate(int perHourRate)
	{
		_perHourRateValue = perHourRate;
		if (_perHourRateValue <= 0)
		{
			_perHourRate.text = string.Empty;
		}
		else
		{
			_perHourRate.text = string.Format(L10NUtils.Localize("something_ph_color"), Utilities.COLOR_White, L10NUtils.LocalizeNumber(perHourRate));
		}
	}

	public void ShowHarvestEffect()
	{
		if (_isHarvesting)
		{
			return;
		}
		
		var asset = ClientSingleton.Instance.AssetBundleManager.LoadAsset( UnityEngine.Random.value > 0.5f ? "sfx/Harvest_Box_UI_1" : "sfx/Harvest_Box_UI_2", typeof(AudioClip) ) as AudioClip;
		ClientSingleton.Instance.AudioManager.PlaySound( asset, 1.0f, 1.0f, true );	
		
		UnityEngine.Object obj = UnityEngine.Object.Instantiate (_normalEffect);
		GameObject harvestEffectGo = (GameObject)obj;
		harvestEffectGo.transform.parent = _holder.transform;
		harvestEffectGo.transform.localPosition = new Vector3 (0, 30, 50);
		
		_isHarvesting = true;

        _spinnerWheel.SetActive(true);
        StartCoroutine(HideSpinnerDelay());
	}

    IEnumerator HideSpinnerDelay()
    {
        // The spinner is hidden after three seconds even if no resource gain arrives;
        // ShowResourceGain may hide it sooner.
        yield return new WaitForSeconds(3);

        if(_spinnerWheel.activeSelf)
        {
            _spinnerWheel.SetActive(false);
        }
    }
	
	public void ShowResourceGain( string resourceType, int resource)
	{
		_resourceLabel.text = L10NUtils.Localize(resourceType) + " +" + resource;
		
		_silverLabel.gameObject.SetActive(false);
		// The gain label is shown only for a positive amount, while the silver label is hidden and
		// made transparent.
		_resourceLabel.gameObject.SetActive(resource > 0);
		
		_resourceLabel.transform.parent.GetComponent<TweenGroup>().Play( true );
		_silverLabel.alpha = 0;
		
		UIEventListener.Get(_collectButton.gameObject).onClick -= OnCollectClick; // force an unregister
		UIEventListener.Get(_collectButton.gameObject).onClick += OnCollectClick;
		
		// Ending the harvest here allows the next ShowHarvestEffect and lets SetProducedAndCap
		// re-arm the click.
		_isHarvesting = false;

        _spinnerWheel.SetActive(false);
	}

    //This is the new method to set the progress bar
    public void SetProgress(float newProgress)
    {
        _progressBar.fillAmount = newProgress;
    }
}
