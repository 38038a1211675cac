/*
 * Shows one commander at a time from the list passed to Setup. Arrow buttons step through the
 * list, and a tap opens CommandersScreen in army management for the shown commander.
 * _commanderIndex ties these together: -1 means nothing is chosen yet, so the next Setup picks a
 * start commander, and OnEnable returns to that state. An arrow step fades the bust out, swaps the
 * data, invokes OnValueChangedCallback and fades back in, ignoring further arrow clicks until it
 * finishes.
 */
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;

/// <summary>
/// A UI-widget standardised Commander UI component
/// Show the commanders current level as well as their stats
/// </summary>
public class CommanderSelection : MonoBehaviour {
	
	public delegate void CommanderSelectionWidgetValueChanged(int commanderId);
	
	[SerializeField]
	private UISprite _commanderImage;
	
	[SerializeField]
	private UILabel _commanderNameLabel;
	
	[SerializeField]
	private UILabel _commanderLevelLabel;
	
	[SerializeField]
	private UILabel _armySizeLabel;
	
	[SerializeField]
	private UILabel _leftArrowCounter;
	
	[SerializeField]
	private UILabel _rightArrowCounter;
			
	[SerializeField]
	private UIEventListener _leftArrowButton;
	
	[SerializeField]
	private UIEventListener _rightArrowButton;
	
	[SerializeField]
	private UIEventListener _clickWidget;
	
	[SerializeField]
	private PrefabInstantiator _strongVsWidget;
	
	[SerializeField]
	private UILabel _streakCountLabel;
	
	[SerializeField]
	private GameObject _streakGroup;
	
	private List<CommanderData> _data;
	
	private StrongVsWidget _strongVs;
	private UIAtlas _commanderAtlas;
	/// <summary>
	/// Index into _data of the shown commander. It stays -1 until Setup runs after the widget is
	/// enabled, and clicks do nothing while it is -1.
	/// </summary>
	private int _commanderIndex = -1;
	private bool _animatingToNewCommander = false;
	
	/// <summary>
	/// Receives the id of each newly shown commander, both from Setup's first selection and from
	/// each arrow step.
	/// </summary>
	public CommanderSelectionWidgetValueChanged OnValueChangedCallback;
	private IUIStateManager _stateManager;
	
	void Awake() {
		this._stateManager = ClientSingleton.Instance.UIStateManager;
		this._commanderAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_busts_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
		this._commanderImage.atlas = this._commanderAtlas;
		this._strongVs = this._strongVsWidget.InstantiatePrefab<StrongVsWidget>();
		this._leftArrowButton.onClick += OnLeftArrowClick;
		this._rightArrowButton.onClick += OnRightArrowClick;
		this._clickWidget.onClick += ClickCommander;
	}
	
	void ClickCommander(GameObject go) {
		if(this._commanderIndex > -1) {
			// Reuses the screen's default controller data when it exists and otherwise creates new
			// data. Either way it is set up as a right-anchored, animated panel.
			ControllerData commanderScreenData = this._stateManager.GetDefaultControllerData("CommandersScreen");
			if(commanderScreenData == null)
				commanderScreenData = new ControllerData("CommandersScreen");
			commanderScreenData.Anchor = SceneAnchor.RIGHT; 
			commanderScreenData.Animated = true;
			commanderScreenData.TypeOfUI = UITypes.PANEL;
		
			CommanderScreenArgs commandersArgs = new CommanderScreenArgs();
			commandersArgs.commanderIdToShow = this._data[this._commanderIndex].Id;
			commandersArgs.mode = CommandersScreen.ScreenMode.ARMY_MANAGEMENT;
			commandersArgs.shouldNotUnloadCommanderBusts = true;
			GameObject commandersScreen = this._stateManager.InstantiateUI("CommandersScreen", commanderScreenData, new object[]{commandersArgs});
			this._stateManager.ShowUI(commandersScreen);
		}
	}
	
	void OnEnable() {
		this._commanderIndex = -1;
		// Hiding the widget stops a running fade: it is settled here, so arrow clicks are taken again
		// and the bust is opaque.
		this._animatingToNewCommander = false;
		this._commanderImage.alpha = 1;
	}
	
	void OnLeftArrowClick(GameObject go) {
		this.ChangeSelectedCommander(this._commanderIndex-1);
	}
	
	void OnRightArrowClick(GameObject go) {
		this.ChangeSelectedCommander(this._commanderIndex+1);
	}
	
	void ChangeSelectedCommander(int newIndex) {
		if (!this._animatingToNewCommander) {
			this._animatingToNewCommander = true;
			// Clamping keeps the index in range. At either end, the same commander fades out and
			// back in, although SetCommanderData hides the arrow that points past the end.
			this._commanderIndex = Mathf.Clamp(newIndex, 0, this._data.Count-1);
			this.StartCoroutine(AnimateToNewCommander(this._data[this._commanderIndex]));
		}
	}
	
	private IEnumerator AnimateToNewCommander(CommanderData commanderData ) {
		// At 7 alpha per second, each half of the fade takes about 0.14 s. The data is swapped
		// while the bust is fully transparent.
		float fadespeed = 7;
		while (this._commanderImage.alpha > 0) {
			this._commanderImage.alpha = Mathf.Max(this._commanderImage.alpha - Time.deltaTime*fadespeed, 0);
			yield return null;
		}
		this.SetCommanderData(commanderData);
		if (this.OnValueChangedCallback != null) {
			this.OnValueChangedCallback(commanderData.Id);
		}
		while (this._commanderImage.alpha < 1) {
			this._commanderImage.alpha = Mathf.Min(this._commanderImage.alpha + Time.deltaTime*fadespeed, 1);
			yield return null;
		}
		this._animatingToNewCommander = false;
	}
	
	void SetCommanderData(CommanderData commanderData) {
		// The streak label is rewritten only for a positive streak. Otherwise the whole group is
		// hidden, so its old text never shows.
		if (commanderData.KillStreak > 0)
			this._streakCountLabel.text = L10NUtils.LocalizeNumber(commanderData.KillStreak);
		this._streakGroup.SetActive(commanderData.KillStreak>0);
		
		string commanderImageKey = "commander_bust_" + commanderData.Id;
		this._commanderImage.spriteName = commanderImageKey;
		this._commanderNameLabel.text = L10NUtils.Localize("commander_name_CMD_" + commanderData.Id);
		this._commanderLevelLabel.text = commanderData.Level.Id.ToString();
		this._armySizeLabel.text = string.Format(L10NUtils.Localize("scouting_army_size"), L10NUtils.LocalizeNumber(commanderData.CommanderStats.ArmyPointsUsed));
		this._strongVs.SetCommanderData(commanderData);
		
		this._leftArrowButton.gameObject.SetActive(this._commanderIndex > 0);
		this._rightArrowButton.gameObject.SetActive(this._commanderIndex < this._data.Count-1);
		// The counters show how many commanders lie on each side. For example, index 2 in a list
		// of 5 shows 2 on the left and 2 on the right.
		this._leftArrowCounter.text = "" + this._commanderIndex;
		this._rightArrowCounter.text = "" + (this._data.Count-1 - this._commanderIndex);
	}
	
	/// <summary>
	/// Returns the first attack-capable commander that is not LOOT_IDLE, otherwise the first
	/// attack-capable LOOT_IDLE one, otherwise -1.
	/// </summary>
	int GetAvailableAttackCommander() {
		int fallback = -1;
		foreach (CommanderData data in this._data) {
			if (data.CanAttack) {
				if (data.Commander.State == CommanderState.LOOT_IDLE) {
					if (fallback == -1)
						fallback = data.Id;
				} else {
					return data.Id;
				}
			}
		}
		if (fallback > -1) {
			return fallback;
		}
		return -1;
	}
	
	public void Setup(List<CommanderData> data, int startCommanderId=-1) {
		// An empty list leaves the widget unchanged: the current list and index are kept.
		if (data.Count == 0) {
			return;
		}
		this._data = data;
		
		// On the first selection, start at index 0 and then prefer startCommanderId, or the
		// available attacker when it is -1. An id not in the list keeps index 0. For example, ids
		// [4, 7, 9] with start id 9 select index 2.
		if (this._commanderIndex == -1) {
			this._commanderIndex = 0;
			
			if (startCommanderId == -1)
				startCommanderId = GetAvailableAttackCommander();
			
			CommanderData startData = this._data[this._commanderIndex];
			if (startCommanderId > -1) {
				CommanderData match = this._data.Find(delegate (CommanderData obj) {
					return obj.Id == startCommanderId;
				});
				if (match != null) {
					startData = match;
					this._commanderIndex = this._data.IndexOf(match);
				}
			}
			
			this.SetCommanderData(startData);
			
			if(this.OnValueChangedCallback != null) {
				this.OnValueChangedCallback(startData.Id);
			}
		} else {
			// Later calls keep the current position, clamped to the new list, and do not invoke
			// OnValueChangedCallback. For example, index 4 with three commanders becomes 2.
			this._commanderIndex = Mathf.Clamp(this._commanderIndex, 0, this._data.Count-1);
			this.SetCommanderData(this._data[this._commanderIndex]);
		}
	}
}
