/// <summary>
/// A radial menu as the screen that owns it (RadialMediatedUI) sees it: show and hide it, ask
/// whether it is shown, and listen to its state changes and to taps on its center.
/// </summary>
public interface IRadialMenu
{
	string MenuId { get; }

	void Appear();

	void Dismiss();

	bool IsVisible();

	void AddStateListener(OnStateChanged listener, bool preRemove = true);

	void SetMenuPressedHandler(OnMenuPressed handler);
}
