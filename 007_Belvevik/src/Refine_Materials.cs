/*
 * Plays the pestle's refining sounds and dust effects, and clears its refine flags, through
 * private methods that no shown code calls. FX_MaterialsDust spawns the same dust prefab at four
 * points, each parented under its own target and moved to this object's layer by
 * SetLayerRecursively. Start scales the volume of every AudioSource on this object by the shared
 * sound effects volume. It does not assign the audio fields, which come from the inspector.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model.Items;

public class Refine_Materials : MonoBehaviour {

    public Animator animator;
    public Materials_Camera _camera;
    public GameObject _FX_dust_00;
    public Transform _FX_dustCreationTarget_00;
    public Transform _FX_dust_object_00;

	public Transform _FX_dustCreationTarget_01;
    public Transform _FX_dust_object_01;
	
	public Transform _FX_dustCreationTarget_02;
    public Transform _FX_dust_object_02;
	
	public Transform _FX_dustCreationTarget_03;
    public Transform _FX_dust_object_03;
	
	public AudioSource audio_04;
	
	public AudioSource audio_00;
	public AudioSource audio_01;
	public AudioSource audio_02;
	public AudioSource audio_03;

    void Audio_00() {
		// None of the Audio methods check for null, so each source they use must be assigned.
		audio_00.Play();
    }
    void Audio_01() {
		audio_01.Play();
    }
    void Audio_02() {
		audio_02.Play();
    }
    void Audio_03_On() {
		// Every start resets the pitch to 1.5, so a pitch raised to 3 by Audio_03_Pitch lasts only
		// until the next Audio_03_On.
		audio_03.pitch = 1.5f;
		audio_03.Play();
    }
    void Audio_03_Off() {
		audio_03.Stop();
    }
    void Audio_03_Pitch() {
		audio_03.pitch = 3f;
    }
    void Audio_04() {
		audio_04.Play();
    }



    /// <summary>
    /// Waits until the object is active, waits one more frame, then sets the layer on the object
    /// and on every descendant.
    /// </summary>
    IEnumerator SetLayerRecursively(GameObject go, int layerNumber) {
        while (!go.activeInHierarchy)
        {
            yield return null; // wait until the next frame
        }

        yield return null;
        go.layer = layerNumber;
        foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = layerNumber;
        }
    }



    void Full() { 
      
    }


    void FX_MaterialsDust() {

        // The layer is looked up on each call and set right away. The coroutine later swaps it for
        // this object's layer.
        int cameraLayer = LayerMask.NameToLayer("3DScenes");

        // All four spawns use _FX_dust_00. Only the spawn transform and the parent change.
        GameObject _FX = (GameObject)Instantiate(_FX_dust_00, _FX_dust_object_00.position, _FX_dust_object_00.rotation);
        _FX.transform.parent = _FX_dustCreationTarget_00;
        _FX.layer = cameraLayer;
        StartCoroutine(SetLayerRecursively(_FX, this.gameObject.layer));

        GameObject _FX_01 = (GameObject)Instantiate(_FX_dust_00, _FX_dust_object_01.position, _FX_dust_object_01.rotation);
        _FX_01.transform.parent = _FX_dustCreationTarget_01;
        _FX_01.layer = cameraLayer;
        StartCoroutine(SetLayerRecursively(_FX_01, this.gameObject.layer));

        GameObject _FX_02 = (GameObject)Instantiate(_FX_dust_00, _FX_dust_object_02.position, _FX_dust_object_02.rotation);
        _FX_02.transform.parent = _FX_dustCreationTarget_02;
        _FX_02.layer = cameraLayer;
        StartCoroutine(SetLayerRecursively(_FX_02, this.gameObject.layer));

        GameObject _FX_03 = (GameObject)Instantiate(_FX_dust_00, _FX_dust_object_03.position, _FX_dust_object_03.rotation);
        _FX_03.transform.parent = _FX_dustCreationTarget_03;
        _FX_03.layer = cameraLayer;
        StartCoroutine(SetLayerRecursively(_FX_03, this.gameObject.layer));

    }


    /// <summary>
    /// Turns off the same five flags that Materials_Camera.ClearRefineSlots clears, here on this
    /// object's Animator.
    /// </summary>
    void Refine()
    {
        animator.SetBool("Material_00", false);
        animator.SetBool("Material_01", false);
        animator.SetBool("Material_02", false);
        animator.SetBool("Material_03", false);
        animator.SetBool("Refine_Materials", false);
    }

    void Start () {
        animator = GetComponent<Animator>();

        AudioSource[] aSources = GetComponents<AudioSource>();

        foreach (AudioSource aSource in aSources)
        {
            // The volume is multiplied rather than replaced. For example, an inspector volume of
            // 0.8 with a shared volume of 0.5 gives 0.4.
            aSource.volume *= ClientSingleton.Instance.AudioManager.SoundEffectsSourceManager.Volume;
        }
	}
	

	void Update () {
	
	}
}
