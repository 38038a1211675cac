/*
 * Runs the material refining view. It answers crafting events that add materials, refine or clear
 * slots, and it moves its camera so the 3D materials fit between two UI screen markers. Awake
 * subscribes the handlers and OnDestroy unsubscribes them. AddMaterialsToRefine draws the item's
 * atlas sprite as a quad on each material renderer and sets one pestle Material_NN flag.
 * RefineMaterials starts the pestle animation and spawns one refine effect and four slot effects.
 * ClearRefineSlots resets those flags. Every frame AlignInsideUIFrame repositions the camera from
 * the world aim points and the screen aim points.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model.Items;

public class Materials_Camera : MonoBehaviour
{
    public Animator animator;

    public Transform FX_effectCreationTarget_00;
    public Transform FX_Spawn_Point;

    // CENTER
    public Transform Slot_effectCreationTarget_00;
    public Transform Slot_Spawn_Point_00;

    // BACK
    public Transform Slot_effectCreationTarget_01;
    public Transform Slot_Spawn_Point_01;

    // LEFT
    public Transform Slot_effectCreationTarget_02; 
    public Transform Slot_Spawn_Point_02;

    // RIGHT
    public Transform Slot_effectCreationTarget_03; 
    public Transform Slot_Spawn_Point_03;


    public GameObject _refine_FX_00;
    public GameObject _refine_FX_01;
    public GameObject _refine_FX_02;

    public GameObject _slot_FX_00;


    public ANIMR_Receiver _pestle_00;


    public int testMaterialId = 3;

    /// <summary>
    /// World aim points found by name in Start. Index 0 is read as the center and index 1 as the
    /// edge.
    /// </summary>
    private List<Transform> trackPoints = new List<Transform>();

    /// <summary>
    /// Screen-space aim points supplied by the ScreenUIPoints event.
    /// </summary>
    private List<Transform> trackScreenPoints = new List<Transform>();


    public float mod = 1f;
    public float dampTime = 5f;
    private Vector3 velocity = Vector3.zero;
    private Vector3 normalOffset = Vector3.zero;

    [SerializeField]
    private MeshRenderer[] _materialRenderers;

    private int _refine_slots_activated = 0;
    private UIAtlas _materialAtlas = null;

    /// <summary>
    /// Written by AlignInsideUIFrame on every call, so the inspector shows the last computed
    /// values.
    /// </summary>
    public float scale;
    public float distance;
    public float newDistance;
    public Vector3 tempVec;


    /// <summary>
    /// Weight of the camera's extra pull-back offset. Start resets it to 1, and AlignInsideUIFrame
    /// lowers it by 0.3 per second down to 0.
    /// </summary>
    public float lerp = 1f;
    private int _cameraLayer;

    private void Shake()
    {

    }

    void Awake()
    {
        // Removing each handler before adding it leaves exactly one subscription per handler.
        // Removing a handler that was never added does nothing.
        Belvevik.Kotr.Events.Crafting.OnRefineMaterials -= RefineMaterials;
        Belvevik.Kotr.Events.Crafting.OnRefineMaterials += RefineMaterials;
        Belvevik.Kotr.Events.Crafting.OnClearMaterials -= ClearRefineSlots;
        Belvevik.Kotr.Events.Crafting.OnClearMaterials += ClearRefineSlots;
        Belvevik.Kotr.Events.Crafting.OnAddItems -= AddMaterialsToRefine;
        Belvevik.Kotr.Events.Crafting.OnAddItems += AddMaterialsToRefine;
        Belvevik.Kotr.Events.Crafting.ScreenUIPoints -= SetUIScreenAimPoints;
        Belvevik.Kotr.Events.Crafting.ScreenUIPoints += SetUIScreenAimPoints;
    }

    // Use this for initialization
    void Start ()
    {
        _cameraLayer = LayerMask.NameToLayer("3DScenes");
        if (_materialAtlas == null)
        {
            _materialAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("craftingScene/material-atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
        }

        // GameObject.Find returns null for a missing name, so the list can end up with 0, 1 or 2
        // entries. If only CamAimEdge exists, it becomes element 0.
        trackPoints = new List<Transform>(2);

        GameObject cameraAimCenter = GameObject.Find("CamAimCenter");
        GameObject cameraAimEdge = GameObject.Find("CamAimEdge");

        if (cameraAimCenter != null)
        {
            trackPoints.Add(cameraAimCenter.transform);
        }

        if (cameraAimEdge != null)
        {
            trackPoints.Add(cameraAimEdge.transform);
        }
        lerp = 1f;
        // The first alignment runs here with the full pull-back offset.
        AlignInsideUIFrame();
    }

    void OnDestroy()
    {
        Belvevik.Kotr.Events.Crafting.OnRefineMaterials -= RefineMaterials;
        Belvevik.Kotr.Events.Crafting.OnClearMaterials -= ClearRefineSlots;
        Belvevik.Kotr.Events.Crafting.OnAddItems -= AddMaterialsToRefine;
        Belvevik.Kotr.Events.Crafting.ScreenUIPoints -= SetUIScreenAimPoints;

    }

    public void SetUIScreenAimPoints(GameObject cameraAimScreenCenter, GameObject cameraAimScreenEdge) 
    {
        // A fresh list is made only when both points are given. A single point is appended to the
        // existing list, so index 0 and 1 keep their earlier values and the list can grow past
        // two.
        if (cameraAimScreenCenter != null && cameraAimScreenEdge != null)
        {
            trackScreenPoints = new List<Transform>(2);
        }

        if (cameraAimScreenCenter != null)
        {
            trackScreenPoints.Add(cameraAimScreenCenter.transform);
        }

        if (cameraAimScreenEdge != null)
        {
            trackScreenPoints.Add(cameraAimScreenEdge.transform);
        }
    }


    /// <summary>
    /// Same wait-then-relayer pattern as in the forge scripts: it waits until the object is active,
    /// waits one more frame, then sets the layer on the whole subtree.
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


    public void RefineMaterials()
    {
        _pestle_00.animator.SetBool("Refine_Materials", true);

        GameObject _FX = (GameObject)Instantiate(_refine_FX_00, FX_Spawn_Point.position, FX_Spawn_Point.rotation);
        _FX.transform.parent = FX_effectCreationTarget_00;
        _FX.layer = _cameraLayer;
        StartCoroutine(SetLayerRecursively(_FX, this.gameObject.layer));

        // All four slots get the same _slot_FX_00 prefab, whatever _refine_slots_activated holds.
        GameObject _FX_slot_00 = (GameObject)Instantiate(_slot_FX_00, Slot_Spawn_Point_00.position, Slot_Spawn_Point_00.rotation);
        _FX_slot_00.transform.parent = Slot_effectCreationTarget_00;
        _FX_slot_00.layer = _cameraLayer;
        StartCoroutine(SetLayerRecursively(_FX_slot_00, this.gameObject.layer));

        GameObject _FX_slot_01 = (GameObject)Instantiate(_slot_FX_00, Slot_Spawn_Point_01.position, Slot_Spawn_Point_01.rotation);
        _FX_slot_01.transform.parent = Slot_effectCreationTarget_01;
        _FX_slot_01.layer = _cameraLayer;
        StartCoroutine(SetLayerRecursively(_FX_slot_01, this.gameObject.layer));

        GameObject _FX_slot_02 = (GameObject)Instantiate(_slot_FX_00, Slot_Spawn_Point_02.position, Slot_Spawn_Point_02.rotation);
        _FX_slot_02.transform.parent = Slot_effectCreationTarget_02;
        _FX_slot_02.layer = _cameraLayer;
        StartCoroutine(SetLayerRecursively(_FX_slot_02, this.gameObject.layer));

        GameObject _FX_slot_03 = (GameObject)Instantiate(_slot_FX_00, Slot_Spawn_Point_03.position, Slot_Spawn_Point_03.rotation);
        _FX_slot_03.transform.parent = Slot_effectCreationTarget_03;
        _FX_slot_03.layer = _cameraLayer;
        StartCoroutine(SetLayerRecursively(_FX_slot_03, this.gameObject.layer)); 
    }


    /// <summary>
    /// ClearRefineSlots runs first, so at most one Material_NN flag is on afterwards. A number of 0
    /// or less only clears and stores that number. An item whose type has no sprite returns early,
    /// leaving the count at 0.
    /// </summary>
    public void AddMaterialsToRefine(int number, ItemInfo itemInfo)
    {
        int id = itemInfo.ItemId;


        ClearRefineSlots();

        if (number > 0)
        {
            UIAtlas.Sprite sprite = null;
            // Sprite names are built from the item: a MATERIAL with ItemId 12 gives
            // crafting_material_12, and a CRAFTING_STONE at Level 2 gives crafting_stone_1_2.
            if (itemInfo.Type == ItemType.MATERIAL)
            {
                sprite = _materialAtlas.GetSprite("crafting_material_" + id);
            }
            else if (itemInfo.Type == ItemType.CRAFTING_STONE)
            {
                sprite = _materialAtlas.GetSprite("crafting_stone_1_" + itemInfo.Level);
            }

            if (sprite == null)
                return;


            Rect textureCoordinates = _materialAtlas.coordinates == UIAtlas.Coordinates.TexCoords ?
                sprite.inner :
                NGUIMath.ConvertToTexCoords(sprite.inner, _materialAtlas.texture.width, _materialAtlas.texture.height);



            for (int i = 0; i < _materialRenderers.Length; ++i)
            {
                // Reading renderer.material gives each renderer its own material instance. The
                // atlas texture and its _AlphaTex are copied onto that instance.
                _materialRenderers[i].material.mainTexture = _materialAtlas.spriteMaterial.mainTexture;
                _materialRenderers[i].material.SetTexture("_AlphaTex", _materialAtlas.spriteMaterial.GetTexture("_AlphaTex"));


                DigitBaseTile.CachedSpriteData cachedSpriteData = new DigitBaseTile.CachedSpriteData();
                cachedSpriteData.FillData(_materialAtlas.GetSprite(sprite.name), _materialAtlas, true);
                // Scales the sprite's vertices by 0.0013 before they are written into the mesh.
                cachedSpriteData.ScaleVerts(0.0013f);

                _materialRenderers[i].gameObject.GetComponent<MeshFilter>().mesh.vertices = cachedSpriteData.vertices;
                _materialRenderers[i].gameObject.GetComponent<MeshFilter>().mesh.uv = cachedSpriteData.uvs;
                // These six indices make two triangles over four vertices, so the quad needs
                // FillData to produce exactly four vertices in this order.
                _materialRenderers[i].gameObject.GetComponent<MeshFilter>().mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
                // Turns each quad to face this camera, with world up as up.
                _materialRenderers[i].transform.LookAt(this.transform, Vector3.up);

            }


        

            // D2 zero-pads the index: number 1 sets Material_00 and number 4 sets Material_03. A
            // number above 4 names a flag that ClearRefineSlots does not reset.
            _pestle_00.animator.SetBool(string.Format("Material_{0:D2}", (number - 1)), true);
        }

        _refine_slots_activated = number;
    }


    public void ClearRefineSlots()
    {
        _pestle_00.animator.SetBool("Refine_Materials", false);

        _pestle_00.animator.SetBool("Material_00", false);
        _pestle_00.animator.SetBool("Material_01", false);
        _pestle_00.animator.SetBool("Material_02", false);
        _pestle_00.animator.SetBool("Material_03", false);

        _refine_slots_activated = 0;
    }



    /// <summary>
    /// Only runs once both lists have entries, a camera is attached and at least one UI overlay is
    /// open. Later steps read index 1 of both lists, so each list needs two entries.
    /// </summary>
    private void AlignInsideUIFrame()
    {

        if (trackPoints.Count == 0 || trackScreenPoints.Count == 0) { return; }

        if (this.camera == null || trackPoints[0] == null || ClientSingleton.Instance.UIStateManager.GetUIOverlayCount() == 0) { return; }
            
        Camera myCamera = this.camera; 
        Camera uiCamera = null; // find the orthographic camera
        // Takes the first orthographic camera in Camera.allCameras as the UI camera. If there is
        // none, uiCamera stays null.
        foreach (Camera c in Camera.allCameras)
        {
            if (c.orthographic)
            {
                uiCamera = c;
                break;
            }
        }

        // Viewport coordinates run from 0 to 1 across the UI camera's view.
        Vector3 topLeftUIPos = uiCamera.WorldToViewportPoint(trackScreenPoints[0].position);

            Vector3 bottomRightUIPos = uiCamera.WorldToViewportPoint(trackScreenPoints[1].position);


        // The z of a viewport point is the depth along the camera's forward axis, in world units.
        distance = myCamera.WorldToViewportPoint(trackPoints[0].position).z; // Z distance of nodeA/B from camera
        
        // Make the center of the mesh align with the center of screen.
        Vector3 deltaPosFromMeshToMyCam = trackPoints[0].position - myCamera.ViewportToWorldPoint(new Vector3(topLeftUIPos.x, topLeftUIPos.y, distance)); 

        // The target point and the back-projected point sit at the same depth, so this shift lies
        // across the view. It places the world center under screen marker 0 without changing
        // distance.
        myCamera.transform.position += deltaPosFromMeshToMyCam;

        // Get around the issue that the camera has an odd aspect ratio.
        float height = 2.0f * distance * Mathf.Tan(myCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float width = height * camera.aspect;
        Vector3 point1 = new Vector3(topLeftUIPos.x, topLeftUIPos.y, distance);
        Vector3 point2 = new Vector3(bottomRightUIPos.x, bottomRightUIPos.y, distance);
        
        Vector3 screenPoint1 = myCamera.ViewportToWorldPoint(point1);
        Vector3 screenPoint2 = myCamera.ViewportToWorldPoint(point2);
        
        float screenWidth = Vector3.Distance(screenPoint1, screenPoint2);
        // scale compares the world span of the mesh to the world span between the two screen
        // markers at the current depth. For example, a mesh width of 1 against a screen width of
        // 0.5 gives a scale of 2.
        float meshWidth = Vector3.Distance(trackPoints[0].position, trackPoints[1].position);

        this.scale = meshWidth / screenWidth;

        // Since height × 0.5 / tan(fov/2) equals distance, this reduces to scale × distance. A
        // scale of 2 at distance 2 gives 4, so the camera backs off 2 units and the mesh halves on
        // screen to fit between the markers.
        newDistance = this.scale * height * 0.5f / Mathf.Tan(myCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        myCamera.transform.position -= myCamera.transform.forward * (newDistance - distance); // This will change object's post _and_ the screen center.
       
        // At lerp 1 the camera sits a further 1.5 units back and 0.5 up. SmoothStep eases both
        // offsets to zero as lerp falls.
        myCamera.transform.position += myCamera.transform.forward * -1.5f * Mathf.SmoothStep(0f, 1f, lerp);
        myCamera.transform.position += myCamera.transform.up * 0.5f * Mathf.SmoothStep(0f, 1f, lerp); // adjust for where we want materials.
        // At 0.3 per second, lerp goes from 1 to 0 in about 3.3 seconds. Clamp01 then holds it at
        // 0.
        lerp = Mathf.Clamp01(lerp - (Time.deltaTime * 0.3f));
    }

    // Update is called once per frame
    void Update ()
    {


        AlignInsideUIFrame();
    }
}
