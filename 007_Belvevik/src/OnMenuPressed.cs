/// <summary>
/// Called when the center of a RadialMenu is tapped.
/// </summary>
public delegate void OnMenuPressed();
