/// <summary>
/// Called by a RadialMenu after its state has changed, with the new state.
/// </summary>
public delegate void OnStateChanged(RadialState state);
