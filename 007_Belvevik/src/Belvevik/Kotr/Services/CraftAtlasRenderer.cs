/*
 * Draws crafting icons one at a time into 64×64 cells of a single 512×512 RenderTexture, which is
 * handed to SigilRenderUIAtlas and DisplayTextureOverlay. RenderConfigToSlot drives each draw. It
 * builds the texture and atlas on first use, then runs ApplyConfig twice around the glowMode flag:
 * a GlowCamera pass first, then a main-camera pass into the slot's pixel rect. It ends by
 * discarding the loaded item prefab and the background meshes. ApplyConfig switches the child
 * MeshFilters on or off and rebuilds their quads, so its result depends on glowMode, _loadedMesh
 * and the cached meshes array. The texture is re-created when a one-second poll finds it lost, and
 * on screen size change, scene load and app resume.
 */
using Belvevik.Kotr.Crafting;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using UnityEngine;

namespace Belvevik.Kotr.Services {
public class CraftAtlasRenderer : MonoBehaviour
{
  private const int _RenderTargetDepth = 16;
  /// <summary>
  /// Zero padding is passed for all three padding arguments of InitCraft.
  /// </summary>
  private const int _ImagePaddingInAtlas = 0;
  /// <summary>
  /// With the 512-pixel target, 64-pixel cells give an 8×8 grid.
  /// </summary>
  private const int _ImageSizeX = 64;
  private const int _ImageSizeY = 64;

  [SerializeField] private SigilRenderUIAtlas _uiAtlasComponent = null;
  
  private RenderTexture _renderTexture = null;
  private Camera _cam = null;

  /// <summary>
  /// Pixel rect the main camera draws into. It starts as the bottom-left 64×64 cell and is replaced
  /// for each slot by SetTargetRenderSlot.
  /// </summary>
  private Rect _RenderToRect = new Rect(0, 0, _ImageSizeX, _ImageSizeY);
  private UIAtlas MaterialAtlas;
  public MeshFilter ClearSprite;
  public MeshFilter BaseSprite;
  public MeshFilter BaseSpriteGray;
  public MeshFilter GlowSprite;
  public MeshFilter ShadowSprite;
  public MeshFilter BG1;
  public MeshFilter BG2;
  public MeshFilter BG3;
  public MeshFilter ItemUpResSprite;
  public MeshFilter ItemUpResSpriteGray;
  public MeshFilter MaterialBGPip;
  public Camera     GlowCamera;
  /// <summary>
  /// Set only during the first ApplyConfig/RenderGlow pass of RenderConfigToSlot. While it is set,
  /// ApplyConfig hides every background, shadow, up-res and pip layer and shows the loaded item
  /// prefab, which is hidden otherwise.
  /// </summary>
  bool glowMode = false;
  public float mod = 0.5f;
  /// <summary>
  /// Scales the glow quad's half-size (32 × blurSize), so 1 gives a 64-unit quad, the same as the
  /// cell size.
  /// </summary>
  public float blurSize = 1f;
  
  /// <summary>
  /// Fetched lazily from MaterialAtlas on the first ApplyConfig.
  /// </summary>
  CraftMaterialColorSettings colorSettings;
  /// <summary>
  /// Built on the first ApplyConfig as BG3, BG2, BG1 and paired by index with spriteNames. BG3
  /// draws item_bg_glow, BG2 item_bg_burst and BG1 item_bg_sparks.
  /// </summary>
  MeshFilter[] meshes;
  string[] spriteNames = new string[] {"item_bg_glow", "item_bg_burst", "item_bg_sparks"};

  /// <summary>
  /// Instance of the item prefab for the current ITEM config. ApplyConfig loads one only while this
  /// is null, so CleanUpMeshesIfNeeded must clear it between draws or the next item would reuse the
  /// previous prefab.
  /// </summary>
  GameObject _loadedMesh;
  private int _RenderTargetSizeX
  {
    get { return 512; }
  }

  private int _RenderTargetSizeY
  {
    get { return _RenderTargetSizeX; }
  }

  private int _ImageRowCountX
  {
    // 512 / 64 = 8 cells per row; the Y count works out the same.
    get { return _RenderTargetSizeX / _ImageSizeX; }
  }

  private int _ImageRowCountY
  {
    get { return _RenderTargetSizeY / _ImageSizeY; }
  }

  public int MaxImageCount
  {
    // 8 × 8 = 64 cells, less 4, gives 60 slots.
    get { return _ImageRowCountX * _ImageRowCountY - 4; }
    private set { }
  }

  public bool Ready
  {
    // False both before the first creation and after the GPU data has been lost.
    get { return _renderTexture != null && _renderTexture.IsCreated(); }
  }

  /// <summary>
  /// Does everything on the first call. Later calls do nothing unless the texture object exists but
  /// has lost its data, in which case it is re-created. RenderConfigToSlot calls this before every
  /// draw.
  /// </summary>
  private void CreateRenderTargetIfRequired()
  {
    if (_renderTexture == null) {
      // The material atlas is loaded once and shared with CraftItemManager. ApplyConfig's sprite
      // lookups and colorSettings depend on it, so this must run before ApplyConfig.
      if (MaterialAtlas == null) {
        MaterialAtlas = ((GameObject)ClientSingleton.Instance.AssetBundleManager.LoadAsset ("craftingScene/material-atlas", typeof(UIAtlas))).GetComponent<UIAtlas>();
        ClientSingleton.Instance.CraftItemManager.MaterialAtlas = MaterialAtlas;
      }
      _renderTexture = new RenderTexture(_RenderTargetSizeX, _RenderTargetSizeY, _RenderTargetDepth, RenderTextureFormat.ARGB32);
      _renderTexture.filterMode = FilterMode.Bilinear;
      _renderTexture.Create();
      _renderTexture.name = "Crafting Render Texture";
      // The texture survives scene loads; OnSceneChange refills this same object instead of
      // building a new one.
      DontDestroyOnLoad(_renderTexture);

      //Init the uiatlasrenderer so that it can load and swap out textures
      _cam = GetComponent<Camera>();
      _cam.targetTexture = _renderTexture;
      // The camera only ever draws into the render texture, and pixelRect confines each draw to
      // one cell.
      _cam.pixelRect = _RenderToRect;
      _cam.transparencySortMode = TransparencySortMode.Orthographic;
      _uiAtlasComponent.InitCraft(_renderTexture, _ImageSizeX, _ImageSizeY, _ImageRowCountX, _ImageRowCountY, _ImagePaddingInAtlas, _ImagePaddingInAtlas, _ImagePaddingInAtlas, "Unlit/Transparent MaxAlpha Colored");

      DisplayTextureOverlay craftingOverlay = GetComponent<DisplayTextureOverlay>();
      craftingOverlay.Image = _renderTexture;

      // The whole texture is wiped once before any icon is drawn.
      ClearRenderTarget();
      _cam.aspect = 1;
      // Higher orders draw on top: backgrounds 2600, shadow 2601, glow and clear 2602, base
      // sprites 2603, the loaded item mesh 2604 (set in ApplyConfig), up-res sprites 2605 and pip
      // 2606.
      ClearSprite.renderer.sortingOrder = 2602;
      BG3.renderer.sortingOrder = 2600;
      BG2.renderer.sortingOrder = 2600;
      BG1.renderer.sortingOrder = 2600;
      GlowSprite.renderer.sortingOrder = 2602;
      ShadowSprite.renderer.sortingOrder = 2601;
      BaseSprite.renderer.sortingOrder = 2603;
      BaseSpriteGray.renderer.sortingOrder = 2603;
      ItemUpResSprite.renderer.sortingOrder = 2605;
      ItemUpResSpriteGray.renderer.sortingOrder = 2605;
      MaterialBGPip.renderer.sortingOrder = 2606;
      

      // Listen for resolution/orientation changes so we can recreate the renderer if necessary
      Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= OnScreenResolutionChange;
      // Removing each handler before adding it keeps it subscribed only once.
      Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate += OnScreenResolutionChange;
      Belvevik.Kotr.Events.App.OnSceneLoadedDelegate -= OnSceneChange;
      Belvevik.Kotr.Events.App.OnSceneLoadedDelegate += OnSceneChange;

      // Polls for a lost texture every second, starting immediately. This starts only with the
      // first creation, because later calls never reach this branch.
      InvokeRepeating("CheckRenderTextureStatus", 0.0f, 1.0f);
    }
    else if (!_renderTexture.IsCreated()) {
      // The object exists but its GPU data is gone.
      RecreateRenderTexture();
    }
  }

  void CheckRenderTextureStatus()
  {
    // The warning is logged before the texture is rebuilt.
    if (_renderTexture != null && !_renderTexture.IsCreated()) {
      Lumberjack.Logger.LogUi(Lumberjack.LogLevel.WARN, "CraftAtlasRenderer::CheckRenderTextureStatus() Lost RenderTexture");
      RecreateRenderTexture();
    }
  }

  /// <summary>
  /// Hides the first child, widens the viewport to the whole target and renders once, then shows
  /// the child again. The camera is left disabled so it draws only on explicit Render calls.
  /// SetTargetRenderSlot replaces the full-target rect before the next icon is drawn.
  /// </summary>
  private void ClearRenderTarget()
  {
    transform.GetChild(0).gameObject.SetActive(false);
    if (_cam != null) {
      _cam.rect = Rect.MinMaxRect(0, 0, 1.0f, 1.0f);
      _cam.enabled = true;
      _cam.Render();
      _cam.enabled = false;
    }
    if (_renderTexture != null) {
      _renderTexture.filterMode = FilterMode.Bilinear;
    }
    transform.GetChild(0).gameObject.SetActive(true);
  }

  private void OnScreenResolutionChange(ScreenInfo oldScreenInfo, ScreenInfo newScreenInfo)
  {
    RecreateRenderTexture();
  }

  private void OnSceneChange(string sceneName)
  {
    RecreateRenderTexture();
  }

  private void OnApplicationPause(bool paused)
  {
    // Runs on both pause and resume, and the texture is released either way. Only a resume with an
    // existing texture rebuilds it.
    if (_renderTexture != null && _renderTexture.IsCreated()) {
      _renderTexture.Release();
    }
    // If we just got paused - we can stop this process here, as the device clearly does not care about our current status
    if (paused || _renderTexture == null) {
      return;
    }
    // and re-create our texture if we're back awake
    RecreateRenderTexture();
  }
	
  /// <summary>
  /// Re-Creates the Crafting RenderTexutre
  /// Unity seems to loose track of it from time to time...
  /// Call this when you notice icons dissapearing
  /// </summary>
  private void RecreateRenderTexture()
  {
    // Every caller reaches this only once _renderTexture exists: the event handlers are subscribed
    // after creation, and the other callers check for null first.
    if (_cam != null) {
      _cam.aspect = 1;
    }
		
    // Re-Create the RenderTexture
    _renderTexture.Create();
    // Re-creation leaves no usable icon data, so the texture is cleared first. The recreate event
    // is raised only after the clear.
    ClearRenderTarget();
    _renderTexture.filterMode = FilterMode.Bilinear;
    Belvevik.Kotr.Events.CraftItemManager.TriggerOnRenderTextureRecreate();
    Lumberjack.Logger.LogUi(Lumberjack.LogLevel.WARN, "CraftAtlasRenderer::RecreateRenderTexture() Recreated RenderTexture");
  }

  /// <summary>
  /// Returns sigil atlas component
  /// </summary>
  public SigilRenderUIAtlas GetUIAtlasComponent()
  {
    return _uiAtlasComponent;
  }

  /// <summary>
  /// Order matters. The first ApplyConfig runs with glowMode set, so GlowCamera sees only the item
  /// prefab or base sprite. The second restores the full layer set before the main camera draws
  /// into the slot. A null config hides every layer and uses the normal-sized slot.
  /// </summary>
  public void RenderConfigToSlot(CraftItemConfig config, int slot) {
    CreateRenderTargetIfRequired();
    glowMode = true;
    ApplyConfig(config);
    RenderGlow();
    glowMode = false;
    ApplyConfig(config);
    SetTargetRenderSlot(slot, (config == null) ? false : config.hiRes);
    RenderOneFrame();
    // GlowCamera must have a target texture. It is released and re-created after every draw.
    GlowCamera.targetTexture.Release();
    GlowCamera.targetTexture.Create();
    // Clears _loadedMesh so the next config loads its own prefab.
    CleanUpMeshesIfNeeded();
    
  }

  void SetTargetRenderSlot(int i, bool large) {
    // The slot key is the index as a string, or "hiRes" for large icons. The atlas rect's y is
    // flipped within the 512-pixel target: y=0, height=64 becomes 512 − 0 − 64 = 448.
    _RenderToRect = large ? _uiAtlasComponent.GetPixelRectForSlot("hiRes") : _uiAtlasComponent.GetPixelRectForSlot(i.ToString());
    _RenderToRect = new Rect(_RenderToRect.x, _RenderTargetSizeY - _RenderToRect.y - _RenderToRect.height, _RenderToRect.width, _RenderToRect.height);
    _cam.pixelRect = _RenderToRect;
  }

  void CleanUpMeshesIfNeeded() {
    // The prefab instance is deactivated, then destroyed at once. The background meshes are
    // destroyed too, but the filters and the meshes array are kept for reuse.
    if (_loadedMesh != null) {
      _loadedMesh.SetActive(false);
      NGUITools.DestroyImmediate(_loadedMesh);
      _loadedMesh = null;
    }
    if (meshes != null) {
      for (int i = 0; i < meshes.Length; i++) {
        if (meshes[i].sharedMesh != null) {
          NGUITools.Destroy(meshes[i].sharedMesh);
        }
        if (meshes[i].mesh != null) {
          NGUITools.Destroy(meshes[i].mesh);
        }
      }
    }
    

  }

  void RenderOneFrame() {
    // The camera is enabled only for this one Render call.
    _cam.enabled = true;
    _cam.Render();
    _cam.enabled = false;
    if (_renderTexture != null) {
      _renderTexture.filterMode = FilterMode.Bilinear;
    }

  }

  void RenderGlow() {
    // The glow camera's object is active only for its single render.
    GlowCamera.gameObject.SetActive(true);
    GlowCamera.Render();
    GlowCamera.gameObject.SetActive(false);
  }

  
  /// <summary>
  /// Sets which child layers are visible and rebuilds their meshes for config. It is called twice
  /// per draw, with glowMode choosing the set. MaterialAtlas must already be loaded;
  /// RenderConfigToSlot ensures this.
  /// </summary>
  void ApplyConfig(CraftItemConfig config) {
    if (config != null && config.item != null && config.item.Type == ItemType.ITEM) {
      
      if (_loadedMesh == null) {
        // The manifest maps the item id to a prefab path. The prefab is instantiated under the
        // base sprite's parent and then reparented to this object. Order 2604 puts it between the
        // base sprites and the up-res sprites.
        GameObject asset = ClientSingleton.Instance.AssetBundleManager.LoadAsset(ClientSingleton.Instance.CraftingManifestManager.GetAssetPathForItemId (config.item.ItemId), typeof(UIAtlas)) as GameObject;
        if (asset != null) {
          _loadedMesh = Shared.Utility.Utilities.InstantiatePrefab(asset, BaseSprite.transform.parent.gameObject, true).gameObject;
          _loadedMesh.transform.parent = transform;
          ItemPlacementHelper helper = _loadedMesh.GetComponent<ItemPlacementHelper>();
          helper.SetAndApplyState(ItemPlacementHelper.State.icon);
          _loadedMesh.GetComponentInChildren<MeshRenderer>().renderer.sortingOrder = 2604;
          
        }
      }
      if (_loadedMesh != null) {
        // The prefab is visible only in the glow pass.
        _loadedMesh.SetActive(glowMode);
      }
      // ITEM configs draw the prefab instead of the base sprites.
      BaseSprite.gameObject.SetActive(false);
      BaseSpriteGray.gameObject.SetActive(false);
    } else {
      // A null config hides both base sprites; otherwise grayScale picks one.
      BaseSprite.gameObject.SetActive(config != null && !config.grayScale);
      BaseSpriteGray.gameObject.SetActive(config != null && config.grayScale);
    }
    // These backgrounds draw only in the normal pass when the config allows them. The type
    // branches below may switch the shadow and glow again.
    GlowSprite.gameObject.SetActive(!glowMode && config != null && !config.noBG);
    ShadowSprite.gameObject.SetActive(!glowMode && config != null && !config.noBG);
    BG1.gameObject.SetActive(!glowMode && config != null && !config.noBG);
    BG2.gameObject.SetActive(!glowMode && config != null && !config.noBG);
    BG3.gameObject.SetActive(!glowMode && config != null && !config.noBG);

    // The up-res pair appears only for ITEM configs, chosen by grayScale.
    ItemUpResSprite.gameObject.SetActive(!glowMode && config != null && config.item != null && !config.grayScale && config.item.Type == ItemType.ITEM);
    ItemUpResSpriteGray.gameObject.SetActive(!glowMode && config != null && config.item != null && config.grayScale && config.item.Type == ItemType.ITEM);

    MaterialBGPip.gameObject.SetActive(!glowMode && config != null && config.item != null && config.hasPip);
    
    if (colorSettings == null) {
      colorSettings = MaterialAtlas.GetComponent<CraftMaterialColorSettings>();
    }
    // First call only: builds the array and destroys any meshes the filters already had.
    if (meshes == null) {
      meshes = new MeshFilter[] {BG3, BG2, BG1};
      for (int i = 0; i < spriteNames.Length; i++) { 
        if (meshes[i].sharedMesh != null) {
          NGUITools.Destroy(meshes[i].sharedMesh);
        }
        if (meshes[i].mesh != null) {
          NGUITools.Destroy(meshes[i].mesh);
        }
      }
    }
    

    if (config != null && config.item != null) {

      // Level is 1-based, so Level 1 gives level 0. CraftStoneSettings[level] needs Level ≥ 1 and
      // within the array.
      int level = config.item.Level - 1;
      int itemId = config.item.ItemId;
      // These defaults stay in use for ITEM configs without a loaded prefab.
      Color32 modColor = Color.black;
      Color color = Color.white;
      if (config.item.Type == ItemType.CRAFTING_STONE) {
        CraftMaterialColorSettings.MaterialSetting s = colorSettings.CraftStoneSettings[level];
        modColor = s.bgColor;
        color = s.glowColor;
        
        DigitBaseTile.CachedSpriteData sd = new DigitBaseTile.CachedSpriteData();
        sd.FillData(MaterialAtlas.GetSprite ("material_slot_pip"), MaterialAtlas, false);
        MaterialBGPip.mesh.vertices = sd.vertices;
        MaterialBGPip.mesh.uv = sd.uvs;
        MaterialBGPip.mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };

        DigitBaseTile.CachedSpriteData sdd = new DigitBaseTile.CachedSpriteData();
        // The sprite name uses the 1-based Level: Level 3 gives "crafting_stone_1_3".
        sdd.FillData(MaterialAtlas.GetSprite ("crafting_stone_1_" + (level + 1)), MaterialAtlas, false);
        BaseSprite.mesh.vertices = sdd.vertices;
        BaseSprite.mesh.uv = sdd.uvs;
        BaseSprite.mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
        // The gray filter shares the same mesh object, so both show the same stone.
        BaseSpriteGray.mesh = BaseSprite.mesh;
        // Stones never show the shadow; the glow shows unless noBG.
        ShadowSprite.gameObject.SetActive(false);
        GlowSprite.gameObject.SetActive(!config.noBG);
        
        if (!glowMode) {
          for (int i = 0; i < spriteNames.Length; i++) { 
            string spriteName = spriteNames[i];
            DigitBaseTile.CachedSpriteData sprite = new DigitBaseTile.CachedSpriteData();
            sprite.FillData(MaterialAtlas.GetSprite (spriteName), MaterialAtlas, false);
            
            float alpha = 255;
            // Index 0 (BG3) is the default case: alpha uses level over 0–7 to 200–255, and scale 1
            // to 1.2 over 0–8. Index 1 uses levels 1–5 to 0–128; index 2 uses 5–8 to 0–255.
            switch (i) {
              default:
              alpha = Shared.Utility.Utilities.LinearMap(level, 0, 7, 200, 255);
              sprite.ScaleVerts(Shared.Utility.Utilities.LinearMap(level, 0, 8, 1f, 1.2f));
              break;
              case 1:
              alpha = Shared.Utility.Utilities.LinearMap(level, 1, 5, 0, 128);
              break;
              case 2:
              alpha = Shared.Utility.Utilities.LinearMap(level, 5, 8, 0, 255);
              break;
            }
            // All three layers share modColor's RGB; only the alpha differs.
            modColor.a = (byte)alpha;
            if (meshes[i].mesh != null) {
              NGUITools.Destroy(meshes[i].mesh);
            }
            // Each old mesh is destroyed before replacement. The quad's triangles 0-1-2 and 2-1-3
            // cover both halves, each vertex tinted with modColor.
            meshes[i].mesh = new Mesh();
            meshes[i].mesh.vertices = sprite.vertices;
            meshes[i].mesh.uv = sprite.uvs;
            meshes[i].mesh.colors32 = new Color32[] {modColor, modColor, modColor, modColor};
            meshes[i].mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
          }
        }
      } else if (config.item.Type == ItemType.MATERIAL) {
        // Rarity 0 or below clamps to index 0.
        CraftMaterialColorSettings.MaterialSetting s  = colorSettings.MaterialSettings[Mathf.Max(config.item.Rarity - 1, 0)];
        modColor = s.bgColor;
        color = s.glowColor;
        DigitBaseTile.CachedSpriteData sd = new DigitBaseTile.CachedSpriteData();
        sd.FillData(MaterialAtlas.GetSprite ("material_slot_pip"), MaterialAtlas, false);
        MaterialBGPip.mesh.vertices = sd.vertices;
        MaterialBGPip.mesh.uv = sd.uvs;
        MaterialBGPip.mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
        
        DigitBaseTile.CachedSpriteData sdd = new DigitBaseTile.CachedSpriteData();
        sdd.FillData(MaterialAtlas.GetSprite (config.materialSpriteName), MaterialAtlas, false);
        // Levels 0–5 grow the material sprite from 0.65 to full scale.
        sdd.ScaleVerts(Shared.Utility.Utilities.LinearMap(level, 0, 5, 0.65f, 1f));
        BaseSprite.mesh.vertices = sdd.vertices;
        BaseSprite.mesh.uv = sdd.uvs;
        BaseSprite.mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
        BaseSpriteGray.mesh = BaseSprite.mesh;
        // Level 1–2 (level 0–1) show the shadow; higher levels show the glow.
        ShadowSprite.gameObject.SetActive(level < 2 && !config.noBG);
        GlowSprite.gameObject.SetActive(level >= 2 && !config.noBG);
        
        if (!glowMode) {
          for (int i = 0; i < spriteNames.Length; i++) { 
            string spriteName = spriteNames[i];
            DigitBaseTile.CachedSpriteData sprite = new DigitBaseTile.CachedSpriteData();
            sprite.FillData(MaterialAtlas.GetSprite (spriteName), MaterialAtlas, false);
            float alpha = 255;
            switch (i) {
              default:
              // Same arguments as the ITEM branch: full alpha is reached by level 1, and index 2
              // appears from level 3.
              alpha = Shared.Utility.Utilities.LinearMap(level, 0, 1, 128, 255);
              sprite.ScaleVerts(Shared.Utility.Utilities.LinearMap(level, 0, 5, 1f, 1.2f));
              break;
              case 1:
              alpha = Shared.Utility.Utilities.LinearMap(level, 1, 5, 0, 128);
              break;
              case 2:
              alpha = Shared.Utility.Utilities.LinearMap(level, 3, 5, 0, 255);
              break;
            }
            modColor.a = (byte)alpha;
            if (meshes[i].mesh != null) {
              NGUITools.Destroy(meshes[i].mesh);
            }
            meshes[i].mesh = new Mesh();
            meshes[i].mesh.vertices = sprite.vertices;
            meshes[i].mesh.uv = sprite.uvs;
            meshes[i].mesh.colors32 = new Color32[] {modColor, modColor, modColor, modColor};
            meshes[i].mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
          }
        }
      } else if (config.item.Type == ItemType.ITEM) {
        // Colors come from the prefab's helper; without a prefab the black/white defaults remain.
        if (_loadedMesh) {
          ItemPlacementHelper helper = _loadedMesh.GetComponent<ItemPlacementHelper>();
          modColor = helper.BgColor;
          color = helper.GlowColor;

        }
        
        ShadowSprite.gameObject.SetActive(level < 2 && !config.noBG);
        GlowSprite.gameObject.SetActive(level >= 2 && !config.noBG);
        
        if (!glowMode) {
          for (int i = 0; i < spriteNames.Length; i++) { 
            string spriteName = spriteNames[i];
            DigitBaseTile.CachedSpriteData sprite = new DigitBaseTile.CachedSpriteData();
            sprite.FillData(MaterialAtlas.GetSprite (spriteName), MaterialAtlas, false);
            float alpha = 255;
            switch (i) {
              default:
              alpha = Shared.Utility.Utilities.LinearMap(level, 0, 1, 128, 255);
              sprite.ScaleVerts(Shared.Utility.Utilities.LinearMap(level, 0, 5, 1f, 1.2f));
              break;
              case 1:
              alpha = Shared.Utility.Utilities.LinearMap(level, 1, 5, 0, 128);
              break;
              case 2:
              alpha = Shared.Utility.Utilities.LinearMap(level, 3, 5, 0, 255);
              break;
            }
            modColor.a = (byte)alpha;
            if (meshes[i].mesh != null) {
              NGUITools.Destroy(meshes[i].mesh);
            }
            meshes[i].mesh = new Mesh();
            meshes[i].mesh.vertices = sprite.vertices;
            meshes[i].mesh.uv = sprite.uvs;
            meshes[i].mesh.colors32 = new Color32[] {modColor, modColor, modColor, modColor};
            meshes[i].mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
          }
          
        }
      }
      // Takes the background RGB with zero alpha; noBG forces transparent black.
      _cam.backgroundColor = new Color32(modColor.r, modColor.g, modColor.b, 0);
      if (config != null && config.noBG) {
        _cam.backgroundColor = new Color32(0, 0, 0, 0);
      }
      if (!glowMode) {

        Vector3[] vertices = new Vector3[4];
        
        Vector2[] UVs = new Vector2[4];
        // Glow quad half-size is 32 × blurSize, centred on the origin, with UVs matching each
        // corner.
        float baseMod = 32 * blurSize;
        vertices[0] = new Vector3(baseMod, baseMod, 0.0f);
        vertices[1] = new Vector3(baseMod, -baseMod, 0.0f);
        vertices[2] = new Vector3(-baseMod, baseMod, 0.0f);
        vertices[3] = new Vector3(-baseMod, -baseMod, 0.0f);
        UVs[0] = new Vector2(1.0f, 1.0f);
        UVs[1] = new Vector2(1.0f, 0.0f);
        UVs[2] = new Vector2(0.0f, 1.0f);
        UVs[3] = new Vector2(0.0f, 0.0f);
        if (GlowSprite.mesh != null) {
          NGUITools.Destroy(GlowSprite.mesh);
        }
        GlowSprite.mesh = new Mesh();
        GlowSprite.mesh.vertices = vertices;
        GlowSprite.mesh.uv = UVs;
        
        // Turns 0–1 glow channels into bytes. A channel of 1.0 with a modifier of 255 gives 255.
        // Stones map to 20–120, so they stay dimmer. Types other than these three keep 255.
        int colorModifier = 255;
        if (config.item.Type == ItemType.MATERIAL) 
        {
          colorModifier = Shared.Utility.Utilities.LinearMap(level, 1, 4, 0, 255);
        } else if (config.item.Type == ItemType.CRAFTING_STONE) {
          colorModifier = Shared.Utility.Utilities.LinearMap(level, 0, 8, 20, 120);
        } else if (config.item.Type == ItemType.ITEM) {
          colorModifier = Shared.Utility.Utilities.LinearMap(level, 1, 4, 0, 255);
        }
        color = new Color32((byte)(colorModifier * color.r), (byte)(colorModifier * color.g), (byte)(colorModifier * color.b), 255);
        GlowSprite.renderer.material.color = color;
        GlowSprite.mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
        // The shadow quad keeps a fixed half-size of 32, whatever blurSize is, and is tinted
        // black.
        baseMod = 32;
        vertices[0] = new Vector3(baseMod, baseMod, 0.0f);
        vertices[1] = new Vector3(baseMod, -baseMod, 0.0f);
        vertices[2] = new Vector3(-baseMod, baseMod, 0.0f);
        vertices[3] = new Vector3(-baseMod, -baseMod, 0.0f);
        if (ShadowSprite.mesh != null) {
          NGUITools.Destroy(ShadowSprite.mesh);
        }
        ShadowSprite.mesh = new Mesh();
        ShadowSprite.mesh.vertices = vertices;
        ShadowSprite.mesh.uv = UVs;
        ShadowSprite.mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
        ShadowSprite.renderer.material.color = Color.black;
        if (ItemUpResSprite.mesh != null) {
          NGUITools.Destroy(ItemUpResSprite.mesh);
        }
        if (ItemUpResSpriteGray.mesh != null) {
          NGUITools.Destroy(ItemUpResSpriteGray.mesh);
        }
        // Both up-res filters share the shadow's quad mesh object.
        ItemUpResSprite.mesh = ShadowSprite.mesh;
        ItemUpResSpriteGray.mesh = ItemUpResSprite.mesh;

      } else {
        // The glow pass clears to transparent black.
        _cam.backgroundColor = new Color(0,0,0,0);
      }
    }
  }
}
}
