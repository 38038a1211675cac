/*
 * Describes one asset placed on a named layer: its type, names, pixel rectangle, depth, outline
 * polygon and optional animation clips. FromJson reads each value from a JsonNode, asserts that
 * the required ones are present, and fills defaults for the optional ones. The upgrade name comes
 * from the caller, not from the JSON. When no vertices are given, the outline is built from the
 * rectangle's four corners. Apart from ShowInPopup, values are set only through the constructor.
 */
using System.Collections;
using Belvevik.Shared.Utility;
using UnityEngine;

namespace Belvevik.Kotr.Services.ClientConfig
{
    #region Class: AssetConfig
    public class AssetConfig
    {
        #region Source Code

        protected string _assetType;
        protected string _assetName;
        protected Vector2[] _vertices2D;
        protected int _topLeftX;
        protected int _topLeftY;
        protected int _width;
        protected int _height;
        protected int _fps;
        protected int _frameOffset;
        protected double _zPos;
        /// <summary>
        /// Public and writable, unlike the other values. Its true initializer is always replaced by
        /// the constructor argument.
        /// </summary>
        public bool ShowInPopup = true;

        /// <summary>
        /// Parameter order differs from field order: upgradeName comes before meshName, and the
        /// vertices come before the rectangle. The vertex and clip arrays are stored by reference.
        /// </summary>
        public AssetConfig(string type, string layerName, string assetName, string upgradeName, string meshName, Vector2[] vertices2D, int topLeftX, int topLeftY, int width, int height, double zPos, ClipConfig[] clips, int fps, int frameOffset, bool showInPopup, bool showSpecialMarkerOver)
        {
            _vertices2D = vertices2D;
            _assetType = type;
            LayerName = layerName;
            _assetName = assetName;
            UpgradeName = upgradeName;
            MeshName = meshName;
            _topLeftX = topLeftX;
            _topLeftY = topLeftY;
            _width = width;
            _height = height;
            _zPos = zPos;
            Clips = clips;
            _fps = fps;
            _frameOffset = frameOffset;
            ShowInPopup = showInPopup;
            ShowSpecialMarkerOver = showSpecialMarkerOver;
        }

        public string AssetType
        {
            get
            {
                return _assetType;
            }
        }

        public string LayerName { get; protected set; }

        public string AssetName
        {
            get
            {
                return _assetName;
            }
        }

        public string MeshName { get; protected set; }

        public string UpgradeName { get; protected set; }

        public Vector2[] Vertices2D
        {
            get
            {
                return _vertices2D;
            }
        }

        public int TopLeftX
        {
            get
            {
                return _topLeftX;
            }
        }

        public int TopLeftY
        {
            get
            {
                return _topLeftY;
            }
        }

        public int Width
        {
            get
            {
                return _width;
            }
        }

        public int Height
        {
            get
            {
                return _height;
            }
        }

        public int FPS
        {
            get
            {
                return _fps;
            }
        }

        public int FrameOffset
        {
            get
            {
                return _frameOffset;
            }
        }

        public double ZPos
        {
            get
            {
                return _zPos;
            }
        }

        public ClipConfig[] Clips { get; protected set; }

        public bool ShowSpecialMarkerOver { get; protected set; }

        public static AssetConfig FromJson(JsonNode json, string parentUpgrade)
        {
            // type, layer_name, asset_name and mesh_name are read as strings.
            string assetType = json.GetField("type").str;
            Utilities.Assert(assetType != null);
            string assetName = string.Empty;
            string layerName = string.Empty;
            ClipConfig[] clips = new ClipConfig[0];

            layerName = json.GetField("layer_name").str;
            Utilities.Assert(assetName != null);

            assetName = json.GetField("asset_name").str;
            Utilities.Assert(assetName != null);

            int fps = 0;
            int frameOffset = 0;

            // fps and frame_offset are read only when clips is present. Without clips both stay 0
            // and the clip array is empty, not null.
            if (json.HasField("clips") == true)
            {
                ArrayList jsonClips = json.GetField("clips").list;
                clips = new ClipConfig[jsonClips.Count];
                int i = 0;
                foreach (JsonNode clip in jsonClips)
                {
                    clips[i] = ClipConfig.FromJson(clip);
                    i++;
                }

                fps = json.GetField("fps").i;
                frameOffset = json.GetField("frame_offset").i;
            }

            string meshName = json.GetField("mesh_name").str;
            Utilities.Assert(meshName != null);

            // The rectangle values are numbers truncated toward zero by the int cast, so 12.7
            // becomes 12. z_pos keeps its double value.
            Utilities.Assert(json.HasField("top_left_x"));
            int topLeftX = (int)json.GetField("top_left_x").n;

            Utilities.Assert(json.HasField("top_left_y"));
            int topLeftY = (int)json.GetField("top_left_y").n;

            Utilities.Assert(json.HasField("width"));
            int width = (int)json.GetField("width").n;

            Utilities.Assert(json.HasField("height"));
            int height = (int)json.GetField("height").n;

            Utilities.Assert(json.HasField("z_pos"));
            double zPos = json.GetField("z_pos").n;

            Vector2[] vertices2D;
            // Each vertex is an [x, y] array of at least two numbers, and extra elements are
            // ignored. Setting vertices2D[i].x works because struct array elements are modified in
            // place.
            if (json.HasField("vertices") == true)
            {
                ArrayList jsonVertices = json.GetField("vertices").list;
                vertices2D = new Vector2[jsonVertices.Count];
                int i = 0;
                foreach (JsonNode vertex in jsonVertices)
                {
                    vertices2D[i].x = (float)((JsonNode)(vertex.list[0])).n;
                    vertices2D[i].y = (float)((JsonNode)(vertex.list[1])).n;

                    i++;
                }
            }
            else
            {
                // Corners go around the rectangle starting at the top-left. With top-left (10,
                // 20), width 30 and height 40, they are (10,20), (40,20), (40,60), (10,60).
                vertices2D = new Vector2[4];
                vertices2D[0] = new Vector2(topLeftX, topLeftY);
                vertices2D[1] = new Vector2((topLeftX + width), topLeftY);
                vertices2D[2] = new Vector2((topLeftX + width), (topLeftY + height));
                vertices2D[3] = new Vector2(topLeftX, (topLeftY + height));
            }

            // show_in_popup defaults to true and showSpecialMarkerOver to false. The second key is
            // camelCase, while the other keys use underscores.
            bool showInPopup = true;
            if (json.HasField("show_in_popup"))
            {
                showInPopup = json.GetField("show_in_popup").b;
            }

            bool showSpecialMarkerOver = false;
            if (json.HasField("showSpecialMarkerOver"))
            {
                showSpecialMarkerOver = json.GetField("showSpecialMarkerOver").b;
            }

            // parentUpgrade becomes UpgradeName.
            return new AssetConfig(assetType, layerName, assetName, parentUpgrade, meshName, vertices2D, topLeftX, topLeftY, width, height, zPos, clips, fps, frameOffset, showInPopup, showSpecialMarkerOver);
        }
        #endregion
    }
    #endregion
}
