using UnityEngine;

/// <summary>
/// A pooled row of a DigitScrollList. The list creates a few rows, calls Init once on each, and
/// reuses them while scrolling: Index is the data index a row shows (-1 when unused), SetData binds
/// the row to a data item and UpdateData refreshes it when that item changes in place.
/// </summary>
public interface IDigitScrollWidget
{
	void Init();

	void SetData(object data);

	void UpdateData(object data);

	int Index { get; set; }

	GameObject GameObject { get; }
}
