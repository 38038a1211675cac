/// <summary>
/// One cell of an inventory row (items or chests). The row hands its selection callback the cell,
/// and reads the cell's 0-based slot within the row from GetId.
/// </summary>
public interface IRowEntryWidget
{
	int GetId();
}
