/*
 * Relays the lock animation to the player markers and a shadow lock. Each Trigger method sets a
 * named bool on one linked Animator and skips unset links, and the spark method spawns an effect.
 */
using UnityEngine;

public class P_Lock : MonoBehaviour {
    public Animator animator;

    public Transform effectCreationTarget;
    public GameObject FX_SPARKS;
    public Transform FX_SPARKS_Location;
    public P_Player Trigger_Object_01;
    public P_Player Trigger_Object_02;
    public P_Player Trigger_Object_03;
    public P_Player Trigger_Object_04;
    public P_Lock Shadow_Object_01;

    void FX_SPARKS_Trigger() {
        if (FX_SPARKS != null) {
            // The spark is created at the marker's pose, parented under effectCreationTarget and
            // put on the "3DScenes" layer. FX_SPARKS_Location must be set whenever FX_SPARKS is.
            GameObject spark = (GameObject)Instantiate(FX_SPARKS, FX_SPARKS_Location.position, FX_SPARKS_Location.rotation);
            spark.transform.parent = effectCreationTarget;
            spark.layer = LayerMask.NameToLayer("3DScenes");
        }
	}

    /// <summary>
    /// Starts the first marker with its "Intro" bool, while Trigger_01 sets "Trigger_01" on the
    /// same marker.
    /// </summary>
    void Trigger_00() {
        if (Trigger_Object_01 != null)
            Trigger_Object_01.animator.SetBool("Intro", true);
	}

    void Trigger_01() {
        if (Trigger_Object_01 != null)
            Trigger_Object_01.animator.SetBool("Trigger_01", true);
    }

    void Trigger_02() {
        if (Trigger_Object_02 != null)
            Trigger_Object_02.animator.SetBool("Trigger_02", true);
    }

    void Trigger_03() {
        if (Trigger_Object_03 != null)
            Trigger_Object_03.animator.SetBool("Trigger_03", true);
    }

    void Trigger_04() {
        if (Trigger_Object_04 != null)
            Trigger_Object_04.animator.SetBool("Trigger_04", true);
    }

    void Shadow_01() {
        if (Shadow_Object_01 != null)
            Shadow_Object_01.animator.SetBool("Trigger", true);
    }

    void Start () {
        animator = GetComponent<Animator>();
    }
	
	void Update () {
		
	}
}
