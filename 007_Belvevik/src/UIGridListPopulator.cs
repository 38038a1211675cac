/*
 * Component listed under its own menu path that requires a UIGrid and has no members.
 */
using UnityEngine;

[AddComponentMenu("Digit/NGUI/Grid List-Populator")]
[RequireComponent(typeof(UIGrid))]
public class UIGridListPopulator : MonoBehaviour 
{
}
