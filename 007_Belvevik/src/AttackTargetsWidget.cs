/*
 * Shows a target marker or an empty label for each of five districts, depending on whether the
 * district key is in the given list. It can also show a group of dividers.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.Utility;

public class AttackTargetsWidget : MonoBehaviour
{
	[SerializeField] private UISprite _timberTarget;
	[SerializeField] private UILabel _timberEmpty;
	[SerializeField] private UISprite _oreTarget;
	[SerializeField] private UILabel _oreEmpty;
	[SerializeField] private UISprite _stoneTarget;
	[SerializeField] private UILabel _stoneEmpty;
	[SerializeField] private UISprite _foodTarget;
	[SerializeField] private UILabel _foodEmpty;
	[SerializeField] private UISprite _keepTarget;
	[SerializeField] private UILabel _keepEmpty;
	[SerializeField] private GameObject _divGroup;

	public void SetTargets(List<string> targets, bool showDividers = true)
	{
		_timberTarget.gameObject.SetActive(targets.Contains(Utilities.DISTRICT_TIMBER_PRODUCTION));
		// Each empty label reads activeSelf of the target sprite set just before it, so every pair
		// shows exactly one of the two. Swapping the two lines of a pair would break this.
		_timberEmpty.gameObject.SetActive(!_timberTarget.gameObject.activeSelf);
		
		_oreTarget.gameObject.SetActive(targets.Contains(Utilities.DISTRICT_ORE_PRODUCTION));
		_oreEmpty.gameObject.SetActive(!_oreTarget.gameObject.activeSelf);
		
		_stoneTarget.gameObject.SetActive(targets.Contains(Utilities.DISTRICT_STONE_PRODUCTION));
		_stoneEmpty.gameObject.SetActive(!_stoneTarget.gameObject.activeSelf);
		
		_foodTarget.gameObject.SetActive(targets.Contains(Utilities.DISTRICT_FOOD_PRODUCTION));
		_foodEmpty.gameObject.SetActive(!_foodTarget.gameObject.activeSelf);
		
		_keepTarget.gameObject.SetActive(targets.Contains(Utilities.DISTRICT_KEEP));
		_keepEmpty.gameObject.SetActive(!_keepTarget.gameObject.activeSelf);
		
		// Dividers are toggled independently of the targets. An empty list shows all five empty
		// labels.
		_divGroup.SetActive(showDividers);
	}
}
