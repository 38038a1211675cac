/*
 * Links a player marker animation to the map animators. The impact method spawns a landing effect,
 * and each Trigger method sets "Trigger" on one linked P_Map, ignoring unset links.
 */
using UnityEngine;

public class P_Player : MonoBehaviour {
    public Animator animator;
    public Transform effectCreationTarget;
    public Transform Player_Marker_Impact;
    public GameObject FX_Impact;
    public P_Map Trigger_Object_00;
    public P_Map Trigger_Object_01;
    public P_Map Trigger_Object_02;
    public P_Map Trigger_Object_03;
    public P_Map Trigger_Object_04;

    void FX_Impact_Land() {
        if (FX_Impact != null) {
            // Placed at Player_Marker_Impact's pose, parented under effectCreationTarget and put
            // on the "3DScenes" layer, like the lock's sparks.
            GameObject spark = (GameObject)Instantiate(FX_Impact, Player_Marker_Impact.position, Player_Marker_Impact.rotation);
            spark.transform.parent = effectCreationTarget;
            spark.layer = LayerMask.NameToLayer("3DScenes");
        }
	}

    void Trigger_00() {
        if (Trigger_Object_00 != null) {
            // Unlike the other Trigger methods, this one also clears the map's "Intro" bool.
            Trigger_Object_00.animator.SetBool("Trigger", true);
            Trigger_Object_00.animator.SetBool("Intro", false);
        }
        
	}

    void Trigger_01() {
        if (Trigger_Object_01 != null)
            Trigger_Object_01.animator.SetBool("Trigger", true);
    }

    void Trigger_02() {
        if (Trigger_Object_02 != null)
            Trigger_Object_02.animator.SetBool("Trigger", true);
    }

    void Trigger_03() {
        if (Trigger_Object_03 != null)
            Trigger_Object_03.animator.SetBool("Trigger", true);
    }

    void Trigger_04() {
        if (Trigger_Object_04 != null)
            Trigger_Object_04.animator.SetBool("Trigger", true);
    }

    /// <summary>
    /// Start replaces any Animator assigned in the Inspector with the one on this object.
    /// </summary>
    void Start () {
        animator = GetComponent<Animator>();
    }
	
	void Update () {
		
	}
}
