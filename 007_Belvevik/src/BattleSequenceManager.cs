/*
 * Builds a vertical list of collapsible round headers for a battle: one header per outer round,
 * then a padding spacer, then one header per keep round. AddRounds rebuilds the whole list from
 * two text arrays and shows a "no battle" label only when both are empty. Each header calls
 * RefreshContainer when it collapses or expands, so the container re-lays out its children
 * straight away.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class BattleSequenceManager : MonoBehaviour
{
	[SerializeField]
	private DigitWidgetContainer _container;

	[SerializeField]
	private GameObject _noBattleLabel;
	
	/// <summary>
	/// Subscribed to every header's CollapseChangeCallback, so the container snaps its layout
	/// without animation after any header changes size.
	/// </summary>
	public void RefreshContainer(bool collapseChange)
	{
		_container.AnimateReposition = false;
		_container.ForceReposition(false);
	}

	/// <summary>
	/// Shows the empty-state label and removes every widget from the container.
	/// </summary>
	public void Clear()
	{
		_noBattleLabel.SetActive(true);
		_container.ClearWidgets(true);
	}

	/// <summary>
	/// Rebuilds the list from scratch, so calling it twice does not duplicate headers; neither
	/// array may be null, because each one's Length is read. Example with three outer rounds: the
	/// titles are "first_round", "mid_round_2" and "final_round".
	/// </summary>
	public void AddRounds(string[] outerRoundText, string[] keepRoundText)
	{
		_container.ClearWidgets(true);

		List<GameObject> widgetsToAdd = new List<GameObject>();

		int widgets = outerRoundText.Length;
		if(widgets > 0)
		{
			for(int i = 0; i < widgets; ++i)
			{
				BattleRoundHeader brh = Utilities.InstantiatePrefab("BattleRoundEntry").GetComponent<BattleRoundHeader>();
				brh.CollapseChangeCallback += RefreshContainer;
				
				string battleRoundText = string.Empty;
				// The final-round test comes before the first-round test, so a single-round list
				// is titled as the final round, not the first.
				if(i == (widgets-1))
				{
					battleRoundText = L10NUtils.Localize("final_round");
				}
				else if(i == 0)
				{
					battleRoundText = L10NUtils.Localize("first_round");
				}
				else
				{
					battleRoundText = L10NUtils.Localize("mid_round_" + (i+1));
				}
				
				brh.SetText(battleRoundText, outerRoundText[i]);
				
				// Only the first header of each group starts expanded.
				if(i == 0)
				{
					brh.ForceExpand();
				}
				
				widgetsToAdd.Add(brh.gameObject);
			}
		}
		
		widgets = keepRoundText.Length;
		if(widgets > 0)
		{
			// The 800x20 spacer is added only when both groups have entries, so it always sits
			// between them.
			if(outerRoundText.Length > 0)
			{
				PaddingWidget pw = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
				pw.PaddingWidthHeight = new Vector2(800f, 20f);
				
				widgetsToAdd.Add(pw.gameObject);
			}
			
			for(int i = 0; i < widgets; ++i)
			{
				BattleRoundHeader brh = Utilities.InstantiatePrefab("BattleRoundEntry").GetComponent<BattleRoundHeader>();
				brh.CollapseChangeCallback += RefreshContainer;
				
				string battleRoundText = string.Empty;
				if(i == (widgets-1))
				{
					battleRoundText = L10NUtils.Localize("final_round_keep");	
				}
				else if(i == 0)
				{
					battleRoundText = L10NUtils.Localize("first_round_keep");
				}
				else 
				{
					battleRoundText = L10NUtils.Localize("mid_round_" + (i+1) + "_keep");
				}
				
				brh.SetText(battleRoundText, keepRoundText[i]);
				
				if(i == 0)
				{
					brh.ForceExpand();
				}
				
				widgetsToAdd.Add(brh.gameObject);
			}
		}
		
		// The label is shown only when neither array produced a header.
		_noBattleLabel.SetActive(widgetsToAdd.Count == 0);
		_container.AddWidgetsInOrder(widgetsToAdd, true);
	}
}
