/*
 * Runs the forge camera's crafting result. StartCrafting picks success or failure and sets
 * matching flags on this object's Animator, on the item animator and on the glow animator, then
 * sets Crafting. The private handlers, which no shown code calls, show the fader, set the result
 * flags and destroy the children of FX_Spawn_02. Craft_Dissolve swaps the glow mesh over to
 * dissolveMat, carrying the old texture across. Start resolves the 3DScenes layer, loads the
 * material atlas once and replaces animator with this object's Animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility;

public class Forge_Camera : MonoBehaviour
{
    public Animator animator;
    public ANIMR_Receiver _item_00;
    public GameObject _fader;

    bool _wait = false;
    bool _success = false;
    bool _fail = false;

    public ANIMR_Receiver UI_TEST_00;
    public Transform FX_Spawn_00;
    public Transform FX_Spawn_01;
    public Transform FX_Spawn_02;
    public ANIMR_Receiver _item_GLOW_TEST_00;

    [SerializeField]
    private MeshRenderer[] _materialRenderers;

    private int _refine_slots_activated = 0;
    private UIAtlas _materialAtlas = null;
    private int _cameraLayer;

    int cameraLayer = 31;

    private void Craft_Success()
    {
        _fader.SetActive(true);
        
        _item_GLOW_TEST_00.animator.SetBool("Success", true);
        _item_00.animator.SetBool("Success", true);

        // Destroy is deferred until the end of the frame, so removing children while the loop
        // enumerates FX_Spawn_02 does not disturb the loop.
        foreach(Transform tf in FX_Spawn_02)
        {
            Destroy(tf.gameObject);
        }

    }
    private void Craft_Fail()
    {
        _fader.SetActive(true);
        _item_GLOW_TEST_00.animator.SetBool("Fail", true);
        _item_00.animator.SetBool("Fail", true);

        foreach (Transform tf in FX_Spawn_02)
        {
            Destroy(tf.gameObject);
        }

        Debug.LogError("Deleted Glow");
    }

    public Material dissolveMat;
    public Material[] normalMats;

    private void Craft_Dissolve()
    {
        // Takes the _TexMap texture from the first shared material of the first MeshRenderer under
        // the glow object and puts it on dissolveMat as _MainTex, so the dissolve shows the same
        // image.
        var texture = _item_GLOW_TEST_00.GetComponentInChildren<MeshRenderer>().renderer.sharedMaterials[0].GetTexture("_TexMap");
        dissolveMat.SetTexture("_MainTex", texture);

        // The material array is emptied first, so after the assignment the renderer holds
        // dissolveMat alone.
        _item_GLOW_TEST_00.GetComponentInChildren<MeshRenderer>().materials = new Material[0];
        _item_GLOW_TEST_00.GetComponentInChildren<MeshRenderer>().material = dissolveMat;
    }

    private void Success_Trigger()
    {
        
    }


    private void Fail_Trigger()
    {
    }

    // Use this for initialization
    void Start ()
    {
        _cameraLayer = LayerMask.NameToLayer("3DScenes");
        if (_materialAtlas == null)
        {
            // If the loaded asset is not a GameObject, the as-cast gives null and GetComponent
            // throws.
            _materialAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("craftingScene/material-atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
        }


        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Waits until the object is active in the hierarchy, then waits one more frame. It then sets
    /// the layer on the object and on every descendant, including inactive ones.
    /// </summary>
    IEnumerator SetLayerRecursively(GameObject go, int layerNumber) {
        while (!go.activeInHierarchy)
        {
            yield return null; // wait until the next frame
        }

        yield return null;
        go.layer = layerNumber;
        // GetComponentsInChildren also returns go's own Transform, so go is set a second time
        // here.
        foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = layerNumber;
        }
    }


    /// <summary>
    /// Success and failure each set a different flag on each of the three animators. The Crafting
    /// flag on the item is set in both cases, after the result flag.
    /// </summary>
    public void StartCrafting(bool succeeded) {

        if (succeeded)
        {
            animator.SetBool("Success", true);
            _item_00.animator.SetBool("CraftingSuccess", true);

            _success = true;

            _item_GLOW_TEST_00.animator.SetBool("Success", true);
        }
        else
        {
            _item_GLOW_TEST_00.animator.SetBool("Fail", true);
            animator.SetBool("Fail", true);
            _item_00.animator.SetBool("CraftingFail", true);
            _fail = true;
        }

        _wait = true;

        _item_00.animator.SetBool("Crafting", true);
    }
	
	// Update is called once per frame
	void Update ()
    {
    }
}
