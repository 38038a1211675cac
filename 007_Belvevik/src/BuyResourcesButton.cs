/*
 * A button that creates and shows the market trade screen on click, with a description whose
 * locale key can be set.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;

public class BuyResourcesButton : MonoBehaviour
{
	[SerializeField] private UILocalize _localeDescription;
	[SerializeField] private UILabel _descriptionLabel;
	
	[SerializeField] private UIEventListener _buttonEventListener;
	
	private IUIStateManager _stateManager;
	
	public string DescriptionLocaleKey
	{
		set
		{
			// Setting the key relocalises the text at once. The property has no getter.
			_localeDescription.key = value;
			_localeDescription.Localize();
		}
	}
	
	private void Awake()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
	
		// Removing the handler before adding it keeps a single OnClick subscription on this
		// listener.
		_buttonEventListener.onClick -= OnClick;
		_buttonEventListener.onClick += OnClick;
	}
	
	private void OnClick(GameObject go)
	{	
		GameObject market = _stateManager.InstantiateUI("MarketTradeScreen", new object[] { 1 } ); // 1 = silver
		_stateManager.ShowUI( market );
	}
}
