/*
 * Spawns crafting visual effects, moves the crafted item toward its inventory pose and plays
 * crafting sounds, through private methods that no shown code calls. Each effect method creates a
 * prefab at a spawn transform, parents it under a creation target and passes it to
 * SetLayerRecursively, so it ends up on this object's layer. Awake takes the shared AudioManager
 * and starts music from _audioClips[6], and OnDestroy stops it. The Audio methods read indexes 0
 * to 6, so the list needs at least seven clips. Start resolves the 3DScenes layer, loads the
 * material atlas once and fetches the Animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model.Items;

public class Forge_Item : MonoBehaviour
{
    public Animator animator;

    int cameraLayer = 31;

    // Effects for Success
    public Transform FX_effectCreationTarget_00;
    public Transform FX_Spawn_00;
    public GameObject _success_FX_00;
    // Effects for Success
    public Transform FX_Spawn_01;
    public GameObject _success_FX_01;

    // Effects for Fail
    public GameObject _fail_FX_00;


    // Effects for Crafting
    public Transform FX_effectCreationTarget_01;
    public Transform FX_Crafting_Spawn_00;
    public GameObject _crafting_FX_00;



    // Effects for Crafting Glow
    public Transform FX_effectCreationTarget_02;
    public Transform FX_Glow_Spawn_00;
    public GameObject _glow_FX_00;





    [SerializeField]
    private MeshRenderer[] _materialRenderers;

    private int _refine_slots_activated = 0;
    private UIAtlas _materialAtlas = null;

    private int _cameraLayer;

    private AudioManager _audioManager;
    public List<AudioClip> _audioClips;


    private void Crafting_FX()
    {
        GameObject _FX_crafting = (GameObject)Instantiate(_crafting_FX_00, FX_Crafting_Spawn_00.position, FX_Crafting_Spawn_00.rotation);
        // Setting Transform.parent keeps the world position, so the effect stays at the spawn
        // point.
        _FX_crafting.transform.parent = FX_effectCreationTarget_01;
        // _cameraLayer is set in Start. Before Start it is 0. The coroutine below later replaces
        // this layer with this object's layer.
        _FX_crafting.layer = _cameraLayer;
        StartCoroutine(SetLayerRecursively(_FX_crafting, this.gameObject.layer));
    }


    private void Crafting__GLOW_FX()
    {
        GameObject _FX_crafting = (GameObject)Instantiate(_glow_FX_00, FX_Glow_Spawn_00.position, FX_Glow_Spawn_00.rotation);
        _FX_crafting.transform.parent = FX_effectCreationTarget_02;
        _FX_crafting.layer = _cameraLayer;
        StartCoroutine(SetLayerRecursively(_FX_crafting, this.gameObject.layer));
    }

    private void Success_Burst()
    {
        // Success_Burst and Fail_Burst both spawn at FX_Spawn_01. Success_Glow uses FX_Spawn_00.
        // All three are parented under FX_effectCreationTarget_00.
        GameObject _FX_success = (GameObject)Instantiate(_success_FX_01, FX_Spawn_01.position, FX_Spawn_01.rotation);
        _FX_success.transform.parent = FX_effectCreationTarget_00;
        _FX_success.layer = _cameraLayer;
        StartCoroutine(SetLayerRecursively(_FX_success, this.gameObject.layer));
    }
    private void Success_Glow()
    {
        GameObject _FX_success = (GameObject)Instantiate(_success_FX_00, FX_Spawn_00.position, FX_Spawn_00.rotation);
        _FX_success.transform.parent = FX_effectCreationTarget_00;
        _FX_success.layer = _cameraLayer;
        StartCoroutine(SetLayerRecursively(_FX_success, this.gameObject.layer));
    }
    private void Fail_Burst()
    {
        GameObject _FX_fail = (GameObject)Instantiate(_fail_FX_00, FX_Spawn_01.position, FX_Spawn_01.rotation);
        _FX_fail.transform.parent = FX_effectCreationTarget_00;
        _FX_fail.layer = _cameraLayer;
        StartCoroutine(SetLayerRecursively(_FX_fail, this.gameObject.layer));
    }

    public Camera CraftCam;
    public Vector3 tweakVector = new Vector3(1f, 0f, 0f);
    public float tweakAngle = 90f;
    /// <summary>
    /// Lifts the item 0.09 units above the inventory transform's local position.
    /// </summary>
    private Vector3 posOffset = new Vector3(0f, 0.09f,0f);
    private Vector3 RotationMultiplier1 = new Vector3(0f, .4f, -.2f);
    private Vector3 RotationMultiplier2 = new Vector3(.3f, 0f, 1f);
    public ItemPlacementHelper ItemHelper;
    public GameObject Item;
    private void MidLift()
    {
        StartCoroutine(MidLightImpl());
    }
    private IEnumerator MidLightImpl()
    {
        float lerp = 0f;

        while (lerp < 1f)
        {
            // Both rotations are constant: up turned onto the normalized (0, 0.4, -0.2), and
            // forward turned onto the normalized (0.3, 0, 1). Together they tilt the item away
            // from its inventory rotation.
            Quaternion edit = Quaternion.FromToRotation(Vector3.up, RotationMultiplier1.normalized);
            Quaternion edit2 = Quaternion.FromToRotation(Vector3.forward, RotationMultiplier2.normalized);

            Vector3 right = tweakVector;

            // Each frame blends from the item's current pose, not its starting pose, with t
            // growing by deltaTime. At 60 fps the loop runs about 60 frames, and the last one uses
            // t ≈ 0.98, so the item ends very near the target but not exactly on it.
            Item.transform.localPosition = Vector3.Lerp(Item.transform.localPosition, ItemHelper.inventroyTransform.localPosition + posOffset, Mathf.Clamp01(lerp));
            Item.transform.localScale = Vector3.Lerp(Item.transform.localScale, ItemHelper.inventroyTransform.localScale, Mathf.Clamp01(lerp));
            // In edit * edit2 * inventory rotation, the inventory rotation applies first, then
            // edit2, then edit.
            Item.transform.localRotation = Quaternion.Slerp(Item.transform.localRotation, edit * edit2 * ItemHelper.inventroyTransform.localRotation,
                Mathf.Clamp01(lerp));

            lerp += Time.deltaTime;

            yield return null;
        }
    }
   

    private void Audio_00()
    {
        // The integer Random.Range excludes its upper bound, so it returns 0 or 1, an even split
        // between clips 0 and 1.
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            _audioManager.PlaySound(_audioClips[0]);
        }
        else
        {
            _audioManager.PlaySound(_audioClips[1]);
        }
    }

    private void Audio_02()
    {
        _audioManager.PlaySound(_audioClips[2]);
    }

    private void Audio_03()
    {
        _audioManager.PlaySound(_audioClips[3]);
    }

    private void Audio_04()
    {
        _audioManager.PlaySound(_audioClips[4]);
    }

    private void Audio_STOP_04()
    {
        // Both stop methods make the same StopSfx call.
        _audioManager.StopSfx();
    }

    private void Audio_05()
    {
        _audioManager.PlaySound(_audioClips[5], 0.448f);
    }

    private void Audio_STOP_05()
    {
        _audioManager.StopSfx();
    }


    private void Awake()
    {
        _audioManager = ClientSingleton.Instance.AudioManager;
        // ClientSingleton must already hold an AudioManager when Awake runs.
        _audioManager.PlayMusic(_audioClips[6], true);
    }

    void OnDestroy()
    {
        _audioManager.StopMusic();
    }


    // Use this for initialization
    void Start ()
    {
        _cameraLayer = LayerMask.NameToLayer("3DScenes");
        if (_materialAtlas == null)
        {
            _materialAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("craftingScene/material-atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
        }

        animator = GetComponent<Animator>();
    }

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
}
