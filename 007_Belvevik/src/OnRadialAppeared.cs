/// <summary>
/// Called when a RadialMenu has finished appearing.
/// </summary>
public delegate void OnRadialAppeared();
