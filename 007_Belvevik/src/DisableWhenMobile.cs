/*
 * Deactivates its GameObject on Start unconditionally, on any platform.
 */
using UnityEngine;

public class DisableWhenMobile : MonoBehaviour
{
    void Start()
    {
		gameObject.SetActive( false );
    }
}
