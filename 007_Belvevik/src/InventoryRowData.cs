/*
 * Holds the inputs for one inventory row: the shared item list, the row's start index within it, a
 * selection range, the selected index, the click callback and a highlight flag, all public fields
 * filled by the constructor.
 */
using Belvevik.Kotr.Model.Items;
using System.Collections.Generic;

public class InventoryRowData
{
    public List<ItemInfo> ModelData;
    public int StartIndex;
    public int SelectionStart;
    public int SelectionEnd;
    public int SelectedItemIndex;
    public InventoryRow.ItemSelectedCallback Callback;
    public bool HighlightRow;

    public InventoryRowData(List<ItemInfo> modelData, int startIndex, int selectionStart, int selectionEnd, int selectedItemIndex, InventoryRow.ItemSelectedCallback callback, bool highlightRow)
    {
        ModelData = modelData;
        StartIndex = startIndex;
        SelectionStart = selectionStart;
        SelectionEnd = selectionEnd;
        SelectedItemIndex = selectedItemIndex;
        Callback = callback;
        HighlightRow = highlightRow;
    }
}
