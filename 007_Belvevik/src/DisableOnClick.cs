/*
 * Disables the object's BoxCollider on its first click, so it stops taking further clicks.
 */
using UnityEngine;
 
[RequireComponent (typeof(UIEventListener))]
[RequireComponent (typeof(BoxCollider))]
public class DisableOnClick : MonoBehaviour {
 
    void Start()
    {
        GetComponent<UIEventListener>().onClick+= delegate(GameObject go)
        { 
            GetComponent<BoxCollider>().enabled = false; 
        };
    }
}
