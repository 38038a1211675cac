/*
 * Lets the player assign commanders to defend five settlement districts, by clicking a district or
 * by pressing and releasing over one, and shows wall, defender and incoming-attack details for
 * each district. A DefensesPlayerScreenMediator is created lazily by InitMediator and dropped in
 * OnDisable. The mediator pushes data back through UpdateDefendingCommanders, UpdateWallLevels and
 * NotifyIncomingAttackDataChanged. Assign and remove requests go through the mediator and set its
 * WaitingForResponse flag, which blocks further district input and drives the spinner. Update
 * tracks hover, moves and tilts the drag token, fades district glows and refreshes the attack
 * counter, all from shared fields such as _selectedCommanderId, _hoverDistricts and
 * _startPressTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Api;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;

public class DefensesPlayerScreen : MediatedUi, IUIManaged
{
	/// <summary>
	/// The order of these values is the index shared by _districtColliders, _districtPads,
	/// _districtInfos and _districtData, and Count (5) is the loop bound, so each of those lists
	/// needs at least five entries.
	/// </summary>
	enum AttackDistricts
	{
		Ore,
		Food,
		Stone,
		Timber,
		Keep,
		Count,
	}

	private DefensesPlayerScreenMediator _defenseScreenMediator;

	[SerializeField]
	private PrefabInstantiator _commanderSelectionWidget;

	[SerializeField]
	private List<UIEventListener> _districtColliders;
	[SerializeField]
	private List<DistrictDefenderPad> _districtPads;

	[SerializeField]
	private List<PrefabInstantiator> _districtInfoInstantiators;
	[SerializeField]
	private List<PrefabInstantiator> _attackInfoInstantiators;

	[SerializeField]
	private UIEventListener _closeButton;
	[SerializeField]
	private UIEventListener _showAttacksButton;
	[SerializeField]
	private UIEventListener _showInfoButton;
	[SerializeField]
	private UIEventListener _clearAllButton;

	[SerializeField]
	private UILabel _infoLabel;

	[SerializeField]
	private Transform _hoverObject;

	[SerializeField]
	private UISprite _bgBorders;
	[SerializeField]
	private UILabel _incomingAttacksText;
	[SerializeField]
	private UILabel _incomingAttacksTitleText;


	[SerializeField]
	private UILabel _watchtowerLabel;
	private HudCommandersBar _commanderSelection;
	private bool _openIncomingAttacks;

	/// <summary>
	/// One attack widget per instantiator, reached by the same index as the matching pad in
	/// NotifyIncomingAttackDataChanged.
	/// </summary>
	private List<DistrictAttackInfo> _attackInfos = new List<DistrictAttackInfo>();
	/// <summary>
	/// Filled in pairs with _districtData in Awoken, so index i of both lists describes the same
	/// district.
	/// </summary>
	private List<DistrictDefenseInfo> _districtInfos = new List<DistrictDefenseInfo>();
	/// <summary>
	/// Mutable per-district state written by UpdateDefendingCommanders and UpdateWallLevels and
	/// pushed to _districtInfos by UpdateDistrictDefenseInfos.
	/// </summary>
	private List<DistrictDefenseInfo.DistrictDefenseData> _districtData = new List<DistrictDefenseInfo.DistrictDefenseData>();

	/// <summary>
	/// -1 means no selection; CanSelectedCommanderDefend and ValidateAssignMessage treat any id of
	/// 0 or below as no commander.
	/// </summary>
	private int _selectedCommanderId = -1;

	/// <summary>
	/// Indices of districts whose hover glow fades in during Update; every other district fades
	/// out.
	/// </summary>
	private List<int> _hoverDistricts = new List<int>();

	private DefenseScreenSpinner _spinner;

	/// <summary>
	/// A Time.time deadline after which Update shows the drag token; 0 means no reveal is pending.
	/// </summary>
	private float _startPressTime;

	/// <summary>
	/// maxAlpha caps the glow alpha, and _noAccel counts seconds of near-still pointer so Update
	/// can straighten the tilted token after 0.15 s.
	/// </summary>
	private float maxAlpha = 1.0f;
	private float _noAccel = 1.0f;
	public TweenGroup.AllTweensCompleted SecondaryHideCallback { get; set; }

	/// <summary>
	/// Maps an AttackDistricts position to its resource; any other index, including Count, falls
	/// through to KEEP.
	/// </summary>
	private ResourceTypes GetResourceType(int index)
	{
		switch ((AttackDistricts)index)
		{
			case AttackDistricts.Food:
				return ResourceTypes.FOOD;
			case AttackDistricts.Ore:
				return ResourceTypes.ORE;
			case AttackDistricts.Stone:
				return ResourceTypes.STONE;
			case AttackDistricts.Timber:
				return ResourceTypes.TIMBER;
			case AttackDistricts.Keep:
			default:
				return ResourceTypes.KEEP;
		}
	}

	/// <summary>
	/// Builds the commander bar and the info widgets, then wires each district collider's hover,
	/// press and click events to this screen's handlers.
	/// </summary>
	protected override void Awoken()
	{
		base.Awoken();

		_commanderSelection = _commanderSelectionWidget.InstantiatePrefab<HudCommandersBar>();
		_commanderSelection.OpenCommandersScreenAsPanel = true;
		_commanderSelection.SuscribeCommanderSelect(OnCommanderSelected);

		foreach (var prefab in _districtInfoInstantiators)
		{
			_districtInfos.Add(prefab.InstantiatePrefab<DistrictDefenseInfo>());
			// A fresh data object per info widget keeps the two lists the same length and order.
			_districtData.Add(new DistrictDefenseInfo.DistrictDefenseData());
		}

		foreach (var prefab in _attackInfoInstantiators)
		{
			_attackInfos.Add(prefab.InstantiatePrefab<DistrictAttackInfo>());
		}

		_showInfoButton.GetComponent<RadioButton>().onStateChange += ToggleDefenseInfo;
		_showAttacksButton.GetComponent<RadioButton>().onStateChange += ToggleAttacksInfo;

		for (int i = 0; i < (int)AttackDistricts.Count; ++i)
		{
			UIEventListener collider = _districtColliders[i];
			// Uses the enum order, so the first five info widgets must sit in Ore, Food, Stone,
			// Timber, Keep order.
			_districtInfos[i].SetDistrict(GetResourceType(i));
			
			// Each handler resolves the sender's position in _districtColliders when the event
			// fires rather than capturing i, and FindIndex gives -1 for a sender outside the list.
			collider.onHover += (GameObject go, bool state) =>
			{
				int index = _districtColliders.FindIndex(obj => obj.gameObject == go);
				OnDistrictHover(index, state);
			};
			collider.onPress += (GameObject go, bool state) =>
			{
				int index = _districtColliders.FindIndex(obj => obj.gameObject == go);
				OnDistrictPress(index, state);
			};
			collider.onClick += (GameObject go) =>
			{
				int index = _districtColliders.FindIndex(obj => obj.gameObject == go);
				OnDistrictClick(index);
			};
		}

		_closeButton.onClick += (GameObject go) =>
		{
			ClientSingleton.Instance.UIStateManager.HideUI(gameObject);
		};
        
		_clearAllButton.onClick += ClearAll;

		_spinner = Utilities.InstantiatePrefab("DefenseScreenSpinner", gameObject).GetComponent<DefenseScreenSpinner>();
		_spinner.transform.localPosition = new Vector3(0f, 0f, -50f);
	}

	/// <summary>
	/// Walks every district id and finds the pad that owns it; the pad's index in _districtPads
	/// also picks the attack widget, so _attackInfoInstantiators must follow pad order. Districts
	/// with no pad are skipped, and districts with no stored attack get their pad and widget
	/// cleared with null.
	/// </summary>
	public void NotifyIncomingAttackDataChanged()
	{
		foreach (var districtId in SettlementService.GetDistrictList())
		{
			var pad = _districtPads.Find(obj => obj.DistrictId == districtId);
			if (pad != null)
			{
				var padIndex = _districtPads.IndexOf(pad);
				if (_defenseScreenMediator.GetIncomingAttackData().ContainsKey(districtId))
				{
					pad.SetIncomingAttackData(true, _defenseScreenMediator.GetIncomingAttackData()[districtId]);
					_attackInfos[padIndex].SetData(_defenseScreenMediator.GetIncomingAttackData()[districtId]);
				}
				else
				{
					pad.SetIncomingAttackData(false, null);
					_attackInfos[padIndex].SetData(null);
				}	
			}
		}
	}

	public void OnError()
	{

	}
	
	/// <summary>
	/// Plays the appear or disappear sound, reveals or hides every defense info widget, and when
	/// turning on, unchecks the attacks button if it is checked so the two overlays are not
	/// requested together.
	/// </summary>
	private void ToggleDefenseInfo(bool state, RadioButton button)
	{
		if (state)
		{
			ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/info_appear_01", typeof(AudioClip)) as AudioClip);
		}
		else
		{
			ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/info_disappear_01", typeof(AudioClip)) as AudioClip);
		}

		foreach (var district in _districtInfos)
		{
			district.Reveal(state);
		}
		
		if (_showAttacksButton.GetComponent<RadioButton>().isChecked && state)
		{
			_showAttacksButton.GetComponent<RadioButton>().isChecked = false;
		}
	}

	/// <summary>
	/// Mirror of ToggleDefenseInfo for the attack widgets; turning this on unchecks the info button
	/// if it is checked.
	/// </summary>
	private void ToggleAttacksInfo(bool state, RadioButton button)
	{
		if (state)
		{
			ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/info_appear_01", typeof(AudioClip)) as AudioClip);
		}
		else
		{
			ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/info_disappear_01", typeof(AudioClip)) as AudioClip);
		}

		foreach (var attackInfo in _attackInfos)
		{
			attackInfo.Reveal(state);
		}

		if (_showInfoButton.GetComponent<RadioButton>().isChecked && state)
		{
			_showInfoButton.GetComponent<RadioButton>().isChecked = false;
		}
	}

	/// <summary>
	/// Handles a press or release on a commander bar button. The district under the pointer is read
	/// from UICamera.lastHit first, so a press over a district is routed to OnDistrictPress with
	/// the same state, while a press elsewhere with a commander able to defend shows the drag
	/// token. Buttons whose CommanderId is -1 change no selection, and any release hides the token.
	/// </summary>
	private void CommanderBarButtonOnPress(GameObject go, bool state)
	{
		int index = -1;
		if (UICamera.lastHit.collider != null)
		{
			index = _districtColliders.FindIndex(obj => obj.gameObject == UICamera.lastHit.collider.gameObject);
		}

		if (go.GetComponent<HUDCommanderStatusButton>().CommanderId > -1)
		{
			_selectedCommanderId = go.GetComponent<HUDCommanderStatusButton>().CommanderId;
			_commanderSelection.SelectCommander(_selectedCommanderId, true);
			ValidateAssignMessage();

			if (CanSelectedCommanderDefend())
			{
				if (index > -1)
				{
					OnDistrictPress(index, state);
				}
				else
				{
					_hoverObject.gameObject.SetActive(true);
				}
			}
		}
		if (!state)
		{
			_hoverObject.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Stores each district's defender on its pad and in _districtData at the pad's index;
	/// districts missing from the dictionary get CommanderId -1, no army token and a null
	/// commander, then all info widgets are refreshed.
	/// </summary>
	public void UpdateDefendingCommanders(Dictionary<string, CommanderData> defendingCommanders)
	{
		foreach (var districtId in SettlementService.GetDistrictList())
		{
			var pad = _districtPads.Find(obj => obj.DistrictId == districtId);
			if (pad != null)
			{
				pad.ShowArmyToken = defendingCommanders.ContainsKey(districtId);
				
				int padIndex = _districtPads.IndexOf(pad);
				if (defendingCommanders.ContainsKey(districtId))
				{
					pad.CommanderId = defendingCommanders[districtId].Id;
					_districtData[padIndex].Commander = defendingCommanders[districtId];
				}
				else
				{
					pad.CommanderId = -1;
					_districtData[padIndex].Commander = null;
				}
			}
		}

		UpdateDistrictDefenseInfos();
	}

	/// <summary>
	/// Pushes all five data entries to their widgets by index; both update methods call it after
	/// writing _districtData.
	/// </summary>
	private void UpdateDistrictDefenseInfos()
	{
		for (int i = 0; i < (int)AttackDistricts.Count; ++i)
		{
			_districtInfos[i].SetData(_districtData[i]);
		}
	}

	/// <summary>
	/// Wall health reads as 0 when the wall is offline, so an online wall with hp 500 shows 500 and
	/// the same wall offline shows 0. A district missing from either dictionary keeps its previous
	/// health and level.
	/// </summary>
	public void UpdateWallLevels(Dictionary<string, WallState> wallstates, Dictionary<string, Belvevik.Kotr.Service.DistrictDefenseStats> stats)
	{
		foreach (var districtId in SettlementService.GetDistrictList())
		{
			var pad = _districtPads.Find(obj => obj.DistrictId == districtId);
			if (pad != null)
			{
				int padIndex = _districtPads.IndexOf(pad);
				if (stats.ContainsKey(districtId) && wallstates.ContainsKey(districtId))
				{
					_districtData[padIndex].WallHealth = wallstates[districtId].Online ? stats[districtId].hp : 0;
					_districtData[padIndex].WallLevel = wallstates[districtId].Level;
				}
			}
		}

		UpdateDistrictDefenseInfos();
	}

	/// <summary>
	/// A null commander keeps the previous selection but still refreshes the info label.
	/// </summary>
	private void OnCommanderSelected(CommanderData commander)
	{
		if (commander != null)
		{
			_selectedCommanderId = commander.Id;
		}
		ValidateAssignMessage();
	}

	/// <summary>
	/// Drag handling for district pads, ignored while a request is pending. On press, an occupied
	/// pad selects its commander, schedules the drag token 0.17 s later, disables the pad and plays
	/// the remove sound. On release, an empty target gets the selected commander if it can defend,
	/// and an occupied target plays the denied sound and re-enables the pad at the press index.
	/// </summary>
	private void OnDistrictPress(int index, bool state)
	{
		if (!ReadyToReceiveRequest())
		{
			return;
		}

		if (state)
		{
			if (_districtPads[index].CommanderId > -1)
			{
				_commanderSelection.SelectCommander(_districtPads[index].CommanderId, true);

				_startPressTime = Time.time + 0.17f;
				_districtPads[index].Enabled = false;
				ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/defense_remove_03", typeof(AudioClip)) as AudioClip);
			}
		}
		else if (UICamera.lastHit.collider != null)
		{
			// On release the target is the collider under the pointer, not the pad that was
			// pressed. Dropping outside every district after pressing an occupied pad counts as
			// removing the selected commander.
			int districtPressed = _districtColliders.FindIndex(obj => obj.gameObject == UICamera.lastHit.collider.gameObject);

			// Zeroing the deadline cancels a token reveal that is still pending when the release
			// comes within 0.17 s.
			_startPressTime = 0f;
			_hoverObject.gameObject.SetActive(false);

			if (districtPressed >= 0)
			{
				if (_districtPads[districtPressed].CommanderId == -1)
				{
					if (CanSelectedCommanderDefend())
					{
						ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/defense_place_troop", typeof(AudioClip)) as AudioClip);
						_defenseScreenMediator.AssignCommander(_selectedCommanderId, _districtPads[districtPressed].DistrictId);
					}
					else
					{
						ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/selection_denied", typeof(AudioClip)) as AudioClip);
					}
				}
				else
				{
					ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/selection_denied", typeof(AudioClip)) as AudioClip);
					_districtPads[index].Enabled = true;
				}
			}
			else if (_districtPads[index].CommanderId > -1)
			{
				ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/defense_place_troop", typeof(AudioClip)) as AudioClip);
				// The mediator sends a removal only when this id is in the current defending map.
				_defenseScreenMediator.RemoveCommander(_selectedCommanderId);
			}
		}
	}

	/// <summary>
	/// Adds a district to the glow list only when the selected commander can defend, and checks for
	/// duplicates so each index appears at most once; leaving a district always removes it.
	/// </summary>
	private void OnDistrictHover(int index, bool state)
	{
		CanSelectedCommanderDefend();
		if (state)
		{
			if (!_hoverDistricts.Contains(index) && CanSelectedCommanderDefend())
			{
				_hoverDistricts.Add(index);
			}
		}
		else
		{
			if (_hoverDistricts.Contains(index))
			{
				_hoverDistricts.Remove(index);
			}
		}
	}

	/// <summary>
	/// A click on an occupied pad selects its defender in the bar; a click on an empty pad assigns
	/// the selected commander when it can defend.
	/// </summary>
	private void OnDistrictClick(int index)
	{
		if (!ReadyToReceiveRequest())
		{
			return;
		}

		if (_districtPads[index].CommanderId > -1)
		{
			_commanderSelection.SelectCommander(_districtPads[index].CommanderId, true);
		}
		else
		{
			if (CanSelectedCommanderDefend() && ReadyToReceiveRequest())
			{
				_defenseScreenMediator.AssignCommander(_selectedCommanderId, _districtPads[index].DistrictId);
			}
		}
	}

	/// <summary>
	/// Returns false while the mediator awaits a server reply and, as feedback, sets the spinner's
	/// AnimateGrow.
	/// </summary>
	private bool ReadyToReceiveRequest()
	{
		if (_defenseScreenMediator.WaitingForResponse)
		{
			_spinner.AnimateGrow = true;
		}
		return !_defenseScreenMediator.WaitingForResponse;
	}

	private void ClearAll(GameObject go)
	{
		ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/attack_deselect_district_01", typeof(AudioClip)) as AudioClip);
        // Removes every rostered commander that is defending.
        List<CommanderRosterSlot> rosterSlots = CommanderService.GetCommanderRoster();

		// Skips empty slots and ids of 0 or below, and sends one removal per defending commander,
		// each setting WaitingForResponse on the mediator.
		foreach (CommanderRosterSlot slot in rosterSlots)
		{
			if (!slot.IsEmpty && slot.CommanderId > 0)
			{
				CommanderData c = CommanderService.GetCommander(slot.CommanderId);
				if (c.Commander.State == CommanderState.DEFENDING)
				{
					_defenseScreenMediator.RemoveCommander(c.Id);
				}	
			}
		}
	}

	/// <summary>
	/// Coroutine that fades a renderer's material alpha by 3 per second, one step per frame, toward
	/// maxAlpha or 0. The colour is halved first (c *= 0.5), so red 1.0 becomes 0.5, and its alpha
	/// is replaced each frame; a fade from 0 to 1 takes about a third of a second.
	/// </summary>
	private IEnumerator TweenDistrictGlow(MeshRenderer renderer, Color c, bool fadeIn, float maxAlpha)
	{
		const float colorChange = 0.5f;
		c *= colorChange;
		const float fadespeed = 3.0f;

		if (fadeIn)
		{
			
			while (renderer.material.color.a < maxAlpha)
			{
				float alpha = Mathf.Min(renderer.material.color.a + Time.deltaTime * fadespeed, maxAlpha);
				renderer.material.color = new Color(c.r, c.g, c.b, alpha);
				yield return null;
			}
		}
		else
		{
			while (renderer.material.color.a > 0.0f)
			{
				float alpha = Mathf.Max(renderer.material.color.a - Time.deltaTime * fadespeed, 0.0f);
				renderer.material.color = new Color(c.r, c.g, c.b, alpha);
				yield return null;
			}
		}
	}

	/// <summary>
	/// Called by both InitUIFromCache and ShowUI; the null check makes the second call do nothing,
	/// and after DestroyMediator the next call builds a fresh mediator.
	/// </summary>
	private void InitMediator()
	{
		if (_mediator == null)
		{
			_mediator = new DefensesPlayerScreenMediator(this);
			_defenseScreenMediator = (DefensesPlayerScreenMediator)_mediator;

			UpdateInterval = 3f;
		}
	}

	protected void DestroyMediator()
	{
		// Clearing the typed reference first makes Update skip its mediator-driven spinner and
		// counter work.
		_defenseScreenMediator = null;
		RemoveMediator();
	}

	/// <summary>
	/// Per-frame work: spinner visibility, drag token tracking, the delayed token reveal, glow
	/// fades and the incoming-attack counter.
	/// </summary>
	private void Update()
	{
		if (_defenseScreenMediator != null)
		{
			_spinner.ShowSpinner = _defenseScreenMediator.WaitingForResponse;
		}

		if (UICamera.lastHit.collider != null)
		{
			int index = _districtColliders.FindIndex(obj => obj.gameObject == UICamera.lastHit.collider.gameObject);
			Vector3 lastPosition = _hoverObject.transform.localPosition;
			// Turns the touch position into coordinates centred on the screen: with input scale 1
			// and a 1024-wide non-retina screen, touch x 700 becomes 700 - 512 = 188.
			_hoverObject.transform.localPosition = new Vector2(UICamera.lastTouchPosition.x * Utilities.GetInputScale() - Utilities.GetNonRetinaScreenSize().x * 0.5f, 
				UICamera.lastTouchPosition.y * Utilities.GetInputScale() - Utilities.GetNonRetinaScreenSize().y * 0.5f);
			Vector3 delta = _hoverObject.transform.localPosition - lastPosition;
			// Moving more than 0.2 units in a frame tilts the token 30 degrees (positive when
			// moving left, negative when moving right); 0.15 s of near-still pointer straightens
			// it.
			if (delta.magnitude > 0.2f)
			{
				_noAccel = 0;
				_hoverObject.transform.eulerAngles = new Vector3(0f, 0f, delta.x < 0f ? 30f : -30f);
			}
			else
			{
				_noAccel += Time.deltaTime;
				if (_noAccel > 0.15f)
				{
					_hoverObject.transform.eulerAngles = new Vector3(0f, 0f, 0f);
				}
			}
			
			// Entering a district not yet in the list replaces the whole list with that district,
			// and only when it is empty and the selected commander can defend, so at most one
			// district glows this way.
			if (index >= 0 && !_hoverDistricts.Contains(index))
			{
				if (_hoverDistricts.Count > 0)
				{
					_hoverDistricts.Clear();
				}
				if (CanSelectedCommanderDefend() && _districtPads[index].CommanderId == -1)
				{
					_hoverDistricts.Add(index);
				}
			}
		}

		// Fires once the press deadline set in OnDistrictPress has passed, then resets it to 0.
		if (_startPressTime < Time.time && _startPressTime > 0.0f)
		{
			_hoverObject.gameObject.SetActive(true);
			_startPressTime = 0.0f;
		}

		// Alpha changes by 3 per second; at 60 fps each frame adds or removes 0.05, so a glow
		// fills in about 20 frames.
		float fadeSpeed = 3.0f;
		for (int currentIndex = 0; currentIndex < (int)AttackDistricts.Count; ++currentIndex)
		{
			UISprite glow = _districtPads[currentIndex].GetHoverSprite();
			if (_hoverDistricts.Contains(currentIndex))
			{
				glow.alpha = Mathf.Min(glow.alpha + Time.deltaTime * fadeSpeed, maxAlpha);
			}
			else
			{
				glow.alpha = Mathf.Max(glow.alpha - Time.deltaTime * fadeSpeed, 0.0f);
			}
		}

		// Any incoming attack turns the border red and shows the counter, title and attacks
		// button; zero hides all three and restores white.
		if (_defenseScreenMediator != null)
		{
			 _bgBorders.color = _defenseScreenMediator.IncomingAttacksAmount > 0 ? Utilities.KOTR_Red_Color : Color.white;
			_incomingAttacksText.text = "x" + _defenseScreenMediator.IncomingAttacksAmount;
			_incomingAttacksText.gameObject.SetActive(_defenseScreenMediator.IncomingAttacksAmount > 0);
			_incomingAttacksTitleText.gameObject.SetActive(_defenseScreenMediator.IncomingAttacksAmount > 0);
			_showAttacksButton.gameObject.SetActive(_defenseScreenMediator.IncomingAttacksAmount > 0);
		}

	}

	private bool CanSelectedCommanderDefend()
	{
		// A commander can defend only if they are IDLE or LOOT_IDLE, not injured and not healing. An id
		// of 0 or below, a missing service or missing data all give false.
		if (_selectedCommanderId > 0 && CommanderService != null)
		{
			var commander = CommanderService.GetCommander(_selectedCommanderId);
			if (commander != null && commander.Commander != null)
			{
				if (commander.Commander.State == CommanderState.IDLE || commander.Commander.State == CommanderState.LOOT_IDLE)
				{
					if (!commander.Commander.IsInjured && !commander.Commander.IsHealing)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// With initState the label always shows the select prompt. Otherwise an IDLE or LOOT_IDLE
	/// commander gives the injured prompt when injured or healing and the select prompt when not;
	/// any other state, or no selection, gives the unavailable prompt.
	/// </summary>
	private void ValidateAssignMessage(bool initState = false)
	{
		if (initState)
		{
			_infoLabel.text = L10NUtils.Localize("def_screen_info_select");
			return;
		}
		if (_selectedCommanderId > 0)
		{
			var commander = CommanderService.GetCommander(_selectedCommanderId);
			if (commander.Commander.State == CommanderState.IDLE || commander.Commander.State == CommanderState.LOOT_IDLE)
			{
				if (commander.Commander.IsInjured || commander.Commander.IsHealing)
				{
					_infoLabel.text = L10NUtils.Localize("def_screen_info_injured");
				}
				else
				{
					_infoLabel.text = L10NUtils.Localize("def_screen_info_select");
				}
		
			}
			else
			{
				_infoLabel.text = L10NUtils.Localize("def_screen_info_unavailable");
			}
		}
		else
		{
			_infoLabel.text = L10NUtils.Localize("def_screen_info_unavailable");
		}
	}

	#region IUIManaged

	/// <summary>
	/// Any argument at all, whatever its value, marks the attacks overlay to open on the next
	/// ShowUI.
	/// </summary>
	public void InitUIFromCache(params object[] args)
	{
		_openIncomingAttacks = false;
		if (args.Length > 0)
		{
			_openIncomingAttacks = true;
		}

		if (_commanderSelection != null)
		{
			_commanderSelection.SuscribeCommanderSelect(OnCommanderSelected);
		}

		InitMediator();

		ValidateAssignMessage(true);
	}

	/// <summary>
	/// The mediator must exist before RefreshDistictAssignments fills pads and data. Removing then
	/// re-adding CommanderBarButtonOnPress leaves one handler per button across repeated shows. The
	/// screen hides itself again when the roster is empty.
	/// </summary>
	public void ShowUI(OnAnimationCompleted callback)
	{
		InitMediator();

		_commanderSelection.transform.localPosition = Vector3.zero;
		_hoverObject.gameObject.SetActive(false);
		
		//refresh mediator

		_defenseScreenMediator.RefreshDistictAssignments();
		foreach (var button in _commanderSelection.GetCommanderButtons())
		{
			button.EventListener.onPress -= CommanderBarButtonOnPress;
			button.EventListener.onPress += CommanderBarButtonOnPress;
		}

		_commanderSelection.OverrideScreenSize = true;
		_commanderSelection.TriggerDummyScreenChangeEvent();
		_commanderSelection.SelectValidDefenseCommander();

		NotifyIncomingAttackDataChanged();

		if (_openIncomingAttacks)
		{
			// The button is activated before being checked, because Update hides it while the
			// attack count is 0.
			_showAttacksButton.gameObject.SetActive(true);
			_openIncomingAttacks = false;
			_showAttacksButton.GetComponent<RadioButton>().isChecked = true;
		}

		if (CommanderService.IsRosterEmpty())
		{
			ClientSingleton.Instance.UIStateManager.HideUI(gameObject);
		}

		_spinner.ShowSpinner = false;

		_watchtowerLabel.text = SettlementService.GetWatchTowerLevel().ToString();
		ValidateAssignMessage(true);
	}

	public void HideUI(OnAnimationCompleted callback)
	{
		// SecondaryHideCallback is invoked with null when set.
		if (SecondaryHideCallback != null)
		{
			SecondaryHideCallback(null);
		}
		if (_commanderSelection != null)
		{
			_commanderSelection.SuscribeCommanderSelect(OnCommanderSelected, true);
		}
	}

	public void ReturnUIToCache()
	{
	}

	/// <summary>
	/// Disabling the object drops the mediator, so showing the screen again goes through
	/// InitMediator and builds a new one.
	/// </summary>
	private void OnDisable()
	{
		DestroyMediator();
	}

	#endregion
}
