/*
 * Tab button that opens the leaderboards screen, on the player's alliance members if they have an
 * alliance and on the alliance list otherwise. A coroutine checks once a second and keeps the tab
 * active only while the player has an alliance or can join one. Update, run every frame, keeps the
 * radio button's checked state in step with whether LeaderboardsScreen is on the state manager's
 * stack.
 */
using System.Collections;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using UnityEngine;
using Belvevik.Shared.Utility;

[RequireComponent(typeof(RadioButton))]
public class AlliancesMembersTabButton : MediatedUi
{
	[SerializeField]
	private UIEventListener _touch;

	private Belvevik.StateManager.API.IUIStateManager _stateManager;

	private RadioButton _button;
	private bool _wasChecked;
	private bool _panelOpened;
	private bool _checkingForAlliances;

	#region Mono Behaviour
	protected override void Awoken()
	{
		base.Awoken();

		_stateManager = ClientSingleton.Instance.UIStateManager;
		
		_touch.onClick -= OnAllianceMembersClick;
		_touch.onClick += OnAllianceMembersClick;
		
		StartCoroutine(SetActiveIfInAlliance());

		_button = gameObject.GetComponent<RadioButton>();
		_wasChecked = _button.isChecked;
	}

	/// <summary>
	/// The loop never ends by itself; Unity stops it when the object is deactivated, which is why
	/// OnDisable clears the flag.
	/// </summary>
	IEnumerator SetActiveIfInAlliance()
	{
		_checkingForAlliances = true;
		while (true)
		{
			gameObject.SetActive(SettlementService.HasAlliance() || SettlementService.CanJoinAlliances());
			yield return new WaitForSeconds(1);
		}
	}

	private void OnDisable()
	{
		_checkingForAlliances = false;
	}

	/// <summary>
	/// The flag keeps a second polling loop from starting while one is running, for example the one
	/// started in Awoken.
	/// </summary>
	private void OnEnable()
	{
		if (!_checkingForAlliances)
		{
			StartCoroutine(SetActiveIfInAlliance());
		}
	}

	/// <summary>
	/// When the screen is found, the button is checked if its controller is on the stack or the
	/// panel is not yet marked open; otherwise it is unchecked. With no screen, a button that was
	/// checked with the panel open is unchecked. _wasChecked records the result for the next frame
	/// and for clicks.
	/// </summary>
	private void Update()
	{
		GameObject screenObj = _stateManager.GetFromStack("LeaderboardsScreen");
		if (screenObj != null)
		{
			Belvevik.StateManager.Client.UIController ctrl = screenObj.GetComponent<Belvevik.StateManager.Client.UIController>();

			if (_stateManager.IsInStack(ctrl) || !_panelOpened)
			{
				_button.isChecked = true;
				_panelOpened = true;
			}
			else
			{
				_button.isChecked = false;
				_panelOpened = false;
			}
		}
		else if (_wasChecked && _panelOpened)
		{
			_button.isChecked = false;
		}

		_wasChecked = _button.isChecked;
	}
	#endregion

	/// <summary>
	/// A click on an unchecked tab resets _panelOpened, so the next Update that finds the screen
	/// checks the button.
	/// </summary>
	private void OnAllianceMembersClick(GameObject go)
	{
		if (!_wasChecked)
		{
			_panelOpened = false;
			_wasChecked = true;
		}

		if (SettlementService.HasAlliance())
		{
			object[] arguments = new object[] { new LeaderboardsScreen.LeaderboardsScreenArgs() { mode = LeaderboardsScreen.CurrentViewMode.ALLIANCEMEMBERS, allianceId = SettlementService.GetOurAllianceId() } };
			GameObject leaderboardsScreen = _stateManager.InstantiateUI("LeaderboardsScreen", arguments);
			_stateManager.ShowUI(leaderboardsScreen);
		}
		else
		{
			object[] arguments = new object[] { new LeaderboardsScreen.LeaderboardsScreenArgs() { mode = LeaderboardsScreen.CurrentViewMode.ALLIANCES } };
			GameObject leaderboardsScreen = _stateManager.InstantiateUI("LeaderboardsScreen", arguments);
			_stateManager.ShowUI(leaderboardsScreen);   
		}
	}
}
