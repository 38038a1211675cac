using UnityEngine;

public class ANIMR_Receiver : MonoBehaviour
{
	public Animator animator;

    // Use this for initialization
    void Start ()
    {
		// Replaces any inspector-assigned animator with the one on this object, or null if there
		// is none.
		animator = GetComponent<Animator>();	
	}

    // Update is called once per frame
    void Update ()
    {

    }
}
