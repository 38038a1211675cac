/// <summary>
/// Life cycle of a RadialMenu: Dismissed (the start), Appearing while the show tween runs, Appeared
/// with or without a selected segment, Dismissing while the hide tween runs, and back to Dismissed.
/// </summary>
public enum RadialState
{
	kDismissed,
	kAppearing,
	kAppearedNoSegmentSelected,
	kAppearedSegmentSelected,
	kDismissing
}
