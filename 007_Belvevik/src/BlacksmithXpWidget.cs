/*
 * Shows blacksmith XP gains and level-ups. BlacksmithXpWidget fills in the labels, turns the right
 * group on, centres itself, and hides the group after a fixed delay. BlackSmithLevelUpGroup holds
 * the new level and item set ids for animation events. Those events switch the shown level to the
 * new one and announce the newly opened item sets.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlackSmithLevelUpGroup : MonoBehaviour 
{
  [SerializeField] UILabel _levelUpLevel = null;
  [SerializeField] UILabel _levelUpText = null;
  [SerializeField] UILabel _levelUpAnnouncement = null;

  static readonly string LEVEL_UP_KEY = "crafting_blacksmith_level_up";
  static readonly string NEW_SET_KEY = "crafting_blacksmith_new_itemset";
  /// <summary>
  /// The {0:D4} format pads the set id to four digits; id 7 gives "crafting_sets_name_0007".
  /// </summary>
  static readonly string SETS_KEY = "crafting_sets_name_{0:D4}";

  public int NewLevel { get; set; }
  public List<int> NextItemSetIdList { get; set; }

  /// <summary>
  /// PlayLevelUpAnim first shows the old level, and this event replaces it with NewLevel.
  /// </summary>
  public void OnSwitchLevelAnimEvent()
  {
    _levelUpLevel.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(NewLevel);
    _levelUpText.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize(LEVEL_UP_KEY);
  }

  /// <summary>
  /// Resets the parent's local x to 0, then joins the localized set names with commas into the
  /// announcement text.
  /// </summary>
  public void OnAnnounceAnimEvent()
  {
    Vector3 pos = transform.parent.transform.localPosition;
    transform.parent.transform.localPosition = new Vector3(0f, pos.y, pos.z);
    List<string> names = new List<string>(NextItemSetIdList.Count);
    for (int i = 0; i < NextItemSetIdList.Count; i++)
    {
      names.Add(Belvevik.Shared.Utility.Locale.L10NUtils.Localize(string.Format(SETS_KEY, NextItemSetIdList[i])).ToUpperDigit());
    }
    string set = string.Join(",", names.ToArray());
    _levelUpAnnouncement.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize(NEW_SET_KEY), set);
  }
}

public class BlacksmithXpWidget : MonoBehaviour 
{
  [SerializeField] GameObject _xpGroup = null;
  [SerializeField] UILabel _xpLevel = null;
  [SerializeField] UILabel _xpText = null;
  [SerializeField] GameObject _levelUpGroup = null;
  [SerializeField] UILabel _levelUpLevel = null;
  [SerializeField] UILabel _levelUpText = null;
  [SerializeField] UILabel _levelUpAnnouncement = null;
  [SerializeField] BlackSmithLevelUpGroup _levelUpAnimEvents = null;

  static readonly string XP_KEY = "crafting_blacksmith_xp_up";

  /// <summary>
  /// Moves t left by half of its widget bounds' max x; a max x of 200 puts localPosition.x at -100.
  /// </summary>
  public void CenterGroup(Transform t)
  {
    Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(t);
    t.localPosition = new Vector3(-bounds.max.x * 0.5f, t.localPosition.y, t.localPosition.z);
  }

  public void PlayXpAnim(long xpDiff, int level)
  {
    _xpLevel.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(level);
    _xpText.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize(XP_KEY), xpDiff);

    _xpGroup.SetActive(true);
    CenterGroup(transform);
    StartCoroutine(DisableInSeconds(_xpGroup, 4.01f));
  }

  /// <summary>
  /// The set id list is copied, so later changes to the caller's list do not reach the announcement
  /// event.
  /// </summary>
  public void PlayLevelUpAnim(long xpDiff, int oldLevel, int newLevel, List<int> nextItemSetIdList)
  {
    _levelUpAnimEvents.NewLevel = newLevel;
    _levelUpAnimEvents.NextItemSetIdList = new List<int>(nextItemSetIdList);
    _levelUpLevel.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(oldLevel);
    _levelUpText.text = string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize(XP_KEY), xpDiff);

    _levelUpGroup.SetActive(true);
    CenterGroup(transform);
    // The level-up group stays visible longer than the XP group (7.01 s against 4.01 s).
    StartCoroutine(DisableInSeconds(_levelUpGroup, 7.01f));
  }

  System.Collections.IEnumerator DisableInSeconds(GameObject go, float seconds)
  {
    yield return new WaitForSeconds(seconds);
    go.SetActive(false);
  }
}
