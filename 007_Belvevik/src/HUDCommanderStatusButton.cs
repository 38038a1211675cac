/*
 * Drives one commander slot on the HUD. SetCommanderData, or the lighter SetCommanderDataLite,
 * repaints the slot's sprites, labels, progress bars, loot-chest group and kill-streak icons from
 * a commander's state, injury and healing values. SetCommanderData works out visibility flags and
 * default colours and fills first. The state switch and then the injury/healing block override
 * them, and only at the end is everything written to the widgets. Kill-streak changes go through
 * UpdateStreakIcon into a small state machine whose tween finish callbacks, wired in Awake, bring
 * it to rest. CommanderId holds whichever commander was set last, or 0, and the loot button and
 * tutorial handler both read it.
 */
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Context;
using System;
using Belvevik.Shared.Utility;
using System.Collections.Generic;
using Belvevik.Kotr;

public class HUDCommanderStatusButton : MonoBehaviour {

	[SerializeField]
	BaseTutorialStateHandler _tutorialHandler;
	[SerializeField]
	private UIEventListener _touchListener;

	[SerializeField]
	private GameObject _addIcon;
	[SerializeField]
	private GameObject _lockedIcon;

	[SerializeField]
	private UISprite _commanderSprite;
	[SerializeField]
	private UISprite _primaryProgressBar;
	[SerializeField]
	private UISprite _overlayProgressBar;
	[SerializeField]
	private GameObject _barDivider;
	[SerializeField]
	private UISprite _colourOverlay;

	[SerializeField]
	private GameObject _capacityBarOverlay;

	[SerializeField]
	private UILabel _textLabel;

	[SerializeField]
	private GameObject _nameButtonBG;

	[SerializeField]
	private GameObject _commanderLevelHolder;
	[SerializeField]
	private UILabel _commanderLevelLabel;
	[SerializeField]
	private UISprite _resourceIcon;
	[SerializeField]
	private UISprite _selectedGlowSprite;
	[SerializeField]
	private GameObject _commanderStateGroup;
	[SerializeField]
	private GameObject _commanderNameGroup;
	[SerializeField]
	private UILabel _commanderNameLabel;

	[SerializeField]
	private GameObject _killStreak;
	[SerializeField]
	private TweenGroup _killStreakPlus;
	[SerializeField] 
	private TweenGroup _killStreakEnded;

	[SerializeField]
	private GameObject _commanderGroup;
	[SerializeField]
	private GameObject _lootChestGroup;
	[SerializeField]
	private UISprite _lootChestSprite;
	[SerializeField]
	private UIEventListener _lootButton;
	[SerializeField]
	private UILabel _lootButtonLabel;

	/// <summary>
	/// -1 means no streak has been seen yet, so the first value is shown instantly instead of
	/// animated.
	/// </summary>
	private int _oldKillStreakValue = -1;
	
	/// <summary>
	/// PlusOne and Lost are the states while the gain or loss tween plays; Active and NoStreak are
	/// the resting states the tweens end in.
	/// </summary>
	private enum StreakAnimationState
	{
		NoStreak,
		Active,
		PlusOne,
		Lost,
	}

	StreakAnimationState _targetStreakState;
	StreakAnimationState _currentStreakState;
	StreakAnimationState _testStreakState;

	private void HideKillStreak()
	{
		_killStreak.SetActive(false);
		_killStreakPlus.gameObject.SetActive(false);
		_killStreakEnded.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs when the loss tween ends. By then the current state is Lost, so the NoStreak request
	/// takes the plain branch and settles at NoStreak.
	/// </summary>
	void StreakEndedOver(MonoBehaviour tg)
	{
		ChangeKillStreakAnimationState(StreakAnimationState.NoStreak);
	}

	/// <summary>
	/// Runs when the gain tween ends. From PlusOne the Active request takes the plain branch, which
	/// hides the tween group and settles at Active.
	/// </summary>
	void StreakPlusOver(MonoBehaviour tg)
	{
		_killStreak.SetActive(true);
		ChangeKillStreakAnimationState(StreakAnimationState.Active);
	}
	
	public int CommanderId { get; set; }

	/// <summary>
	/// Reads and writes the BoxCollider on this GameObject, so one must be present. A selectable
	/// slot shows the state group, and a non-selectable one shows the name group instead.
	/// </summary>
	public bool Selectable
	{
		get { return gameObject.GetComponent<BoxCollider>().enabled; }
		set
		{
			gameObject.GetComponent<BoxCollider>().enabled = value;
			_commanderStateGroup.SetActive(value);
			_commanderNameGroup.SetActive(!value);
		}
	}

	public UIEventListener EventListener 
	{ 
		get { 
			return _touchListener;
		} 
	}
	
	/// <summary>
	/// Healing completion from the previous refresh. It changes only while the commander is
	/// healing.
	/// </summary>
	private float _lastProgress = 0;
	public bool IsLocked { get; protected set; }


	public UIAtlas HudCommandersAtlas
	{
		get { return _commanderSprite.atlas; } 
		set { _commanderSprite.atlas = value;}
	}
	
	private bool _selected = false;
	/// <summary>
	/// Only a real change moves the sprite. Selected puts it at y 0 with full fill and the glow on;
	/// deselected drops it to y -10 and fills it to 0.914.
	/// </summary>
	public bool Selected
	{
		get { return _selected; }
		set 
		{
			if(value != _selected)
			{
				_selected = value;
				var position = new Vector3(0, value ? 0 : -10, 0);
				_commanderSprite.transform.localPosition = position;
				_commanderSprite.fillAmount = value ? 1 : 0.914f;
				_selectedGlowSprite.gameObject.SetActive(_selected);
			}
		}
	}

	private CommanderActionTab _tab = null;
	/// <summary>
	/// Looks up the first CommanderActionTab among the children on first use and caches it after
	/// that.
	/// </summary>
	public CommanderActionTab Tab
	{
		get
		{
			if(_tab == null)
			{
				_tab = GetComponentInChildren<CommanderActionTab>();
			}

			return _tab;
		}
	}

	private Belvevik.Kotr.Service.CommanderService CommanderService;

	/// <summary>
	/// The commander service is looked up only when a server context exists; otherwise the field
	/// stays unset. Removing each handler before adding it keeps it subscribed once.
	/// </summary>
	void Awake()
	{
		if (KotrContext.Instance.ServerContext != null)
		{
			CommanderService = KotrContext.Instance.ServerContext.Api.Services.GetService<Belvevik.Kotr.Service.CommanderService>();
		}
		
		_lootButton.onClick -= OnLootButtonClick;
		_lootButton.onClick += OnLootButtonClick;
		
		_killStreakPlus.onFinished -= StreakPlusOver;
		_killStreakEnded.onFinished -= StreakEndedOver;
		_killStreakPlus.onFinished += StreakPlusOver;
		_killStreakEnded.onFinished += StreakEndedOver;
	}
	
	/// <summary>
	/// Opens crafting in loot-collection mode for the commander currently held in CommanderId.
	/// </summary>
	private void OnLootButtonClick(GameObject go)
	{
		var sceneData = new Dictionary<string, object>();
		sceneData.Add("commanderId", CommanderId);
		Belvevik.Kotr.Events.Crafting.TriggerOpenCraftingScreen(CraftingScene.SceneMode.LootCollection, sceneData);
	}
	
	/// <summary>
	/// Sets only the id, level, portrait and name, without any state logic. A level of 0 or less
	/// hides the level holder, and a non-player commander is mirrored by an x scale of -1.
	/// </summary>
	public void SetCommanderDataLite(int commanderId, int commanderLevel, bool isPlayer)
	{
		CommanderId = commanderId;

		_commanderLevelHolder.SetActive(commanderLevel > 0);
		if(commanderLevel > 0)
		{
			_commanderLevelLabel.text = L10NUtils.LocalizeNumber(commanderLevel);
		}
		
		_commanderSprite.transform.localScale = isPlayer ? Vector3.one : new Vector3(-1, 1, 1);
		Utilities.ChangeSprite(_commanderSprite, "hud_commander_thumb_" + CommanderId);
		_commanderNameLabel.text = L10NUtils.Localize("commander_name_CMD_" + commanderId);
	}

	/// <summary>
	/// A null commander means an empty slot and isLocked a locked one. Locked wins over both, so a
	/// locked slot shows neither the add button nor the portrait.
	/// </summary>
	public void SetCommanderData(CommanderData commander, bool isLocked)
	{
		if (commander != null)
		{
			UpdateStreakIcon(commander.KillStreak);
		}
		IsLocked = isLocked;
		//COMMANDER ACTION STATE. Used for all states of the action part of the commander
		bool showAddButton = commander == null && !isLocked;
		bool showLocked = isLocked;
		bool showCommanderSprite = commander != null && !isLocked;
		
		
		CommanderState commanderState = commander != null ? commander.Commander.State : CommanderState.IDLE;
		
		bool isInjured = commander != null ? commander.Commander.IsInjured : false;
		bool isHealing = commander != null ? commander.Commander.IsHealing : false;
		bool isInAction = commander != null ? commander.Commander.IsOutOfAction : false;
				
		// Warns when the commander is injured or out of action while neither IDLE nor RETURNING,
		// and warns whenever it is healing. This flag alone controls whether the overlay bar is
		// visible.
		bool showWatchOut = isInjured && commanderState != CommanderState.IDLE && commanderState != CommanderState.RETURNING || isInAction && commanderState != CommanderState.IDLE && commanderState != CommanderState.RETURNING || isHealing;
		
		// Any non-idle state shows the main bar. An idle commander shows it only when injured, out
		// of action or healing. A locked slot never shows it.
		bool showPrimaryBar = (commanderState != CommanderState.IDLE || showWatchOut || (commanderState == CommanderState.IDLE && (isInjured || isInAction))) && !isLocked;
		bool showColorOverlay = (commanderState != CommanderState.IDLE || isInjured) && commander != null && !isLocked;
		
		// An empty slot also shows this bar. An idle, uninjured commander hides it.
		bool showDefaultCapacityBar = commander == null || commanderState != CommanderState.IDLE || isInjured;
		
		bool showNameButton = commander != null && commanderState == CommanderState.IDLE && !isInjured && !isLocked;
		bool showCommanderLevel = commander != null && !isLocked;

		// True only for GATHERING and DEFENDING. Those are the states whose branches below choose
		// a resource icon.
		bool isDefendingOrAttackingOrAtCapacity = (commanderState == CommanderState.GATHERING || commanderState == CommanderState.DEFENDING) && !isLocked;
		
		Color barColor = Color.white;
		Color capacityBarColor = Color.white;
		Color overlayColor = Color.white;
		
		float capacityBarFill = 0;
		float overlayBarFill = 0;
		
		string capacityBarText = string.Empty;

		// Locked and empty slots both set CommanderId to 0, so the loot button and the tutorial
		// handler see no commander.
		if (isLocked)
		{
			capacityBarText = L10NUtils.Localize("locked_caps");
			CommanderId = 0;
			HideKillStreak();
		}
		else if (commander == null)
		{
			capacityBarText = L10NUtils.Localize("commander_states_label_ADD");
			CommanderId = 0;
			HideKillStreak();
			_lootChestGroup.SetActive(false);
			_commanderGroup.SetActive(true);
		}
		else
		{
			CommanderId = commander.Id;
			_commanderLevelLabel.text = L10NUtils.LocalizeNumber(commander.Level.Id);
			Utilities.ChangeSprite(_commanderSprite, "hud_commander_thumb_" + CommanderId);
			_lootChestGroup.SetActive(commanderState == CommanderState.LOOT_IDLE);
			// The crate sprite index is the tier minus one in two digits: tier 3 picks
			// "loot_crate_02". Tier 0 keeps the previous sprite.
			if(commanderState == CommanderState.LOOT_IDLE && commander.LootTier > 0)
			{
				Utilities.ChangeSprite(_lootChestSprite, string.Format("loot_crate_{0:D2}", commander.LootTier - 1));
			}
			_commanderGroup.SetActive(commanderState != CommanderState.LOOT_IDLE);
			// States not listed here leave the empty text, zero fill and white colours set above.
			switch (commanderState)
			{
				case CommanderState.IDLE:
					capacityBarText = L10NUtils.Localize("commander_name_CMD_" + CommanderId).ToUpperDigit();
					break;
				case CommanderState.LOOT_IDLE:
					_lootButtonLabel.text = L10NUtils.Localize("commander_name_CMD_" + CommanderId).ToUpperDigit();
					break;
				case CommanderState.DEFENDING:
					overlayColor = overlayColor = Utilities.KOTR_Grey_Color;
					capacityBarFill = 1;
					
					barColor = Utilities.KOTR_Grey_Color; 
				
					if (commander.DefendingDistrict.Equals(Utilities.DISTRICT_KEEP))
					{
						Utilities.ChangeSprite(_resourceIcon, "icon-roster_resource-silver");
					}
					else if (commander.DefendingDistrict.Equals(Utilities.DISTRICT_TIMBER_PRODUCTION))
					{
						Utilities.ChangeSprite(_resourceIcon, "icon-roster_resource-timber");
					}
					else if (commander.DefendingDistrict.Equals(Utilities.DISTRICT_STONE_PRODUCTION))
					{
						Utilities.ChangeSprite(_resourceIcon, "icon-roster_resource-stone");
					}
					else if (commander.DefendingDistrict.Equals(Utilities.DISTRICT_ORE_PRODUCTION))
					{
						Utilities.ChangeSprite(_resourceIcon, "icon-roster_resource-ore");
					}
					else if (commander.DefendingDistrict.Equals(Utilities.DISTRICT_FOOD_PRODUCTION))
					{
						Utilities.ChangeSprite(_resourceIcon, "icon-roster_resource-food");
					}
				
					capacityBarText = L10NUtils.Localize("commander_states_label_DEFENDING");
				
					break;
				case CommanderState.ATTACKING:
					overlayColor = Utilities.KOTR_Blue_Color;
					barColor = Utilities.KOTR_Blue_Color;
					// The bar fills with journey progress. Once the time left is zero or less,
					// ShowTime swaps the countdown for the attacking label.
					capacityBarFill = commander.Commander.JourneyCompletion;
				
					capacityBarText = ShowTime(commander.Commander.JourneyTimeLeft, "commander_states_label_ATTACKING");
					break;
				case CommanderState.HOLDING:
					overlayColor = Utilities.KOTR_Alliance_Own_Color;
					barColor = Utilities.KOTR_Alliance_Own_Color;
					capacityBarFill = 1;

					capacityBarText = L10NUtils.Localize("commander_states_label_HOLDING");
					break;
				case CommanderState.GATHERING:
					barColor = Utilities.KOTR_Green_Color;
					overlayColor = Utilities.KOTR_Green_Color;
					// The bar shows how full the carry capacity is, and the label shows the raw
					// count of collected resources.
					capacityBarFill = commander.CarryCapacityProgress;
				
					capacityBarText = commander.ResourcesCollected.ToString();
				
					// Without a conquered tile the resource icon keeps whatever sprite it had
					// before.
					if(commander.ConqueredTile != null)
					{
						switch (commander.ConqueredTile.GetConquerableTileDescriptor<ResourceTileDescriptor>().Resource)
						{
						case ResourceTypes.FOOD:
							Utilities.ChangeSprite(_resourceIcon, "icon-roster_resource-food");
							break;
						case ResourceTypes.TIMBER:
							Utilities.ChangeSprite(_resourceIcon, "icon-roster_resource-timber");
							break;
						case ResourceTypes.STONE:
							Utilities.ChangeSprite(_resourceIcon, "icon-roster_resource-stone");
							break;
						case ResourceTypes.ORE:
							Utilities.ChangeSprite(_resourceIcon, "icon-roster_resource-ore");
							break;
						case ResourceTypes.SILVER:
							Utilities.ChangeSprite(_resourceIcon, "icon-roster_resource-silver");
							break;
						}
					}
				break;
				case CommanderState.RETURNING:
					overlayColor = Color.white;
					barColor = Color.white;
					capacityBarFill = commander.Commander.JourneyCompletion;
					capacityBarText = ShowTime(commander.Commander.JourneyTimeLeft, "commander_states_label_RETURNING");
					break;
			}
		}

		// This block runs after the state switch on purpose, so its injury and healing colours,
		// fills and text replace the state's.
		if (commander != null)
		{
			if (isInjured && !isHealing)
			{
				if (commanderState == CommanderState.IDLE || commanderState == CommanderState.RETURNING || isInAction)
				{
					overlayColor = Utilities.KOTR_Red_Color;
				}
				if (commanderState == CommanderState.IDLE || (commanderState == CommanderState.DEFENDING && isInAction))
				{
					capacityBarText = L10NUtils.Localize("commander_states_label_INJURED");
				}
				// An idle commander uses the main bar for injury. A busy one keeps its state fill
				// on the main bar and shows injury on the red overlay bar.
				if (commanderState == CommanderState.IDLE)
				{
					capacityBarFill = commander.Commander.InjuredPercentage;
					barColor = Utilities.KOTR_Red_Color;
				}
				else
				{
					overlayBarFill = commander.Commander.InjuredPercentage;
					capacityBarColor = Utilities.KOTR_Red_Color;
				}
			}
			else if (isHealing)
			{
				// Healing fills the main bar red, and the grey overlay bar shrinks as healing goes
				// on.
				overlayColor = Utilities.KOTR_Red_Color;
				capacityBarFill = 1;
				barColor = Utilities.KOTR_Red_Color;
				capacityBarColor = Utilities.KOTR_Grey_Color;
				// With healing at 0.25 complete the overlay fills 0.75, and it reaches 0 when
				// healing is done.
				overlayBarFill = 1 - commander.Commander.HealingCompletion;
				capacityBarText = ShowTime(commander.Commander.HealingTimeLeft, "commander_states_label_HEALING");

				float progress = commander.Commander.HealingCompletion;
				// Reports the commander as healed only once progress reaches one from a lower
				// value, so repeated refreshes at one do not call again.
				if (_lastProgress < progress && progress >= 1)
				{
					CommanderService.SetCommanderAsHealed(commander.Id);
				}
				_lastProgress = progress;
			}
		}

		// Activate / Deactivate game objects 
		_addIcon.SetActive(showAddButton);
		_lockedIcon.SetActive(showLocked);

		_commanderSprite.gameObject.SetActive(showCommanderSprite);
		_primaryProgressBar.gameObject.SetActive(showPrimaryBar);
		// The overlay bar follows showWatchOut only, even though its fill is set for other cases
		// too.
		_overlayProgressBar.gameObject.SetActive(showWatchOut);

		_colourOverlay.gameObject.SetActive(showColorOverlay);
		
		_capacityBarOverlay.SetActive(showDefaultCapacityBar);
		
		_nameButtonBG.SetActive(showNameButton);
		_commanderLevelHolder.SetActive(showCommanderLevel);
		_resourceIcon.gameObject.SetActive(isDefendingOrAttackingOrAtCapacity);
		
		// Set properties
		_textLabel.text = capacityBarText;
		_colourOverlay.color = overlayColor;
		
		_primaryProgressBar.color = barColor;
		
		_primaryProgressBar.fillAmount = capacityBarFill;
		
		_overlayProgressBar.color = capacityBarColor;

		_overlayProgressBar.fillAmount = overlayBarFill;
		
		// The tutorial handler is registered again on every refresh, keyed by the commander id (0
		// for empty or locked slots).
		_tutorialHandler.FieldName = "tut_commander_button";
		_tutorialHandler.AdditionalInfo = CommanderId;
		_tutorialHandler.Value = null;
		
		_tutorialHandler.ReadyToRegister = true;
	}

	/// <summary>
	/// A time of zero or less shows the given localized label instead of a countdown.
	/// </summary>
	private string ShowTime(long time, string textWhenZeroOrUnder)
	{
		if(time <= 0)
		{
			return L10NUtils.Localize(textWhenZeroOrUnder);
		}
		else
		{
			return L10NUtils.LocalizeTime(time, false);
		}
	}
	
	/// <summary>
	/// Acts only when the streak value changes. On the first value, or while the button is inactive
	/// in the hierarchy, it snaps straight to the resting state with no tween; otherwise it asks
	/// for a gain (PlusOne) or a loss (NoStreak) animation.
	/// </summary>
	private void UpdateStreakIcon(int killStreak)
	{
		if (_oldKillStreakValue != killStreak)
		{
			if (killStreak > 0)
			{
				if (_oldKillStreakValue == -1 || !gameObject.activeInHierarchy)
				{
					//instant
					_killStreakPlus.gameObject.SetActive(false);
					_killStreak.SetActive(true);
					_currentStreakState = StreakAnimationState.Active;
				}
				else
				{
					ChangeKillStreakAnimationState(StreakAnimationState.PlusOne);
				}
			}
			else
			{
				if (_oldKillStreakValue == -1 || !gameObject.activeInHierarchy)
				{
					//instant
					_killStreakEnded.gameObject.SetActive(false);
					_killStreak.SetActive(false);
					_currentStreakState = StreakAnimationState.NoStreak;
				}
				else
				{
					ChangeKillStreakAnimationState(StreakAnimationState.NoStreak);
				}
			}
			_oldKillStreakValue = killStreak;
		}
	}

	/// <summary>
	/// From Active or PlusOne, a NoStreak request plays the loss tween and moves to Lost. From
	/// NoStreak, Active or PlusOne requests play the gain tween. Any other request goes straight to
	/// its resting state.
	/// </summary>
	void ChangeKillStreakAnimationState(StreakAnimationState state)
	{
		_targetStreakState = state;
		switch (_targetStreakState)
		{
			case StreakAnimationState.NoStreak:
				if (_currentStreakState == StreakAnimationState.Active || _currentStreakState == StreakAnimationState.PlusOne)
				{
					_currentStreakState = StreakAnimationState.Lost;
					_killStreakEnded.gameObject.SetActive(true);
					_killStreakEnded.Play(true);
					_killStreak.SetActive(false);
				}
				else
				{
					_killStreakEnded.gameObject.SetActive(false);
					_killStreak.SetActive(false);
					_currentStreakState = StreakAnimationState.NoStreak;
				}
				break;
			case StreakAnimationState.Active:
				if (_currentStreakState == StreakAnimationState.NoStreak)
				{
					_killStreak.SetActive(false);
					_currentStreakState = StreakAnimationState.PlusOne;
					_killStreakPlus.gameObject.SetActive(true);
					_killStreakPlus.Play(true);
				}
				else
				{
					_killStreakPlus.gameObject.SetActive(false);
					_killStreak.SetActive(true);
					_currentStreakState = StreakAnimationState.Active;
				}
				break;
			case StreakAnimationState.PlusOne:
				// Gaining from NoStreak falls through to the Active request, which then plays the
				// gain tween. Gaining from Lost or PlusOne snaps straight to Active.
				if (_currentStreakState == StreakAnimationState.Active)
				{
					_currentStreakState = StreakAnimationState.PlusOne;
					_killStreakPlus.gameObject.SetActive(true);
					_killStreakPlus.Play(true);
				}
				else
				{
					ChangeKillStreakAnimationState(StreakAnimationState.Active);
				}
				break;
		}
	}

	public UISprite CommanderSprite
	{
		get { return _commanderSprite; }
	}
}
