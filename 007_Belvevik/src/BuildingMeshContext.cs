using UnityEngine;

/// <summary>
/// Class: Building Mesh Context
/// 
/// This class holds the overlay button of the current building mesh.
/// </summary>
public class BuildingMeshContext : MonoBehaviour
{
	/// <summary>
	/// Public, so Unity serialises it and it can be assigned in the inspector.
	/// </summary>
	public BuildingOverlayButton _button;
}
