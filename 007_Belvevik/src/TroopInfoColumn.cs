/*
 * Shows one troop's bust image, name and stats, and opens a troop info popup when the info button
 * or the image is tapped. SetAtlas supplies the atlas whose texture and sprites the image uses. It
 * must come before SetData, which looks up the bust sprite in that atlas. The popup is given the
 * spec stored by the last SetData call.
 */
using UnityEngine;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;

public class TroopInfoColumn : MonoBehaviour
{
    [SerializeField]
    private PrefabInstantiator _infoHolder;

    [SerializeField]
    private PrefabInstantiator _statsHolder;

    [SerializeField]
    private UITexture _troopTexture;

    [SerializeField]
    private UIForwardEvents _imageTouchForwarder;

    private NameInfoWidget _nameInfoWidget;
    private StatsInfo _statsInfo;
    private UIAtlas _troopsAtlas;
    private Belvevik.AssetBundleManager.AssetBundleManager _assetManager;
    private IUIStateManager _stateManager;
    private UnitSpec _spec;

    public void SetAtlas(UIAtlas atlas)
    {
        _troopsAtlas = atlas;
        if(_troopsAtlas != null)
        {
            // The image draws the atlas texture directly and SetData later crops it with uvRect,
            // so both the main and the alpha texture of the atlas material are copied here.
            _troopTexture.mainTexture = _troopsAtlas.spriteMaterial.mainTexture;
            _troopTexture.alphaTexture = _troopsAtlas.spriteMaterial.GetTexture("_AlphaTex");
            _troopTexture.enabled = false;
            _troopTexture.enabled = true;
        }
        else
        {
            _troopTexture.mainTexture = null;
            _troopTexture.alphaTexture = null;
        }
    }

    public UIAtlas GetAtlas()
    {
        return _troopsAtlas;
    }

    private void Awake()
	{
		_assetManager = ClientSingleton.Instance.AssetBundleManager;
		
		_stateManager = ClientSingleton.Instance.UIStateManager;
		
        _nameInfoWidget = _infoHolder.InstantiatePrefab<NameInfoWidget>();
		_nameInfoWidget.InfoButtonListener.onClick -= OnInfoClick;
		_nameInfoWidget.InfoButtonListener.onClick += OnInfoClick;
		
		// Touches on the troop image are forwarded to the info button, so tapping either one opens
		// the same popup.
		_imageTouchForwarder.target = _nameInfoWidget.InfoButtonListener.gameObject;
		
        _statsInfo = _statsHolder.InstantiatePrefab<StatsInfo>();
        _statsInfo.ShowSize = false;
    }

    private void OnInfoClick(GameObject go){
		
		ControllerData controller = new ControllerData();
		controller.TypeOfUI = UITypes.POPUP;
		controller.Animated = true;
		
		GameObject popGO = _stateManager.InstantiateUI("PopupWindow",controller,"TroopInfoPopup",_spec,true);
		_stateManager.ShowUI(popGO);
	}
	
    public void SetData(int unitId, AttackStats stats, UnitSpec spec)
    {
        // A unitId of 0 leaves the column and the stored spec unchanged.
        if (unitId != 0)
        {
            _spec = spec;
            _nameInfoWidget.Init(L10NUtils.Localize("unit_TRINITY_UNIT_short_" + unitId), spec.EnumType);

            _statsInfo.SetAllTroops(stats);

            string bustImageName = "troop_bust_" + unitId;
            UIAtlas.Sprite bustimage = _troopsAtlas.GetSprite(bustImageName);
            // If the atlas has no bust sprite for this id, the image keeps its previous uvRect.
            if(bustimage != null){
             	_troopTexture.uvRect = bustimage.outer;
            }
            
        }
    }


}
