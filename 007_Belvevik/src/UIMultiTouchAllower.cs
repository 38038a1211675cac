/*
 * Declares an empty component that adds no behaviour of its own.
 */
using UnityEngine;

/// <summary>
/// With no methods, ExecuteInEditMode has nothing to run here.
/// </summary>
[AddComponentMenu("NGUI/UI/Misc")]
[ExecuteInEditMode]
public class UIMultiTouchAllower : MonoBehaviour
{
}
