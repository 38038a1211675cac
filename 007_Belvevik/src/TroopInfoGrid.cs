/*
 * Keeps a grid of TroopInfoGridElement cells in step with a list of units. Cells made by earlier
 * calls are reused, and new ones are instantiated when the list is longer. Each new cell's disband
 * clicks are routed to DisbandButtonClicked, which passes the cell's unit id to the subscribed
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model;
using System;

public class TroopInfoGrid : MonoBehaviour
{
    [SerializeField]
    private UIPanel _containerPanel;

    [SerializeField]
    private UIPanel _scrollingPanel;

    [SerializeField]
    private List<TroopInfoGridElement> _troopList = new List<TroopInfoGridElement>();

    [SerializeField]
    private Transform _buttonHolder;

	// delegates
	private OnDisbandButtonClicked _onDisbandButtonClicked;

	public delegate void OnDisbandButtonClicked(int troopID);
	
	private void DisbandButtonClicked (GameObject go)
	{		
		if (_onDisbandButtonClicked != null) 
		{
			var gridElement = go.GetComponent<TroopInfoGridElement>();
			_onDisbandButtonClicked(gridElement.UnitId);
		}
	}

	public void SubscribeDisbandButtonClicked(OnDisbandButtonClicked callback)
	{
		// Removing before adding keeps a callback from being registered, and so called, twice.
		_onDisbandButtonClicked -= callback;
		_onDisbandButtonClicked += callback;
	}

    public void SetTroopData(List<UnitInfo> troops, Dictionary<int,int> assignedTroops)
    {
        bool initial = false;
        if(_troopList.Count == 0)
        {
            initial = true;
        }

        for(int i = 0 ; i < troops.Count ; ++i)
        {
            TroopInfoGridElement element = null;
            // Cells are added in order, so reaching the current count means this index has no cell
            // yet.
            if(i == _troopList.Count)
            {
                element = Utilities.InstantiatePrefab("TroopInfoGridElement",_buttonHolder.gameObject,true).GetComponent<TroopInfoGridElement>();
                _troopList.Add(element);

                element.onClick -= DisbandButtonClicked;
                element.onClick += DisbandButtonClicked;
                
            }
            else
            {
                element = _troopList[i];
            }

            UnitInfo info = troops[i];

			// Units missing from assignedTroops show 0 assigned.
			int assigned = 0;
			if(assignedTroops.ContainsKey(info.Id))
			{
				assigned = assignedTroops[info.Id];
			}
			
            element.SetData(info,assigned);
        }

        // The grid is repositioned only on the first fill, when the cell list was empty at the
        // start of the call.
        if(initial == true)
        {
            _buttonHolder.GetComponent<UIGrid>().repositionNow = true;
        }
    }

}
