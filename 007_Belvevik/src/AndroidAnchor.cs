/*
 * Converts a fixed pixel offset into the sibling UIAnchor's screen-fraction offset once, at Start;
 * for example, (0,20) on a 1280x720 screen gives (0, about 0.028).
 */
using UnityEngine;

[RequireComponent(typeof(UIAnchor))]
public class AndroidAnchor : MonoBehaviour
{
#pragma warning disable 0649
    [SerializeField] private Vector2 offsetPixels = new Vector2(0, 20);
#pragma warning restore 0649
	
	void Start ()
	{
        gameObject.GetComponent<UIAnchor>().relativeOffset = new Vector2(offsetPixels.x / Screen.width, offsetPixels.y / Screen.height);
	}
}
