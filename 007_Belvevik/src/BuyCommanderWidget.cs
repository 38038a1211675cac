/*
 * Shows a commander's silver price together with either an enlist button or a button that opens
 * the market. Awake wires both buttons and fetches the UI state manager, which a buy-resources
 * click relies on. SetData decides which button is visible by comparing the price with the
 * player's silver.
 */
using UnityEngine;

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Resources = Belvevik.Kotr.Model.Resources;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;

public class BuyCommanderWidget : MonoBehaviour
{
	#region Inspector Properties
	
		[SerializeField] private UINetworkImageButton _enlistButton;
		[SerializeField] private UIImageButton _buyResourcesButton;
		
		[SerializeField] private UILabel _costLabel;
		[SerializeField] private UISprite _costSprite;
	
	#endregion
	
	#region Properties
	
	IUIStateManager _stateManager;
	
	/// <summary>
	/// Invoked with null rather than the clicked object when enlist is pressed. Nothing happens
	/// while it is unset.
	/// </summary>
	public UIEventListener.VoidDelegate EnlistClickDelegate;
		
	#endregion
	
	#region Methods
	
		#region Initialization
		
			public void Awake()
			{
				UIEventListener.Get(_enlistButton.gameObject).onClick += HandleEnlistClick;
				UIEventListener.Get(_buyResourcesButton.gameObject).onClick += HandleBuyResourcesClick;
						
				_stateManager = ClientSingleton.Instance.UIStateManager;
			}
		
		#endregion
		
		#region Custom Methods
		
			public void HandleEnlistClick( GameObject go )
			{
				if (EnlistClickDelegate != null)
				{
					EnlistClickDelegate( null );
				}
			}
			
			public void HandleBuyResourcesClick( GameObject go )
			{	
				GameObject market = _stateManager.InstantiateUI("MarketTradeScreen", new object[] { 1 } ); // 1 = silver
				_stateManager.ShowUI( market );
			}
			
			/// <summary>
			/// Passes the end of network activity on to the enlist button.
			/// </summary>
			public void NotifyNetworkActivityComplete()
			{
				_enlistButton.OnNetworkActivityComplete();
			}
		
			public void SetData( int silverCost, Resources resources )
			{
				// A price equal to the silver held counts as affordable.
				bool hasEnoughResources = silverCost <= resources.Silver;
				
				_costLabel.color = hasEnoughResources ? Color.white : Utilities.KOTR_Red_Color;
				_costLabel.text = L10NUtils.LocalizeNumber( silverCost );
				
				// Places the cost icon left of the label at label x - width/2 - 15. A label at x 0
				// and 60 wide puts the icon at -45.
				_costSprite.transform.localPosition = new Vector3( _costLabel.transform.localPosition.x - _costLabel.width/2 - 15, _costSprite.transform.localPosition.y, _costSprite.transform.localPosition.z );
				
				// Exactly one of the two buttons is visible after this.
				_enlistButton.gameObject.SetActive( hasEnoughResources );
				_buyResourcesButton.gameObject.SetActive( !hasEnoughResources );
			}
		
		#endregion
	
	#endregion
}
