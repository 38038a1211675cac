/*
 * Builds rows of slot prefabs under the row holder. ShowSlots destroys the existing rows and
 * creates rows of at most maxSlotsPerRow slots. It returns the new slot list, which GetSlots keeps
 * returning until the next call. Each slot gets a running index across all rows.
 */
using System.Collections.Generic;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Shared.Utility;
using UnityEngine;

public class SlotHolder : MonoBehaviour, ISlotHolder
{
    //  Views

    public UIGrid _rowHolder;

    public string _slotRowPrefab, _slotPrefab;
    
    private List<ISlot> _slotList;

    private string _holderId;

    #region ISlotHolder implementation

    public List<ISlot> GetSlots()
    {
        return _slotList;
    }

    public string GetHolderId()
    {
        return _holderId;
    }

    public void SetHolderId(string holderId)
    {
        _holderId = holderId;
    }

    public List<ISlot> ShowSlots(int numSlots, int maxSlotsPerRow)
    {
        // Rounds up, so 7 slots at 3 per row make ceil(2.33) = 3 rows. Zero slots make no rows and
        // an empty list.
        var numRows = Mathf.CeilToInt((numSlots/((float) maxSlotsPerRow)));
        Utilities.DestroyChildren(_rowHolder.gameObject);
        _slotList = new List<ISlot>(numSlots);
        var currSlotNum = 0;
        
        for (var i = 0; i < numRows; i++)
        {
            // The last row holds the remainder: for 7 slots at 3 per row, row 2 gets min(3, 7 - 6)
            // = 1 slot.
            var rowSlots = Mathf.Min(maxSlotsPerRow, numSlots - i * maxSlotsPerRow);
            var row = Utilities.InstantiatePrefab(_slotRowPrefab);
            row.name = (i < 9 ? "0" + i : string.Empty + i) + "_row";
            row.transform.parent = _rowHolder.transform;
            
            row.transform.localPosition = Vector3.zero;
            row.transform.localScale = Vector3.one;
            UIGrid grid = row.GetComponent<UIGrid>();

            for (var j = 0; j < rowSlots; j++)
            {
                var slot = Utilities.InstantiatePrefab(_slotPrefab);
                var rSlot = (ISlot)slot.GetComponent(typeof(ISlot));
                // Indices run across rows, so the first slot of row 1 at 3 per row gets index 3.
                rSlot.SetIndex(currSlotNum);
                _slotList.Add(rSlot);
                
                // Row 1, column 2 becomes "01_row_02_card".
                slot.name = row.name + "_" + (j < 9 ? "0" + j : string.Empty + j) + "_card";
                
                slot.transform.parent = row.transform;
                slot.transform.localScale = Vector3.one;
                slot.transform.localPosition = Vector3.zero;
                currSlotNum++;
            }

            // Each row lays out its own slots once they are parented.
            grid.Reposition(true);
        }

        //  Doing the following is necessary because the row holder is actually disabled by default and it won't actually reposition
        //  without running this...
        if (_rowHolder.enabled)
        {
            _rowHolder.Reposition(true);    
        }
        
        return _slotList;
    }
    #endregion
}
