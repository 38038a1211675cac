/*
 * Shows a popup for one building upgrade in a district: its name, description, build time, cost,
 * effect lines, a prerequisite note, and a picture assembled from configured assets, centred and
 * scaled. SetData fills everything from the BuildingScreenMediator and DistrictService. Update
 * does nothing until SetData has finished, because it returns while _dataWasSet is false. From
 * then on, Update recomputes costs and affordability every frame, fades the building meshes with
 * the district label's alpha, and re-evaluates the build and queue buttons through
 * SetupButtonState. A build click either hands the building and district IDs to the caller's
 * delegate or starts the upgrade itself.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Shared.Animations;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class BuildingScreen : MediatedUi, IPopupWidget
{
	/// <summary>
	/// SetData receives this callback as its fourth argument; when it is set, OnClickBuild passes
	/// the chosen building and district to it instead of upgrading directly.
	/// </summary>
	public delegate void HandleBuildButtonClicked(string buildingID, string districtID);
	
	[SerializeField]
	private UILabel _districtName=null;

	[SerializeField]
	private UILabel _buildingName=null;

	[SerializeField]
	private UILabel _branchName=null;

	[SerializeField]
	private UILabel _modifiers=null;

	[SerializeField]
	private UILabel _description=null;

	[SerializeField]
	private UILabel _timeLeft=null;

	[SerializeField]
	private UILabel _buttonLabel=null;

	[SerializeField]
	private UILabel _alreadyBuildLabel=null;

	[SerializeField]
	private UIEventListener _buildButton=null;
	
	[SerializeField]
	private GameObject _imageHolder=null;
	
	[SerializeField]
	private GameObject _infoButtonHolder=null;
	
	[SerializeField]
	private float _bgHeight=0;
	
	[SerializeField]
	private BaseTutorialStateHandler _tutorialHandler=null;
	
	[SerializeField]
	private PrefabInstantiator _viewQueuesHolder=null;
	
	[SerializeField]
	private PrefabInstantiator _resourcesHolder=null;
	
	[SerializeField]
	private GameObject _buildButtonGroup=null;

	private ResourcesWidget _resourcesWidget=null;

	/// <summary>
	/// Widest picture, in image-holder local units, that is shown at scale 1; SetData shrinks wider
	/// compositions to this width.
	/// </summary>
	private float _imageMaxWidth=450;
	
	private string _buildingID=string.Empty;
	private string _districtID=string.Empty;
	/// <summary>
	/// Prerequisite upgrade ID from DistrictService, empty when there is none; ShowPreReqBuilding
	/// reloads the screen with it.
	/// </summary>
	private string _reqBuilding=string.Empty;
	
	/// <summary>
	/// Picture parts built by SetData, ordered back to front; Update fades them and FixTextures
	/// replaces placeholder textures on them.
	/// </summary>
	private List<Transform> _buildingAssets=null;

	private ViewQueuesButton _viewQueuesButton=null;

	private BuildingScreen.HandleBuildButtonClicked _handleDelegate;
	
	/// <summary>
	/// Guard for Update; it is set only at the very end of SetData.
	/// </summary>
	private bool _dataWasSet=false;
	private string _raceId=null;

	/// <summary>
	/// Localisation key joining race, district and upgrade with underscores, e.g. race "r",
	/// district "d", upgrade "u" gives "r_d_u".
	/// </summary>
	private string CreateLocalisableBuilding( string upgradeID, string districtId)
	{
		return L10NUtils.Localize(string.Format("{0}_{1}_{2}", _raceId, districtId, upgradeID));
	}

	/// <summary>
	/// Same key as CreateLocalisableBuilding with a "_desc" suffix, giving the description text.
	/// </summary>
	private string CreateLocalisableBuildingDescription( string upgradeID, string districtId)
	{
		return L10NUtils.Localize(string.Format("{0}_{1}_{2}_desc", _raceId, districtId, upgradeID));
	}

	protected override void OnDestroy()
	{
		// Detaches the click handler that SetData attaches, so the button does not keep a listener
		// on a destroyed screen.
		_buildButton.onClick -= new UIEventListener.VoidDelegate( OnClickBuild);
		base.OnDestroy();
	}
	
	private void OnClickBuild( GameObject go)
	{
		// Hides the button and closes the popup before acting on the click.
		_buildButton.gameObject.SetActive(false);
		ClientSingleton.Instance.UIStateManager.HideUI(transform.parent.gameObject);

		if ( _handleDelegate != null)
		{
			_handleDelegate( _buildingID, _districtID);
		}
		else
		{
			// Upgrades directly only when the builder count differs from the builder queue length,
			// that is, when the queue does not hold one entry per builder.
			if ( SettlementService.GetQueueData().NumBuilders != SettlementService.GetQueueData().BuilderQueue.Count)
			{
				DistrictService.UpgradeDistrict(_districtID,_buildingID);
			}
		}
	}

	protected override void Awoken()
	{
		_dataWasSet=false;
		// The mediator must exist before SetData runs; SetData returns early while it is null.
		_mediator= new BuildingScreenMediator();
		_resourcesWidget=_resourcesHolder.InstantiatePrefab<ResourcesWidget>();
		_resourcesWidget.SetTitle(string.Empty);
		// Lays the cost icons out five per row and asks the grid to reposition them.
		_resourcesWidget.GetComponentInChildren<UIGrid>().maxPerLine=5;
		_resourcesWidget.GetComponentInChildren<UIGrid>().repositionNow=true;
		// Registers the build button with the tutorial under a fixed field name; SetData later
		// adds the building ID as AdditionalInfo.
		_tutorialHandler.FieldName="tut_building_screen_build_button";
		_tutorialHandler.Value=null;
		_tutorialHandler.ReadyToRegister =true;
		_viewQueuesButton=_viewQueuesHolder.InstantiatePrefab<ViewQueuesButton>();
		_viewQueuesButton.LocalizedLabelText= L10NUtils.Localize( "view_queues_builders_description");
		// Stays hidden until SetupButtonState decides whether the queue is full or the building is
		// already queued.
		_viewQueuesButton.gameObject.SetActive(false);
	}

	private void Update ()
	{
		if ( _dataWasSet==false) 
		{
			return;
		}

		// Costs are rebuilt every frame from the mediator, with the sixth ResourceBundle value
		// fixed at 0, so the affordability check follows the player's current resources.
		IUpgradeQuery upgrade=(_mediator as BuildingScreenMediator).GetUpgrade	( _districtID, _buildingID	);
		ResourceBundle resources= new ResourceBundle(upgrade.SilverCost, upgrade.FoodCost, upgrade.StoneCost, upgrade.TimberCost, upgrade.OreCost, 0);
		
		_resourcesWidget.SetState(true);
		_resourcesWidget.SetCosts( resources, false);

		// The result of UpdateCanAfford decides whether the build button's image-button component
		// is enabled.
		bool costsChanged=_resourcesWidget.UpdateCanAfford( ( _mediator as BuildingScreenMediator).GetCurrentResources() );
		
		( _buildButton.GetComponent<UIImageButton>() ).enabled=costsChanged;

		if ( _buildingAssets!=null)
		{
			foreach (Transform trans in _buildingAssets)
			{
				if (trans!=null)
				{
					MeshRenderer mesh= trans.GetComponent<MeshRenderer>();
					// Multiplies each mesh colour by the district label's final alpha, so the
					// picture fades in and out together with the label.
					mesh.material.SetColor("_ColorMulty", new Color(1.0f,1.0f,1.0f,_districtName.finalAlpha));
				}

			}
		}
		
		SetupButtonState();
	}

	/// <summary>
	/// Clears the current picture and waits one frame so the destroyed objects are gone, then
	/// reloads the screen for the prerequisite building with the same district and delegate.
	/// </summary>
	private IEnumerator ShowPreReqBuildingImpl()
	{
		foreach( Transform thing in _imageHolder.transform)
		{
			Destroy(thing.gameObject);
		}
		yield return null;
		SetData(null, _reqBuilding, _districtID, _handleDelegate);
	}

	private void ShowPreReqBuilding(GameObject go)
	{
		StartCoroutine(ShowPreReqBuildingImpl());
	}
	
	/// <summary>
	/// Polls once per frame for an atlas used by a popup asset that is not an animation and whose
	/// main texture is not the "1x1-pixel" placeholder. When one is found, it gives that texture to
	/// every building mesh still showing the placeholder. While every matching atlas still has the
	/// placeholder, the loop keeps waiting.
	/// </summary>
	private IEnumerator FixTextures( string rootBuildingID)
	{
		var wait = true;
		Texture newTexture = null;

		do
		{
			ClientConfig clientConfig = ClientSingleton.Instance.UiModel.ClientConfig;

			foreach (AssetConfig asset in clientConfig.Upgrades[rootBuildingID].AssetsToShow)
			{
				if (asset.ShowInPopup && asset.AssetType != "animation")
				{
					var atlas = ClientSingleton.Instance.SettlementBuildingsManager.NewSettlementAtlases.GetAtlasWith(asset.AssetName);
					if ( atlas.Material.mainTexture.name != "1x1-pixel")
					{
						newTexture = atlas.Material.mainTexture;
						wait = false;
						// Stops at the first real texture, so a single texture replaces all
						// placeholders.
						break;
					}
				}
			}

			yield return null;

		}
						while (wait);
		
		//we found a new texture, re-apply every building image with the 1x1-pixel
		if(_buildingAssets!=null && newTexture!=null)
		{
			foreach (Transform trans in _buildingAssets)
			{
				MeshRenderer mesh= trans.GetComponent<MeshRenderer>();
				if(mesh.material.mainTexture.name == "1x1-pixel")
				{
					mesh.material.mainTexture = newTexture;
				}
			}
		}
	}

	/// <summary>
	/// Expects args[1] as the building ID, args[2] as the district ID, and args[3] as a
	/// HandleBuildButtonClicked or null; args[0] is not read. Builds the text, costs, button state
	/// and picture, then sets _dataWasSet so Update starts refreshing.
	/// </summary>
	public void SetData( params object[] args)
	{
		if ( _mediator == null) 
		{
			return;
		}

		_buildButton.gameObject.SetActive(true);
		BuildingScreenMediator casted= _mediator as BuildingScreenMediator;
		_buildingID=(string)args[1];
		_districtID=(string)args[2];
		_handleDelegate=(HandleBuildButtonClicked)args[3];
		_tutorialHandler.AdditionalInfo=_buildingID;
		
		_buildButton.gameObject.SetActive( _handleDelegate!=null);

		// Removing the handler before adding it keeps a single subscription when SetData runs
		// again, as it does from ShowPreReqBuildingImpl.
		_buildButton.onClick -= new UIEventListener.VoidDelegate( OnClickBuild);
		_buildButton.onClick += new UIEventListener.VoidDelegate( OnClickBuild);

		_raceId=casted.GetRaceId();

		string modiferText=string.Empty;
		int countOfModifiers=0;

		bool iswallupgrade=casted.IsWall(_buildingID);
		
		Dictionary<string, float> mods=casted.GetUpgradeMods(_districtID, _buildingID);
		SetupButtonState();
		
		int preTroopCount=0;
		
		foreach ( KeyValuePair<string, float> mod in mods) 
		{
			// Only positive modifiers produce a line.
			if ( mod.Value>0) 
			{
				int wallHitpoints=0;
				// For walls the number shown is the gain over the current wall stats. A
				// troop-count modifier records its value and gives the attack at that troop count
				// minus the current attack. Any other modifier gives the HP at the troop count
				// recorded so far (0 if no troop-count entry came earlier) minus the current HP.
				if ( iswallupgrade) 
				{
					WallsStatValues currentStat=casted.GetCurrentWallStats(_districtID);
	
					if ( casted.IsTroopCountMod(mod.Key)) 
					{
						preTroopCount=(int)mod.Value;
						wallHitpoints=casted.GetWallsAttack(preTroopCount)-currentStat.AttackVal;
					} 
					else 
					{
						wallHitpoints=casted.GetWallsHP(preTroopCount)-currentStat.HPVal;
					}
				}

				//sets up label
				
				if ( ++countOfModifiers==1) 
				{
					// The first counted modifier also sets the branch label: walls get a fixed
					// troop-count title, and other upgrades get the same text as their modifier
					// line.
					if ( ! iswallupgrade) 
					{
						if(casted.IsWorkerMod(mod.Key))
						{
							//we need per hour
							_branchName.text =  (String.Format( L10NUtils.Localize(mod.Key+"_effect_label"), casted.GetItemsPerHour() ) ).ToUpperDigit();
						}
						else
						{
							// Values up to 1 are treated as fractions and multiplied by 100, so
							// 0.25 shows as 25 while 3 stays 3.
							_branchName.text = (  String.Format( L10NUtils.Localize(mod.Key+"_effect_label"), (mod.Value <=1 ? mod.Value*100 : mod.Value ) ) ).ToUpperDigit();
						}
					} 
					else 
					{
						//if it is a wall, passive effect is not relevant - just the troop count modification
						_branchName.text= L10NUtils.Localize("wall_troop_count_title").ToUpper();
					}
				}

				if ( !iswallupgrade) 
				{
					if(casted.IsWorkerMod(mod.Key))
					{
						// Worker modifiers show items per hour from the mediator instead of the
						// modifier value; every line after the first starts with a newline.
						modiferText+= (countOfModifiers==1 ? string.Empty : "\n")+ (String.Format( L10NUtils.Localize(mod.Key+"_effect_label"), casted.GetItemsPerHour() ) ).ToUpperDigit();
					}
					else
					{
						modiferText+= (countOfModifiers==1 ? string.Empty : "\n")+ (String.Format( L10NUtils.Localize(mod.Key+"_effect_label"), (mod.Value <=1 ? mod.Value*100 : mod.Value ) ) ).ToUpperDigit();
					}
				} 
				else if ( !casted.IsTroopCountMod(mod.Key)) 
				{
					// Applies the same fraction rule to the computed wall gain, e.g. a gain of 40
					// stays 40.
					modiferText+= (countOfModifiers==1 ? string.Empty : "\n") +(String.Format( L10NUtils.Localize(mod.Key+"_effect_label"), (wallHitpoints <=1 ? wallHitpoints*100f : wallHitpoints ) ) ).ToUpperDigit();

				}
				else 
				{
					//wall hp is not displayed, we need to decrease countOfModifiers for adding newlines of the label
					
					countOfModifiers--;
				}
			}
		}
		
		List<string> recruitModifiers=(_mediator as BuildingScreenMediator).GetUpgradeAbilities(_districtID, _buildingID);
		
		foreach(string item in recruitModifiers)
		{
			// Each recruitable unit adds one line; the newline sits inside the formatted unit
			// name, so it lands wherever the localised text places the name.
			string text=( String.Format(L10NUtils.Localize("building_panel_recruitment_unit"), ( L10NUtils.Localize("unit_TRINITY_"+item) + "\n" ))).ToUpperDigit();

			// A separator is added only when exactly one modifier line comes before it.
			if(countOfModifiers==1) 
			{
				modiferText+="\n";
			}
			
			modiferText+=text;
			
			_branchName.text=text;
		}
				
		// The handler is removed first so that reloading the screen does not stack handlers on the
		// info button.
		_infoButtonHolder.GetComponent<UIEventListener>().onClick-=ShowPreReqBuilding;
		_reqBuilding=DistrictService.GetUpgradePrereq(_districtID,_buildingID);

		if(!String.IsNullOrEmpty(_reqBuilding))
		{
			bool hasBuilding=DistrictService.HasUpgrade(_districtID,_reqBuilding);
			// The label is grey when the prerequisite already exists in the district and red when
			// it is missing.
			_branchName.color= hasBuilding ? Utilities.KOTR_Grey_Color : Utilities.KOTR_Red_Color;
			
			_branchName.text=String.Format(L10NUtils.Localize("building_panel_requires_prefix"), CreateLocalisableBuilding(_reqBuilding,_districtID) );
			
			// The info button appears only for a missing prerequisite and opens that building's
			// screen.
			_infoButtonHolder.SetActive(!hasBuilding);
			
			if(!hasBuilding)
			{
				_infoButtonHolder.GetComponent<UIEventListener>().onClick+=ShowPreReqBuilding;
				float tempSize = 225;

				Vector2 printedSizeOfText = _branchName.CalculatePrintedSize(_branchName.text);
				// Places the info button 225 units plus half the label's printed width to the
				// right, e.g. text 200 wide puts it at x 325.
				float tempX=tempSize + printedSizeOfText.x / 2;
				_infoButtonHolder.transform.localPosition = new Vector3(tempX, _infoButtonHolder.transform.localPosition.y, _infoButtonHolder.transform.localPosition.z);
			}
		}
		else
		{
			// Without a prerequisite the branch label is cleared, replacing any text set above.
			_branchName.text=string.Empty;
		}
		

		_modifiers.text= modiferText;
		_districtName.text= L10NUtils.Localize("settlement_district_" + _districtID);
		_buildingName.text= CreateLocalisableBuilding(_buildingID, _districtID);
		_description.text=CreateLocalisableBuildingDescription(_buildingID, _districtID);
		_timeLeft.text= L10NUtils.LocalizeTimePretty( (_mediator as BuildingScreenMediator).GetUpgrade( _districtID, _buildingID).BuildTime);

		IUpgradeQuery costs = (_mediator as BuildingScreenMediator).GetUpgrade  (_districtID, _buildingID)	;
		var resources = new ResourceBundle(costs.SilverCost, costs.FoodCost, costs.StoneCost, costs.TimberCost, costs.OreCost, 0);

		_resourcesWidget.SetState(true);
		_resourcesWidget.SetCosts(resources,false);

		bool costsChanged=_resourcesWidget.UpdateCanAfford( (_mediator as BuildingScreenMediator).GetCurrentResources() );
		(_buildButton.GetComponent<UIImageButton>() ).enabled=costsChanged;

		//1.) there is a pre-building requirement
		//a.) building was already built
		//b.) building was not built
		//2.) there is not pre-building requirement
		//c.) building was already built
		//d.) building was not built

		/*
		 * hides the build button in the case that
		 * there is requirement
		 * -requirement not built -> see a)
		 * -requirement built but the current building is not built -> see b)
		 * or if the current building is built
		 *  -> see c)
		 */
		bool hideFromPreReq=false;
		// The button is hidden when there is a prerequisite and either this upgrade is already
		// built or the prerequisite is missing; with no prerequisite, this step never hides it.
		if(!String.IsNullOrEmpty(_reqBuilding))
		{
			if(DistrictService.HasUpgrade(_districtID, _buildingID))
			{
				hideFromPreReq=true;
				_alreadyBuildLabel.text= L10NUtils.Localize("building_panel_error_static_alreadybuilt_label");
			} 
			else if (!DistrictService.HasUpgrade(_districtID, _reqBuilding))
			{
				hideFromPreReq=true;
				_alreadyBuildLabel.text= L10NUtils.Localize("building_panel_requires");
			}
		}
		
		_buildButton.gameObject.SetActive(!hideFromPreReq);
		// The status label takes the button's place whenever the button is hidden.
		_alreadyBuildLabel.gameObject.SetActive(!_buildButton.gameObject.activeSelf);
		
		// Picture assets come from the config entry of the root level of this upgrade, not from
		// the upgrade itself.
		var rootId = casted.GetRootLevelId(_buildingID);
		
		List<Transform> objectsToAlign=new List<Transform>();
		
		ClientConfig clientConfig = ClientSingleton.Instance.UiModel.ClientConfig;
		
		foreach (AssetConfig asset in clientConfig.Upgrades[rootId].AssetsToShow)
		{
			if (asset.ShowInPopup)
			{
				ClientSingleton.Instance.SettlementBuildingsManager.AddAssetToHolder( asset, _imageHolder, true, false, false );
			}
		}
		
		foreach ( Transform thing in _imageHolder.transform) 
		{
			// Each part goes to layer 0 and render queue 3001; animated sprite parts get 3002 so
			// they draw after the static parts.
			thing.gameObject.layer=0;
			thing.renderer.material.renderQueue=3001;
			if ( thing.GetComponent<SpriteAnimPlayer>()!=null) 
			{
				thing.renderer.material.renderQueue=3002;
			}
			objectsToAlign.Add(thing);
		}

		// Runs on ClientSingleton rather than on this component.
		ClientSingleton.Instance.StartCoroutine(FixTextures(rootId));
		
		// Averages localPosition plus mesh bounds centre over all parts and subtracts that
		// average, centring the group on the holder; minX and maxX track the horizontal extent
		// used for scaling.
		Vector3 middlePointX= Vector3.zero;
		float minX=float.MaxValue;
		float maxX=float.MinValue;
		foreach ( Transform thing in objectsToAlign) 
		{
			middlePointX+=thing.localPosition;
			middlePointX+=thing.GetComponent<MeshFilter>().sharedMesh.bounds.center;
			
			float midpoint= thing.localPosition.x;
			float size=thing.GetComponent<MeshFilter>().sharedMesh.bounds.extents.x;
			
			if ( midpoint+size>maxX) 
			{
				maxX= midpoint+size;
			}
			
			if (  midpoint-size<minX) 
			{
				minX= midpoint-size;
			}
		}
		
		
		middlePointX /= objectsToAlign.Count;
		
		foreach ( Transform thing in objectsToAlign) 
		{
			thing.localPosition -= middlePointX;
		}
		
		//sorts according to asssets depth order in the list (first items are background -> last item is foreground
		objectsToAlign.Sort( delegate( Transform a, Transform b)
		{
			// The negated comparison sorts by descending z; the loop below then rewrites z as 0,
			// -0.1, -0.2 and so on, keeping that order with even spacing.
			return -a.localPosition.z.CompareTo(b.localPosition.z);
		});
		
		for ( int i=0;i<objectsToAlign.Count;i++) 
		{
			objectsToAlign[i].localPosition=new Vector3(objectsToAlign[i].localPosition.x, objectsToAlign[i].localPosition.y, i*-0.1f);
		}
		
		_buildingAssets=objectsToAlign;
		
		//scale stuff so that it is appropriate inside the view
		float scale=1;
		// Only scales down: a width of 900 against the 450 limit gives 0.5, while a width of 300
		// keeps scale 1.
		float xDiff=(maxX-minX);
		
		if ( xDiff>_imageMaxWidth) 
		{
			scale=(_imageMaxWidth/xDiff);
		}
		
		_imageHolder.transform.localScale=Vector3.one*scale;
		
		_dataWasSet=true;
	}

	/// <summary>
	/// Uses the free builder slots, the collectable slots and whether this building is queued to
	/// choose between the build button group and the view-queues button; it is called from SetData
	/// and every frame from Update.
	/// </summary>
	private void SetupButtonState()
	{

		if (_mediator == null)
		{
			return;
		}
		var castedMediator = (_mediator as BuildingScreenMediator);

		int freeSlots=castedMediator.GetFreeSlotsCount();
		int collectionSlots=castedMediator.GetCollectSlotsCount();

		bool isBuildingInQueue= castedMediator.IsBuildingInQueue(_districtID, _buildingID);

		// The view-queues button shows when no slot is free or this building is already queued;
		// the build group shows only when a slot is free and the building is not queued.
		_viewQueuesButton.gameObject.SetActive(freeSlots==0 || isBuildingInQueue);

		_buildButtonGroup.SetActive( freeSlots>0 && !isBuildingInQueue);
		
		/*
		 * if...
		 * - the building is currently in queue -> disable the labels
		 * - there are available free slots -> enabled labels
		 * - there are available collection slots AND free slots -> enable labels
		 * - there are available collection slots but NO free slots -> disable labels...
		 */
		_viewQueuesButton.CanCollect= collectionSlots>0 && !isBuildingInQueue;
	}
	
	/// <summary>
	/// IPopupWidget settings for this screen: no grayscale, a close button, no image, a glow, the
	/// "backdrop" texture and the serialized background height.
	/// </summary>
	public bool IsImageGrayScale()
	{
		return false;
	}

	public bool ShowCloseButton()
	{
		return true;
	}

	public bool ShowImage()
	{
		return false;
	}

	public bool ShowGlow()
	{
		return true;
	}

	public string GetTexturePath()
	{
		return "backdrop";
	}

	public float GetBgHeight()
	{
		return _bgHeight;
	}
}
