/*
 * Draws layered sigil images into slots of one shared render texture, which SigilRenderUIAtlas
 * exposes to the UI as an atlas. RenderConfigToSlot is the entry point: it creates the texture and
 * camera binding on first use, pushes each layer's sprite UVs, offsets and colours into the layer
 * materials, and points the camera's pixel rect at the slot. It then renders exactly one frame.
 * Texture loss, screen resolution changes, scene loads and resume from pause all lead to
 * RecreateRenderTexture. That method clears the texture and fires SigilManager's event so other
 * code can react to the wiped contents.
 */
using UnityEngine;
using Belvevik.Kotr.Sigil;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Events;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Events;

namespace Belvevik.Kotr.Services
{
    public class SigilAtlasRenderer : MonoBehaviour
    {
        /// <summary>
        /// Each small image is 42x42 px with 1 px padding between atlas cells, and big images are
        /// 70x70 px.
        /// </summary>
        private const int _RenderTargetDepth = 16;
        private const int _ImagePaddingInAtlas = 1;
        private const int _ImageSizeX = 42;
        private const int _ImageSizeY = 42;
        private const int _BigImageSizeX = _ImageSizeX + 28;
        private const int _BigImageSizeY = _ImageSizeY + 28;

        /// <summary>
        /// Shader property names shared by every layer material; each layer gets its own material,
        /// so the same names are reused per material.
        /// </summary>
        private const string UVTargetRectMaterialProperty = "_Icon1MinMaxUVs";
        private const string OffsetMaterialProperty = "_Icon1ScaleOffset";
        private const string ColorProperty = "_Icon1Color";

        private const string UVSrcRectProperty = "_Icon2MinMaxUVs";
        private const string MaskUVSrcRectProperty = "_BGSrc2MinMaxUVs";

        private const string DisablingSpriteName = "none";
        
        [SerializeField]
        private SigilRenderUIAtlas _uiAtlasComponent;
        private RenderTexture _renderTexture;
        private Camera _cam;

        public Material MatShadow;
        public Material MatShape;
        public Material MatPattern1;
        public Material MatPattern2;
        public Material MatIcon1;
        public Material MatIcon2;
        public Material MatIcon3;
        public Material MatMat;

        public Material MatiOSAlphaChan;

        public UIAtlas SigilIconsAtlas;

        public GameObject GoPattern1;
        public GameObject GoPattern2;
        public GameObject GoIcon1;
        public GameObject GoIcon2;
        public GameObject GoIcon3;

        /// <summary>
        /// Camera pixel rect for the current slot; it starts at the first small cell and is
        /// overwritten by SetTargetRenderSlot.
        /// </summary>
        private Rect _RenderToRect = new Rect(0, 0, _ImageSizeX, _ImageSizeY);
        private string MaskSpriteName;
        private Rect _tmpRect;
        /// <summary>
        /// Scratch values reused across ApplyLayerConfig calls so no new vector or rect is built
        /// per layer.
        /// </summary>
        private Vector4 _tmpVec4 = new Vector4();
        private UIAtlas.Sprite _tmpSprite;

        /// <summary>
        /// The side is 1024 px only when the input scale is about 1, the screen height exceeds 850
        /// and system memory exceeds 900 MB; otherwise it is 512. The property is recomputed on
        /// every read, and the texture is square because the Y size returns this value.
        /// </summary>
        private int _RenderTargetSizeX
        {
            get {
                if (Mathf.Approximately(Utilities.GetInputScale(), 1.0f))
                {
                    if (UnityEngine.Screen.currentResolution.height > 850 && SystemInfo.systemMemorySize > 900)
                        return 1024;
                }
                return 512;
            }
            
        }
        private int _RenderTargetSizeY
        {
            get {
                return _RenderTargetSizeX;
            }
            
        }

        /// <summary>
        /// Counts the small cells that fit across one row, for example 1024 / 43 = 23, or 512 / 43
        /// = 11.
        /// </summary>
        private int _ImageRowCountX
        {
            get {
                return _RenderTargetSizeX / (_ImageSizeX + _ImagePaddingInAtlas);
            }
            
        }
        /// <summary>
        /// Reserves one big-image band of 70 px before counting small rows: (1024 - 70) / 43 = 22,
        /// or (512 - 70) / 43 = 10.
        /// </summary>
        private int _ImageRowCountY
        {
            get {
                return (_RenderTargetSizeY - _BigImageSizeY) / (_ImageSizeY + _ImagePaddingInAtlas);
            }
            
        }
        /// <summary>
        /// Gives 23 * 22 = 506 small slots at 1024, or 11 * 10 = 110 at 512. The private setter
        /// discards any value.
        /// </summary>
        public int MaxImageCount
        {
            get
            {
                return _ImageRowCountX * _ImageRowCountY;
            }

            private set { }
        }

        /// <summary>
        /// Big images fill a single band, so this is 1024 / 70 = 14, or 512 / 70 = 7.
        /// </summary>
        public int MaxLargeImageCount
        {
            get { return _RenderTargetSizeX / _BigImageSizeX; }

            private set { }
        }
        
        /// <summary>
        /// On the first call this allocates the texture and binds it to this object's Camera. It
        /// also initialises the UI atlas with the same grid geometry, so slot rects match what gets
        /// drawn, and starts the recovery hooks. On later calls it only recreates the texture if
        /// the GPU copy was lost.
        /// </summary>
        void CreateRenderTargetIfRequired()
        {
            if (_renderTexture == null)
            {
                _renderTexture = new RenderTexture(_RenderTargetSizeX, _RenderTargetSizeY, _RenderTargetDepth, RenderTextureFormat.ARGB32);
                // Point filtering keeps neighbouring cells from bleeding into each other when
                // sampled.
                _renderTexture.filterMode = FilterMode.Point;
                _renderTexture.Create();
                _renderTexture.name="Sigil Render Texture";
                // Keeps the texture alive across scene loads, so the atlas contents survive a
                // scene change.
                DontDestroyOnLoad(_renderTexture);
                _cam = GetComponent<Camera>();
                _cam.targetTexture = _renderTexture;
                _cam.pixelRect = _RenderToRect;


                _uiAtlasComponent.Init(_renderTexture, _ImageSizeX, _ImageSizeY, _ImageRowCountX, _ImageRowCountY,
                        _BigImageSizeX, _BigImageSizeY, _ImagePaddingInAtlas, "Unlit/Transparent Colored"); 
                    

                /*Setup DisplayTextureOverlay so it'll paint the texture to the screen*/
                DisplayTextureOverlay displayOverlayScript = GetComponent<DisplayTextureOverlay>();
                displayOverlayScript.Image = _renderTexture;

                ClearRenderTarget();

                // Removing the handlers before adding them ensures they are registered only once
                // per handler.
                Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= OnScreenResolutionChange;
                Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate += OnScreenResolutionChange;
                App.OnSceneLoadedDelegate -= OnSceneChange;
                App.OnSceneLoadedDelegate += OnSceneChange;
                // Polls CheckRenderTextureStatus immediately and then every second.
                InvokeRepeating("CheckRenderTextureStatus", 0, 1);
            }
            else if (!_renderTexture.IsCreated())
            {
                RecreateRenderTexture();
            }
        }

        /// <summary>
        /// Polls for a lost texture, for example after the graphics device resets, and rebuilds it.
        /// </summary>
        private void CheckRenderTextureStatus() {

            if (!_renderTexture.IsCreated())
            {
                Belvevik.Lumberjack.Logger.LogUi(LogLevel.WARN, "SigilAtlasRenderer::CheckRenderTextureStatus() Lost RenderTexture");
                RecreateRenderTexture();
            }       

        }

        /// <summary>
        /// Renders once with the full 0..1 viewport so the camera clears the whole texture rather
        /// than a single slot. The first child is hidden during this render so its content is not
        /// drawn into the cleared texture. The camera is enabled only for the duration of the
        /// explicit Render call.
        /// </summary>
        void ClearRenderTarget()
        {
            //Edge case : Render target is not clear and we disable in-front instructions
            transform.GetChild(0).gameObject.SetActive(false);
            _cam.rect = Rect.MinMaxRect(0, 0, 1, 1);
            _cam.enabled = true;
            _cam.Render();
            _cam.enabled = false;
            _renderTexture.filterMode = FilterMode.Point;
            transform.GetChild(0).gameObject.SetActive(true);
        }

        void OnScreenResolutionChange(ScreenInfo oldScreenInfo, ScreenInfo newScreenInfo)
        {
            RecreateRenderTexture();
        }

        void OnSceneChange(string sceneName)
        {
            RecreateRenderTexture();
        }
  
        /// <summary>
        /// Frees the GPU texture whenever the pause state changes. Pausing only releases it, while
        /// resuming builds it again and notifies listeners.
        /// </summary>
        void OnApplicationPause(bool paused) {
            if (_renderTexture == null) {
                return;
            }
            if (_renderTexture.IsCreated()) {
                _renderTexture.Release();
            }
            if (paused) {

            }
            else {
                RecreateRenderTexture();
            }
        }

        /// <summary>
        /// Reuses the existing RenderTexture object and re-allocates its GPU memory, so references
        /// held elsewhere, such as the UI atlas, stay valid. The clear wipes every slot, and the
        /// SigilManager event lets listeners respond to that.
        /// </summary>
        void RecreateRenderTexture()
        {
            _renderTexture.Create();
            ClearRenderTarget();
            _renderTexture.filterMode = FilterMode.Point;
            Belvevik.Kotr.Events.SigilManager.TriggerOnRenderTextureRecreate();
            Belvevik.Lumberjack.Logger.LogUi(LogLevel.WARN, "SigilAtlasRenderer::RecreateRenderTexture() Recreated RenderTexture");
        }

        public SigilRenderUIAtlas GetUIAtlasComponent() { return _uiAtlasComponent; }

        /// <summary>
        /// Slot numbers at or above SigilConfig.LargeSlotOffset address big cells. For example,
        /// 5003 becomes big cell 3 (key "big3"), while 3 stays small cell "3".
        /// </summary>
        public void RenderConfigToSlot(SigilConfig config, int slot)
        {
            // Must run before SetTargetRenderSlot, which reads _renderTexture and _cam.
            CreateRenderTargetIfRequired();
            ApplyConfig(config);

            //check if it's a big slot
            bool big = false;
            if(slot >= SigilConfig.LargeSlotOffset)
            {
                slot -= SigilConfig.LargeSlotOffset;
                big = true;
            }

            SetTargetRenderSlot(slot, big);
            RenderOneFrame();
        }

        /// <summary>
        /// Converts the atlas rect into a camera pixel rect by flipping Y against the texture
        /// height and widening it left by the padding. For example, a rect at x=44, y=0, w=42, h=42
        /// on a 512 texture becomes x=43, y=470, w=43, h=42.
        /// </summary>
        void SetTargetRenderSlot(int i, bool large)
        {
            _RenderToRect = _uiAtlasComponent.GetPixelRectForSlot( large ? ("big"+i):i.ToString() );
            _RenderToRect = new Rect(_RenderToRect.x -_ImagePaddingInAtlas, _renderTexture.height - _RenderToRect.y - _RenderToRect.height,
                _RenderToRect.width + _ImagePaddingInAtlas, _RenderToRect.height);

            _cam.pixelRect = _RenderToRect;
            
        }

        /// <summary>
        /// The renderer object is active only while it draws, so the camera and layers never render
        /// on their own between calls.
        /// </summary>
        void RenderOneFrame()
        {   
            gameObject.SetActive(true);
            _cam.enabled = true;
            _cam.Render();
            _cam.enabled = false;
            gameObject.SetActive(false);

            _renderTexture.filterMode = FilterMode.Point;
           
        }
        
        /// <summary>
        /// The mask sprite must be set first, because every ApplyLayerConfig call writes mask UVs
        /// from MaskSpriteName. The shape config drives both the shadow, which gets no colour, and
        /// the shape layer.
        /// </summary>
        void ApplyConfig(SigilConfig config)
        {
            DefineShadowMaskFromShape(config.Shape);

            ApplyLayerConfig(config.Shape, MatShadow, false, null);
            ApplyLayerConfig(config.Shape, MatShape, true, null);
            ApplyLayerConfig(config.Pattern1, MatPattern1, true, GoPattern1);
            ApplyLayerConfig(config.Pattern2, MatPattern2, true, GoPattern2);
            ApplyLayerConfig(config.Icon1, MatIcon1, true, GoIcon1);
            ApplyLayerConfig(config.Icon2, MatIcon2, true, GoIcon2);
            ApplyLayerConfig(config.Icon3, MatIcon3, true, GoIcon3);

            // When Material is null, MatMat keeps the values from the previous config.
            if(config.Material != null)
            {
                //Mat overlay only for UI sigils
                ApplyLayerConfig(config.Material, MatMat, false, null);                
            }
            

        }

        void DefineShadowMaskFromShape(SigilLayerConfig shapeCfg)
        {
            MaskSpriteName = shapeCfg.SpriteName;
        }
        
        /// <summary>
        /// A layer object is deactivated when its sprite name is "none". Passing null for
        /// layerObject leaves visibility untouched.
        /// </summary>
        void ApplyLayerConfig(SigilLayerConfig cfg, Material targetMat, bool applyColor, GameObject layerObject)
        {
            if(layerObject != null)
                layerObject.SetActive(cfg.SpriteName != DisablingSpriteName);

            // Scale is fixed at 1,1, and only the config's offset is applied.
            _tmpVec4.Set(1, 1, cfg.Offset.x, cfg.Offset.y);
            targetMat.SetVector(OffsetMaterialProperty, _tmpVec4);
            targetMat.SetVector(UVTargetRectMaterialProperty, cfg.TargetUVRect);

            if (applyColor)
                targetMat.SetVector(ColorProperty, cfg.Color);

            _tmpSprite = SigilIconsAtlas.GetSprite(cfg.SpriteName);
            // Converts the sprite's outer pixel rect to texture coordinates, then packs it as
            // (xMin, yMin, xMax, yMax).
            _tmpRect = NGUIMath.ConvertToTexCoords(_tmpSprite.outer, SigilIconsAtlas.texture.width, SigilIconsAtlas.texture.height);
            _tmpVec4.Set(_tmpRect.xMin, _tmpRect.yMin, _tmpRect.xMin + _tmpRect.width, _tmpRect.yMin + _tmpRect.height);
            targetMat.SetVector(UVSrcRectProperty, _tmpVec4);

            
            // Repeats the same conversion for the shape sprite so each layer's shader can mask
            // itself by the shape.
            _tmpSprite = SigilIconsAtlas.GetSprite(MaskSpriteName);
            _tmpRect = NGUIMath.ConvertToTexCoords(_tmpSprite.outer, SigilIconsAtlas.texture.width, SigilIconsAtlas.texture.height);
            _tmpVec4.Set(_tmpRect.xMin, _tmpRect.yMin, _tmpRect.xMin + _tmpRect.width, _tmpRect.yMin + _tmpRect.height);
            targetMat.SetVector(MaskUVSrcRectProperty, _tmpVec4);
        }
    }
}
