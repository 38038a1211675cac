/*
 * A scroll-list item that shows one attacker's sigil and opens that battle's report when tapped.
 * The list calls SetData or UpdateData with a DefenceSigilButtonData, which feeds the sigil's user
 * id and info. A click closes the login defence report screen, then instantiates and shows the
 * battle report panel for the stored battle id.
 */
using UnityEngine;
using System;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;

public class DefenceSigilButton : MonoBehaviour, IDigitScrollWidget
{
	[SerializeField]
	private PrefabInstantiator _sigilHolder;
	
	private SigilButton _sigilButton;
	private IUIStateManager _stateManager;
	private DefenceSigilButtonData _data;
	
	/// <summary>
	/// Required by IDigitScrollWidget, which assigns it.
	/// </summary>
	public int Index { get; set; }
	
	public GameObject GameObject
	{
		get
		{
			return gameObject;
		}
	}
	
	private void Awake()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
		
		_sigilButton = _sigilHolder.InstantiatePrefab<SigilButton>();
		// Turning off the sigil's own click handling leaves OnSigilClick as the click response.
		_sigilButton.DefaultClickBehaviour = false;
		
		_sigilButton.EventListener.onClick -= OnSigilClick;
		_sigilButton.EventListener.onClick += OnSigilClick;
	}
	
	private void OnSigilClick(GameObject go)
	{
		_stateManager.HideUI(_stateManager.GetFromStack(LoginDefenseReportScreen.RES_ID));
		
		var controllerData = _stateManager.GetDefaultControllerData(BattleReportUI.RES_ID);
		// Without default controller data for the battle report, a new one anchored top-centre is
		// used; either way the type and animation are then forced.
		if(controllerData == null)
		{
			controllerData = new ControllerData();
			controllerData.Anchor = Belvevik.StateManager.Client.SceneAnchor.TOP_CENTER;
		}
		
		controllerData.TypeOfUI = Belvevik.StateManager.Client.UITypes.PANEL;
		controllerData.Animated = true;
		
		GameObject battleReportUi = _stateManager.InstantiateUI(BattleReportUI.RES_ID, controllerData, _data.battleId);
		_stateManager.ShowUI(battleReportUi);
	}
	
	/// <summary>
	/// Makes the sigil clip to the parent scroll list's panel and lets dragging on it scroll the
	/// list.
	/// </summary>
	public void SetParentClippingPanel(UIPanel panel, UIDraggablePanel dragPanel)
	{
		_sigilButton.SigilPanel.cascadeClipping = true;
		_sigilButton.SigilPanel.parentClippingPanel = panel;
		_sigilButton.DragContents.draggablePanel = dragPanel;
	}
	
	public void Init()
	{
		_sigilButton.Clear();
	}

	public void SetData(System.Object data)
	{
		UpdateData(data);
	}

	/// <summary>
	/// The cast throws InvalidCastException for any object that is not a DefenceSigilButtonData.
	/// </summary>
	public void UpdateData(System.Object data)
	{
		_data = (DefenceSigilButtonData)data;
		
		_sigilButton.Init(_data.userId, _data.info);
	}
}
