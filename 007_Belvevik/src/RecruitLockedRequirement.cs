/*
 * Shows the name of the building a locked troop needs and opens that building's info popup when
 * its info button is clicked. DistrictId defaults to the keep in Awake and can be changed before
 * the click.
 */
using UnityEngine;

using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;

public class RecruitLockedRequirement : MonoBehaviour
{
	[SerializeField] private UILabel _label;
	[SerializeField] private UIEventListener _infoButton;
	
	public string DistrictId { get; set; }
	
	string _buildingId;

	void Awake()
	{
		DistrictId = Utilities.DISTRICT_KEEP;
	}

	public void SetData(string buildingName, string buildingID)
	{
		_label.text = buildingName;
		
		_buildingId = buildingID;
		// The handler reads _buildingId and DistrictId only when clicked, so it uses the id from
		// the latest SetData and any later change to DistrictId.
		_infoButton.onClick += delegate(GameObject go) 
		{ 
			var controllerData = new Belvevik.StateManager.Client.ControllerData();
			controllerData.TypeOfUI = Belvevik.StateManager.Client.UITypes.POPUP;
			controllerData.Animated = true;
			GameObject buildingInfoPopup = ClientSingleton.Instance.UIStateManager.InstantiateUI("PopupWindow", controllerData,
							 "BuildingScreen", _buildingId, DistrictId, null);
			ClientSingleton.Instance.UIStateManager.ShowUI(buildingInfoPopup);   
		};
	}
	
}
