/*
 * Shows one reward row: a medal for the rank, the position band the reward covers and a label
 * naming the reward and its amount. SetData(object) unpacks a RewardWidgetData and forwards to the
 * typed SetData. Most reward types fill the count label immediately. Chests instead start a
 * coroutine that polls ChestsService for the chest definition, then shows a coloured label and
 * icon, or falls back to a generic chest label. The medal widget is created in Awoken, so data can
 * only be applied after that.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plain data bundle passed through SetData(object) and UpdateData; any other type there fails the
/// cast.
/// </summary>
public class RewardWidgetData
{
	public Reward reward;

	public int rank;

	public bool isMilestone;

	public bool isTicked;

	public bool dividerOn;
}

public class RewardWidget : MediatedUi, IDigitScrollWidget
{
	[SerializeField]
	private PrefabInstantiator _medalHolder;

	[SerializeField]
	private UILabel _levelBandLabel;

	[SerializeField]
	private UILabel _countLabel;

	[SerializeField]
	private UILabel _shortLabel;

	[SerializeField]
	private UISprite _divider;

	[SerializeField]
	private UISprite _chestSprite;

	[SerializeField]
	private UIDragPanelContents _dragContents;

	[SerializeField]
	private BoxCollider _collider;

	[SerializeField]
	private DigitWidgetContainerBounds _bounds;

	private static readonly string TROOP_FMT = "unit_TRINITY_UNIT_short_{0}";

	private static readonly string GOLD_LOC_KEY = "leaderboards_screen_gold_reward";

	private static readonly string FOOD_LOC_KEY = "leaderboards_screen_food_reward";

	private static readonly string ORE_LOC_KEY = "leaderboards_screen_ore_reward";

	private static readonly string STONE_LOC_KEY = "leaderboards_screen_stone_reward";

	private static readonly string TIMBER_LOC_KEY = "leaderboards_screen_timber_reward";

	private bool _chestSetup;

	private int _getChestAttempt;

	private RankMedalWidget _medalWidget;

	/// <summary>
	/// Row index assigned from outside through Index; -1 until then.
	/// </summary>
	private int _index = -1;

	/// <summary>
	/// Chest id and amount stored for SetupChest, which reads them across frames rather than
	/// receiving them as arguments.
	/// </summary>
	private int _chestId = -1;

	private int _chestAmount = -1;

	public static float WIDTH = 355f;

	public static float HEIGHT = 52f;

	public void DisableDivider()
	{
		_divider.gameObject.SetActive(false);
	}

	public UIDragPanelContents DragContents
	{
		get
		{
			return _dragContents;
		}
	}

	public UIPanel Panel
	{
		get
		{
			return base.gameObject.GetComponent<UIPanel>();
		}
	}

	public void Init()
	{
	}

	public void SetData(object data)
	{
		RewardWidgetData rewardWidgetData = (RewardWidgetData)data;
		SetData(rewardWidgetData.reward, rewardWidgetData.rank, rewardWidgetData.isMilestone);
		if (rewardWidgetData.isTicked)
		{
			// The medal is ticked only when the flag is set; Tick marks it when rank is above 0.
			Tick(rewardWidgetData.rank);
		}
		_divider.gameObject.SetActive(rewardWidgetData.dividerOn);
	}

	public void UpdateData(object data)
	{
		SetData(data);
	}

	public GameObject GameObject
	{
		get
		{
			return base.gameObject;
		}
	}

	public int Index
	{
		get
		{
			return _index;
		}
		set
		{
			_index = value;
		}
	}

	protected override void Awoken()
	{
		base.Awoken();
		_medalWidget = _medalHolder.InstantiatePrefab<RankMedalWidget>();
	}

	public void Tick(int newRank)
	{
		_medalWidget.Tick(newRank > 0);
	}

	public void SetData(Reward reward, int rank, bool isMilestoneTournament)
	{
		if (isMilestoneTournament)
		{
			// Milestone rewards get a localized prefix and a newline before the band text.
			_levelBandLabel.text = string.Format("{0}\n", L10NUtils.Localize("leaderboards_milestone_reach"));
		}
		else
		{
			_levelBandLabel.text = string.Empty;
		}
		// A single position shows as one number, e.g. 3; a range shows both ends, e.g. start 4 and
		// end 10 give "4 - 10".
		if (reward.StartPosition == reward.EndPosition)
		{
			_levelBandLabel.text += L10NUtils.LocalizeNumber(reward.StartPosition);
		}
		else
		{
			_levelBandLabel.text += string.Format("{0} - {1}", L10NUtils.LocalizeNumber(reward.StartPosition), L10NUtils.LocalizeNumber(reward.EndPosition));
		}
		_medalWidget.SetRewardData(rank);
		if (reward.RewardType == RewardType.TROOPS)
		{
			_shortLabel.gameObject.SetActive(false);
			_countLabel.gameObject.SetActive(true);
			_countLabel.text = string.Format("{0}: x{1}", L10NUtils.Localize(string.Format(TROOP_FMT, reward.MetaData.typeId)), L10NUtils.LocalizeNumber(reward.Amount));
		}
		else if (reward.RewardType == RewardType.GOLD)
		{
			_shortLabel.gameObject.SetActive(false);
			_countLabel.gameObject.SetActive(true);
			// Arguments are swapped in the format so the localized name comes before the amount,
			// e.g. "name: x500".
			_countLabel.text = string.Format("{1}: x{0}", L10NUtils.LocalizeNumber(reward.Amount), L10NUtils.Localize(GOLD_LOC_KEY));
		}
		else if (reward.RewardType == RewardType.STONE)
		{
			_shortLabel.gameObject.SetActive(false);
			_countLabel.gameObject.SetActive(true);
			_countLabel.text = string.Format("{1}: x{0}", L10NUtils.LocalizeNumber(reward.Amount), L10NUtils.Localize(STONE_LOC_KEY));
		}
		else if (reward.RewardType == RewardType.TIMBER)
		{
			_shortLabel.gameObject.SetActive(false);
			_countLabel.gameObject.SetActive(true);
			_countLabel.text = string.Format("{1}: x{0}", L10NUtils.LocalizeNumber(reward.Amount), L10NUtils.Localize(TIMBER_LOC_KEY));
		}
		else if (reward.RewardType == RewardType.ORE)
		{
			_shortLabel.gameObject.SetActive(false);
			_countLabel.gameObject.SetActive(true);
			_countLabel.text = string.Format("{1}: x{0}", L10NUtils.LocalizeNumber(reward.Amount), L10NUtils.Localize(ORE_LOC_KEY));
		}
		else if (reward.RewardType == RewardType.FOOD)
		{
			_shortLabel.gameObject.SetActive(false);
			_countLabel.gameObject.SetActive(true);
			_countLabel.text = string.Format("{1}: x{0}", L10NUtils.LocalizeNumber(reward.Amount), L10NUtils.Localize(FOOD_LOC_KEY));
		}
		else if (reward.RewardType == RewardType.CRAFTING_MATERIAL)
		{
			_shortLabel.gameObject.SetActive(false);
			_countLabel.gameObject.SetActive(true);
			// typeId is zero-padded to four digits for the key, e.g. 7 gives
			// "crafting_mat_name_0007"; the level is shown in brackets.
			_countLabel.text = string.Format("{0}({1}): x{2}", L10NUtils.Localize(string.Format("crafting_mat_name_{0:D4}", reward.MetaData.typeId)), L10NUtils.LocalizeNumber(reward.MetaData.typeLevel), L10NUtils.LocalizeNumber(reward.Amount));
		}
		else if (reward.RewardType == RewardType.CRAFTING_STONE)
		{
			_shortLabel.gameObject.SetActive(false);
			_countLabel.gameObject.SetActive(true);
			_countLabel.text = string.Format("{0}({1}): x{2}", L10NUtils.Localize(string.Format("crafting_stone_name_{0:D4}", reward.MetaData.typeId)), L10NUtils.LocalizeNumber(reward.MetaData.typeLevel), L10NUtils.LocalizeNumber(reward.Amount));
		}
		else if (reward.RewardType == RewardType.CRAFTING_ITEM)
		{
			_shortLabel.gameObject.SetActive(false);
			_countLabel.gameObject.SetActive(true);
			_countLabel.text = string.Format("{0}({1}): x{2}", L10NUtils.Localize(string.Format("crafting_item_name_{0:D4}", reward.MetaData.typeId)), L10NUtils.LocalizeNumber(reward.MetaData.typeLevel), L10NUtils.LocalizeNumber(reward.Amount));
		}
		else if (reward.RewardType == RewardType.CHEST)
		{
			// Stops any earlier lookup and resets the attempt count before starting a new one. The
			// labels are set by SetupChest, not here.
			StopCoroutine("SetupChest");
			_chestSetup = false;
			_getChestAttempt = 0;
			_chestId = reward.MetaData.typeId;
			_chestAmount = reward.Amount;
			StartCoroutine("SetupChest");
		}
		else
		{
			_shortLabel.gameObject.SetActive(false);
			_countLabel.gameObject.SetActive(true);
			_countLabel.text = L10NUtils.LocalizeNumber(reward.Amount);
		}
		// Every non-chest reward hides the chest icon and clears the setup flag.
		if (reward.RewardType != RewardType.CHEST)
		{
			_chestSetup = false;
			_chestSprite.gameObject.SetActive(false);
		}
	}

	private IEnumerator SetupChest()
	{
		// Polls once per frame until the definition is found or 10 lookups have failed.
		while (!_chestSetup && _getChestAttempt < 10)
		{
			Belvevik.Kotr.Model.Items.ChestDefinition chestDefinition = ChestsService.GetChestDefinition(_chestId);
			if (chestDefinition != null)
			{
				_shortLabel.gameObject.SetActive(true);
				_countLabel.gameObject.SetActive(false);
				// Wraps the title and amount in NGUI colour markup using the definition's colour
				// and switches from the count label to the short label.
				_shortLabel.text = string.Format("[{0}]{1}: x{2}[-]", chestDefinition.Color, chestDefinition.Title, L10NUtils.LocalizeNumber(_chestAmount));
				Utilities.ChangeSprite(_chestSprite, chestDefinition.Icon);
				_chestSprite.gameObject.SetActive(true);
				_chestSetup = true;
			}
			else
			{
				_getChestAttempt++;
			}
			yield return null;
		}
		// After 10 misses the row falls back to a generic localized chest label with the amount
		// and no icon.
		if (!_chestSetup)
		{
			_shortLabel.gameObject.SetActive(false);
			_countLabel.gameObject.SetActive(true);
			_countLabel.text = string.Format("{0}: x{1}", L10NUtils.Localize("chest_chest_class"), L10NUtils.LocalizeNumber(_chestAmount));
			_chestSprite.gameObject.SetActive(false);
		}
	}
}
