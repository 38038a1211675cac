/*
 * Converts between the sigil editor's on-screen state and a SigilConfig, in both directions,
 * across seven layers: shape, two patterns, three icons and a material layer. Each layer pairs a
 * Material that holds its offset, UV target rect and tint with a draggable panel whose selected
 * index names an atlas sprite. GetConfig reads every layer and then builds the config's string
 * form. SetUIByConfig pushes a config back into the panels, colour grids, stack elements and
 * materials. SetConfigToScreen chooses which config to load.
 */
using UnityEngine;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;


namespace Belvevik.Kotr.Sigil
{
    public class SigilUI2Config : MonoBehaviour
    {

        /// <summary>
        /// Both the read path and the write path use these property names, so a config that is read
        /// and then written back returns to the same material values.
        /// </summary>
        private const string UVTargetRectMaterialProperty = "_Icon1MinMaxUVs";
        private const string OffsetMaterialProperty = "_Icon1ScaleOffset";
        private const string ColorProperty = "_Icon1Color";

        public Material Shape;
        public Material Pattern1;
        public Material Pattern2;
        public Material Icon1;
        public Material Icon2;
        public Material Icon3;
        public Material Mat;

        public UIDraggablePanel DragPanelShape;
        public UIDraggablePanel DragPanelPattern1;
        public UIDraggablePanel DragPanelPattern2;
        public UIDraggablePanel DragPanelIcon1;
        public UIDraggablePanel DragPanelIcon2;
        public UIDraggablePanel DragPanelIcon3;
        public UIDraggablePanel DragPanelMat;

        public GameObject StackElementPattern1;
        public GameObject StackElementPattern2;
        public GameObject StackElementIcon1;
        public GameObject StackElementIcon2;
        public GameObject StackElementIcon3;

        public UIDraggablePanel DragPanelShapeColor;
        public UIDraggablePanel DragPanelPattern1Color;
        public UIDraggablePanel DragPanelPattern2Color;
        public UIDraggablePanel DragPanelIcon1Color;
        public UIDraggablePanel DragPanelIcon2Color;
        public UIDraggablePanel DragPanelIcon3Color;
        /// <summary>
        /// Scratch vector shared by GetLayerConfig and SetLayerByConfig; it holds no state between
        /// calls.
        /// </summary>
        private Vector4 _tmpVec4;

        /// <summary>
        /// The layers are read in a fixed order, and the string form is built last so that it
        /// includes the material-layer substitution below.
        /// </summary>
        public SigilConfig GetConfig() {
            var s = new SigilConfig();
            s.Shape = GetLayerConfig(Shape, DragPanelShape);
            s.Pattern1 = GetLayerConfig(Pattern1, DragPanelPattern1);
            s.Pattern2 = GetLayerConfig(Pattern2, DragPanelPattern2);
            s.Icon1 = GetLayerConfig(Icon1, DragPanelIcon1);
            s.Icon2 = GetLayerConfig(Icon2, DragPanelIcon2);
            s.Icon3 = GetLayerConfig(Icon3, DragPanelIcon3);
            s.Material = GetLayerConfig(Mat, DragPanelMat);

            // A material layer whose selection is "none" is stored as "o_002" instead, so the
            // saved config never has an empty material layer.
            if (s.Material.SpriteName == "none")
               s.Material.SpriteName = "o_002";

            s.ConfigAsString = SigilConfigConverter.SigilConfig2String(s);
            return s;
        }

        SigilLayerConfig GetLayerConfig(Material mat, UIDraggablePanel panel) {
            var s = new SigilLayerConfig();
            // Only z and w of the scale-offset vector become Offset; the scale in x and y is not
            // read and is rewritten as 1 by SetLayerByConfig.
            _tmpVec4 = mat.GetVector(OffsetMaterialProperty);
            s.Offset = new Vector2(_tmpVec4.z, _tmpVec4.w);
            s.TargetUVRect = mat.GetVector(UVTargetRectMaterialProperty);
            // The panel's current index is turned into a sprite name by the UIAtlasSpritesGrid on
            // the same GameObject.
            s.SpriteName = panel.gameObject.GetComponent<UIAtlasSpritesGrid>().GetAtlasSpriteNameByIndex(panel.GetCurrentIndex());
            s.Color = mat.GetColor(ColorProperty);
            return s;
        }

        public void SetUIByConfig(SigilConfig config) {
            // The shape layer has no stack element, and the material layer below has neither a
            // stack element nor a colour panel, so those arguments are null.
            SetLayerByConfig(config.Shape, Shape, DragPanelShape, null, DragPanelShapeColor);
            SetLayerByConfig(config.Pattern1, Pattern1, DragPanelPattern1, StackElementPattern1, DragPanelPattern1Color);
            SetLayerByConfig(config.Pattern2, Pattern2, DragPanelPattern2, StackElementPattern2, DragPanelPattern2Color);
            SetLayerByConfig(config.Icon1, Icon1, DragPanelIcon1, StackElementIcon1, DragPanelIcon1Color);
            SetLayerByConfig(config.Icon2, Icon2, DragPanelIcon2, StackElementIcon2, DragPanelIcon2Color);
            SetLayerByConfig(config.Icon3, Icon3, DragPanelIcon3, StackElementIcon3, DragPanelIcon3Color);

            SetLayerByConfig(config.Material, Mat, DragPanelMat, null, null);
        }


        /// <summary>
        /// The grid must be populated before the name lookup so that names can resolve to indices.
        /// The panel index is then set, and the icon setter and the optional disabler are called
        /// directly with that index, which updates their materials as if the user had snapped to
        /// it.
        /// </summary>
        public void SetLayerByConfig(SigilLayerConfig cfg, Material mat, UIDraggablePanel panel, GameObject displayStackElement, UIDraggablePanel colorPanel)
        {
            var grid = panel.gameObject.GetComponent<UIAtlasSpritesGrid>();
            grid.PopulateGrid();

            int index = grid.GetAtlasSpriteIndexByName(cfg.SpriteName);
            panel.SetCurrentIndex(index);
            var iconSetter = panel.gameObject.GetComponent<SetSigilIconBySpriteUI>();
            iconSetter.OnSnapFinished(index);

            var disabler = panel.gameObject.GetComponent<DisableEnableForDragIndex>();

            if (disabler != null)
            {
                disabler.OnSnapFinished(index);
            }

            if (displayStackElement != null)
            {
                // Any index of 0 or below hides the layer's stack element.
                if (index > 0)
                    displayStackElement.SetActive(true);
                else
                    displayStackElement.SetActive(false);   // this is the NONE sprite
            }
            
            if (colorPanel != null) {
                UIColorGrid colorGrid = colorPanel.GetComponent<UIColorGrid>();
                colorGrid.PopulateGrid();
                // The colour panel is moved to the grid entry that matches the config colour.
                index = colorGrid.FindIndexByColor(cfg.Color);
                colorPanel.SetCurrentIndex(index);
            }

            // Scale is fixed at (1,1) and the offset goes into z and w; for example, Offset
            // (0.2,-0.1) is written as (1,1,0.2,-0.1).
            _tmpVec4.Set(1, 1, cfg.Offset.x, cfg.Offset.y);
            mat.SetVector(OffsetMaterialProperty, _tmpVec4);
            mat.SetVector(UVTargetRectMaterialProperty, cfg.TargetUVRect);
            mat.SetColor(ColorProperty, cfg.Color);
                
        }

        /// <summary>
        /// A custom player config is used when one exists. Otherwise a default sigil string is
        /// generated from the Kingdom model's UserId and parsed into a config.
        /// </summary>
        public void SetConfigToScreen()
        {
            if (ClientSingleton.Instance.SigilManager.HasPlayerCustomSigilConfig())
                SetUIByConfig(ClientSingleton.Instance.SigilManager.GetPlayerSigilConfig());
            else
                SetUIByConfig(SigilConfigConverter.StringToSigilConfig(SigilConfig.GenerateDefaultSigil(KotrContext.Instance.ServerContext.Api.Models.FetchModel<Model.Kingdom>().UserId)));
        }
    }
}
