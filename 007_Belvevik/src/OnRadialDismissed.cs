/// <summary>
/// Called when a RadialMenu has finished being dismissed.
/// </summary>
public delegate void OnRadialDismissed();
