using UnityEngine;

/// <summary>
/// A column of a MapBackgroundPanel (main widget or extra info widget). The panel shows a column once
/// the column has its data, which the column reports through the callback registered with
/// RegisterForDataReceived.
/// </summary>
public interface IMapPanelColumn
{
	GameObject GetGameObject();

	void RegisterForDataReceived(UIEventListener.VoidDelegate callback);

	void UnregisterForDataReceived(UIEventListener.VoidDelegate callback);

	/// <summary>Starts fetching the column's data; the registered callback runs when it has arrived.</summary>
	void RequestData();

	MapBackgroundPanel MapPanel { get; set; }
}
