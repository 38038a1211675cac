using Belvevik.Kotr.Model;
using UnityEngine;

/// <summary>
/// Roster buttons of a commander in the commanders screen: add to the roster (enabled while a
/// roster slot is free), remove from the roster (enabled while the commander is idle at home) and
/// view the commander's army. Add and remove wait for the server's answer, which
/// NotifyNetworkActivityComplete reports. Clicks are handed to the three delegates.
/// </summary>
public class RosterManagementWidget : MonoBehaviour
{
	[SerializeField]
	private UINetworkImageButton _addButton;
	[SerializeField]
	private UINetworkImageButton _removeButton;
	[SerializeField]
	private UIImageButton _viewButton;

	public UIEventListener.VoidDelegate AddClickDelegate;
	public UIEventListener.VoidDelegate RemoveClickDelegate;
	public UIEventListener.VoidDelegate ViewClickDelegate;

	private void Awake()
	{
		UIEventListener.Get(_addButton.gameObject).onClick += HandleAddClick;
		UIEventListener.Get(_removeButton.gameObject).onClick += HandleRemoveClick;
		UIEventListener.Get(_viewButton.gameObject).onClick += HandleViewClick;
	}

	public void SetCommanderData(CommanderData commanderData, int numFreeSlots)
	{
		bool rostered = commanderData.IsRostered;
		bool idle = commanderData.Commander != null && commanderData.Commander.State == CommanderState.IDLE;

		_addButton.gameObject.SetActive(!rostered);
		_addButton.SetState(numFreeSlots > 0 ? UINetworkImageButton.State.kNormal : UINetworkImageButton.State.kDisabled);

		_removeButton.gameObject.SetActive(rostered);
		_removeButton.SetState(idle ? UINetworkImageButton.State.kNormal : UINetworkImageButton.State.kDisabled);

		_viewButton.gameObject.SetActive(rostered);
	}

	public void NotifyNetworkActivityComplete()
	{
		_addButton.OnNetworkActivityComplete();
		_removeButton.OnNetworkActivityComplete();
	}

	private void HandleAddClick(GameObject go)
	{
		if (AddClickDelegate != null)
		{
			AddClickDelegate(go);
		}
	}

	private void HandleRemoveClick(GameObject go)
	{
		if (RemoveClickDelegate != null)
		{
			RemoveClickDelegate(go);
		}
	}

	private void HandleViewClick(GameObject go)
	{
		if (ViewClickDelegate != null)
		{
			ViewClickDelegate(go);
		}
	}
}
