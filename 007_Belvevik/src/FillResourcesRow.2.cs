/*
 * A market row that sells one fill pack of a resource. It shows the amount, the resource icon, the
 * cost subtext and an optional revolving image. When the buy button is pressed it reports its item
 * id and button through a callback. The owner calls BuyUnderway and BuyCompleted around a
 * purchase; the button is disabled while a purchase runs and restored afterwards.
 */
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Kotr.Model;

public class FillResourcesRow: MonoBehaviour
{
	[SerializeField] private UILabel _qtyLabel;
	[SerializeField] private UITextureLoader _textureLoad;
	[SerializeField] private UITextLabelSet _subtextLabel;
	[SerializeField] private UINetworkImageButton _buyButton;
	[SerializeField] private UIEventListener _buyButtonListener; 
	[SerializeField] private UITexture _revTexture;
	private int _resourceItemId;
	private ResourceTypes _resource;
	private bool _hasRev;
	
	public delegate void PurchaseFillCallback(int purchaseId, PremiumButton button);
	private PurchaseFillCallback _fillCallback;
	
	private bool _buyUnderway;
	
	private bool _started;
	
	private void ButtonPressed(GameObject button)
	{
			if(_fillCallback != null)
			{
				_fillCallback(_resourceItemId, _buyButton);	
			}
	}
	
	private void Start()
	{
		// Calls to BuyUnderway or BuyCompleted made before Start only record the flag; Start and
		// OnEnable then apply it to the button.
		_started = true;
		CorrectButtonState();
	}
	
	private void OnEnable()
	{
		CorrectButtonState();
	}
	
	public void BuyCompleted()
	{
		_buyUnderway = false;
		if(_started)
		{
			CorrectButtonState();
		}
	}
	
	public void BuyUnderway()
	{
		_buyUnderway = true;
		if(_started)
		{
			CorrectButtonState();
		}
	}
	
	private void CorrectButtonState()
	{
		if(!_buyUnderway)
		{
			_buyButton.OnNetworkActivityComplete();
		}
		else
		{
			_buyButton.ForceState(UINetworkImageButton.State.kDisabled);
		}
	}
	
	public Texture2D GetResourceTextureFromResource(ResourceTypes resType)
	{
		string resTexture = null;
		// A type with no case here leaves the name null, so the load path becomes just
		// "marketplace/".
		switch(resType)
		{
		case ResourceTypes.Timber:
		resTexture = "resource_icon_timber";
		break;
		case ResourceTypes.Stone:
		resTexture = "resource_icon_stone";
		break;
		case ResourceTypes.Ore:
		resTexture = "resource_icon_ore";
		break;
		case ResourceTypes.Food:
		resTexture = "resource_icon_food";
		break;
		case ResourceTypes.Silver:
		resTexture = "resource_silver";
		break;
		}
		return ClientSingleton.Instance.AssetBundleManager.LoadAsset("marketplace/" + resTexture,typeof(Texture2D)) as Texture2D;
	}
	
	public void SetupRow(int resourceItemId, ResourceTypes resType , ResourcePurchaseItem item, PurchaseFillCallback buttonCallback)
    {
		_resourceItemId = resourceItemId;
		_resource = resType;
		// Removing the callback before adding it stops repeated SetupRow calls with the same
		// callback from invoking it more than once per press.
		_fillCallback -= buttonCallback;
		_fillCallback += buttonCallback;
		
		_qtyLabel.text = item.NumResources.ToString();
		
		_textureLoad.SetTexture(GetResourceTextureFromResource(resType));
		
		_subtextLabel.LocalizedTextKey = "market_purchase_subtext";
		// The subtext fills in the resource amount and the gold cost.
		_subtextLabel.SetDynamicInformation(item.NumResources, item.GoldCost);

		_buyButtonListener.onClick -= ButtonPressed;
		_buyButtonListener.onClick += ButtonPressed;
		
		// The revolving image is hidden first and shown only if its asset is already loaded. This
		// method does not start a load itself.
		if(_revTexture != null) _revTexture.enabled = false;
    
		if(_revTexture != null)
		{
			if(ClientSingleton.Instance.AssetBundleManager.AssetLoaded("marketplace/" + item.RevolvingAsset))
			{
				Texture2D revTexture =  ClientSingleton.Instance.AssetBundleManager.LoadAsset("marketplace/" + item.RevolvingAsset,typeof(Texture2D)) as Texture2D;
				_revTexture.mainTexture = revTexture;
				_revTexture.enabled = true;
			}
		}
		
		
		if(_started)
		{
			CorrectButtonState();
		}
    }
}
