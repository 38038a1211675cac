/*
 * Shows a commander's level, progress toward the next level, and a button that opens a popup
 * describing the next level. SetCommanderData stores the commander that the click handler later
 * reads. It chooses between three layouts: a commander the player does not own, one at maximum
 * level, and one with a level still to reach.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;

public class CommanderInfo : MonoBehaviour 
{
	[SerializeField]
	private SimpleProgressBar _progressBar = null;
	[SerializeField]
	private GameObject _currentLevelHolder = null;
	[SerializeField]
	private UILabel _currentLevelLabel = null;
	[SerializeField]
	private UILabel _nextLevelLabel = null;
	[SerializeField]
	private UIEventListener _nextLevelButton = null;

	private Belvevik.Kotr.Model.CommanderData _currentCommander;

	private void Awake()
	{
		_nextLevelButton.onClick += HandleNextLevelClick;
	}
	
	/// <summary>
	/// A stored commander with no next level gets a max-level alert. Otherwise, including when no
	/// commander has been stored yet, a dialog popup opens with the popup name and the stored
	/// commander as arguments.
	/// </summary>
	private void HandleNextLevelClick(GameObject go)
	{
		if (_currentCommander != null && _currentCommander.NextLevel == null) {
			Utilities.ShowAlert (Alert.AlertType.confirmOnly, L10NUtils.Localize ("commander_max_level_popup_title"), L10NUtils.Localize ("commander_max_level_popup_body"), 0L);
		} else {
			Belvevik.StateManager.Client.ControllerData controllerData = new Belvevik.StateManager.Client.ControllerData();
			controllerData.TypeOfUI = Belvevik.StateManager.Client.UITypes.DIALOG;
			controllerData.Animated = true;
			controllerData.HasBgCollider = true;
			controllerData.CloseOnBgClick = true;
			GameObject popup = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager.InstantiateUI("PopupWindow", controllerData, new object[]{"CommanderNextLevelPopup", _currentCommander});
			Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager.ShowUI(popup);
		}
	}

	public void SetCommanderData(Belvevik.Kotr.Model.CommanderData commander)
	{
		_currentCommander = commander;
		// The XP colour is set first so that the rostered case keeps it. A commander that is not
		// rostered then has it replaced by the decrease colour.
		_progressBar.SetSpriteColor(Utilities.KOTR_CommanderXP);
		if (commander.Commander != null)
		{
			if (!commander.IsRostered) {
				_progressBar.SetSpriteColor (Utilities.KOTR_ArmySize_Decrease);
			}
			_currentLevelLabel.text = L10NUtils.LocalizeNumber(commander.Level.Id);
			_nextLevelButton.gameObject.SetActive(true);
			if (commander.NextLevel == null)
			{
				_progressBar.gameObject.SetActive(false);
				_nextLevelLabel.text = string.Format (L10NUtils.Localize ("commander_max_reached"));
				// The button object stays visible at max level, but its listener component is
				// disabled here and enabled again in the other branch.
				_nextLevelButton.enabled = false;
			}
			else
			{
				_nextLevelButton.enabled = true;
				_progressBar.gameObject.SetActive(true);
				int currentXP = 0;
				int maxXP = 0;
				// With a zero requirement, both numbers stay 0 and the label reads 0 of 0.
				if (commander.NextLevel.RequiredExp == 0)
				{
					_progressBar.Progress = 0.0f;
				}
				else
				{
					// Progress is measured within the current level. With Level.RequiredExp 100,
					// NextLevel.RequiredExp 250 and Exp 160, currentXP is 60, maxXP is 150 and the
					// bar shows 0.4.
					currentXP = commander.Commander.Exp - commander.Level.RequiredExp;
					maxXP = commander.NextLevel.RequiredExp - commander.Level.RequiredExp;
					_progressBar.Progress = (float)currentXP / (float)maxXP;
				}
				_nextLevelLabel.gameObject.SetActive(true);
				_nextLevelLabel.text = string.Format (L10NUtils.Localize ("commander_next_level"), L10NUtils.LocalizeNumber (currentXP), L10NUtils.LocalizeNumber (maxXP));
			}
		}
		else
		{
			// A null Commander means the commander is not owned. The card shows the spec's initial
			// level, an empty bar and the full XP span of the level, and hides the next-level
			// button.
			_currentLevelLabel.text = L10NUtils.LocalizeNumber(commander.Spec.InitialLevel);
			_progressBar.Progress = 0.0f;
			_nextLevelButton.gameObject.SetActive(false);
			_nextLevelLabel.text = string.Format(L10NUtils.Localize("commander_next_level"), 0, L10NUtils.LocalizeNumber(commander.NextLevel.RequiredExp - commander.Level.RequiredExp));
		}
	}
}
