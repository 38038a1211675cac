using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belvevik.Shared.Utility.TexturePacker
{
    /// <summary>
    /// Represents a group of TexturePacker atlases.
    /// </summary>
    public class AtlasGroup
    {
        /// <summary>
        /// Creates an instance of <see cref="AtlasGroup"/> with the specified name.
        /// </summary>
        /// <param name="name">The name of the atlas group.</param>
        public AtlasGroup(string name)
        {
            AtlasMap = new Dictionary<string, TPAtlas>();
            Name = name;
        }

        /// <summary>
        /// Gets a dictionary mapping the atlas name to its <see cref="TPAtlas"/> object.
        /// </summary>
        public Dictionary<string, TPAtlas> AtlasMap { get; protected set; }

        /// <summary>
        /// Gets the name of the atlas group.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Returns true if any atlas in this group contains a sprite with the specified name.
        /// </summary>
        /// <param name="spriteName">The name of the sprite.</param>
        /// <returns>Whether this atlas group has a sprite of the specified name.</returns>
        public bool Contains(string spriteName)
        {
            // Checks atlases in dictionary order; a name present in several atlases counts once.
            bool found = false;
            Dictionary<string, TPAtlas>.ValueCollection values = AtlasMap.Values;
            foreach (TPAtlas atlas in values)
            {
                if (atlas.ImageMap.ContainsKey(spriteName))
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Find and returns the <see cref="TPAtlasImage"/> representing the specified sprite.
        /// </summary>
        /// <param name="spriteName">The name of the sprite.</param>
        /// <returns>The <see cref="TPAtlasImage"/> object representing the specified sprite, or null if this atlas group doesn't have that sprite.</returns>
        public TPAtlasImage GetSprite(string spriteName)
        {
            // If several atlases hold the same sprite name, which one is returned depends on
            // dictionary enumeration order.
            Dictionary<string, TPAtlas>.ValueCollection values = AtlasMap.Values;
            foreach (TPAtlas atlas in values)
            {
                if (atlas.ImageMap.ContainsKey(spriteName))
                {
                    return atlas.ImageMap[spriteName];
                }
            }

            return null;
        }

        /// <summary>
        /// Get the <see cref="TPAtlas"/> object that contains the specified sprite. Returns null if no <see cref="TPAtlas"/> in this group
        /// has the specified sprite.
        /// </summary>
        /// <param name="spriteName">The name of the sprite.</param>
        /// <returns>A <see cref="TPAtlas"/> object that contains the specified sprite, or null if no atlas has that sprite.</returns>
        public TPAtlas GetAtlasWith(string spriteName)
        {
            Dictionary<string, TPAtlas>.ValueCollection values = AtlasMap.Values;
            foreach (TPAtlas atlas in values)
            {
                if (atlas.ImageMap.ContainsKey(spriteName))
                {
                    return atlas;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Represents an object/structure holding all TexturePacker image information
    /// from a single atlas texture.
    /// </summary>
    public class TPAtlas
    {
        private string _fileName;
        private AssetBundleRequest _assetLoader;

        private TPAtlas(Dictionary<string, TPAtlasImage> imageMap, string name, Rect size, string imageFormat, float scale)
        {
            ImageMap = imageMap;
            Name = name;
            Size = size;
            ImageFormat = imageFormat;
            Scale = scale;
            Material = null;
        }

        /// <summary>
        /// Gets a dictionary mapping the image name to its <see cref="TPAtlasImage"/> object.
        /// </summary>
        public Dictionary<string, TPAtlasImage> ImageMap { get; protected set; }

        /// <summary>
        /// Gets the name of the atlas.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Gets the size of this atlas/texture.
        /// </summary>
        public Rect Size { get; protected set; }

        /// <summary>
        /// Gets the image format (PNG, JPG, etc).
        /// </summary>
        public string ImageFormat { get; protected set; }

        /// <summary>
        /// Gets the scale factor applied to all images in this atlas as a whole.
        /// </summary>
        public float Scale { get; protected set; }

        /// <summary>
        /// Returns the <see cref="Material"/> for the atlas` texture.
        /// </summary>
        public Material Material { get; protected set; }

        /// <summary>
        /// Loads the atlas data (JSON format) and its texture from the asset bundles.
        /// </summary>
        /// <param name="atlasName">The name of the atlas.</param>
        /// <returns>Returns a new instance of <see cref="TPAtlas"/> initialized with the data of the specified atlas.</returns>
        public static TPAtlas Load(string atlasName)
        {
            // The JSON data is stored in the bundle under the atlas name plus the "_DATA" suffix.
            var json = (TextAsset)Belvevik.Kotr.Services.ClientSingleton.Instance.AssetBundleManager.LoadAsset(
                string.Format("{0}_DATA", atlasName), typeof(TextAsset));
            TPAtlas atlas = FromJson(new JsonNode(json.text));

            // The material starts with a 1x1 placeholder texture so the atlas can be drawn right
            // away, before the real texture has loaded.
            atlas.Material = new Material(Shader.Find("Unlit/Transparent Colored"));
            atlas.Material.mainTexture = (Texture2D)Belvevik.Kotr.Services.ClientSingleton.Instance.AssetBundleManager.ResourcesLoad("1x1-pixel");

            
            atlas._assetLoader = 
                Belvevik.Kotr.Services.ClientSingleton.Instance.AssetBundleManager.LoadAssetAsync(atlasName, typeof(Texture2D));

            atlas._fileName = atlasName;

            // The coroutine runs on the client singleton, because TPAtlas is not a MonoBehaviour
            // and cannot start one itself.
            Belvevik.Kotr.Services.ClientSingleton.Instance.StartCoroutine(atlas.SetTexture());
            return atlas;
        }

        private System.Collections.IEnumerator SetTexture()
        {
            yield return _assetLoader;

            // If no async request was made, the texture is loaded synchronously instead.
            if (_assetLoader != null)
            {
                Material.mainTexture = (Texture2D)_assetLoader.asset;
            }
            else
            {
                Material.mainTexture = (Texture2D)Belvevik.Kotr.Services.ClientSingleton.Instance.AssetBundleManager.LoadAsset(_fileName, typeof(Texture2D));
            }
        }

        public static TPAtlas FromJson(JsonNode json)
        {
            JsonNode meta = json["meta"];
            // The atlas name is the image file name in meta without its extension.
            string name = Belvevik.Kotr.Utility.PathUtils.GetPathnameWithoutExtension(meta["image"].str);
            Rect size = new Rect(0, 0, (float)meta["size"]["w"].n, (float)meta["size"]["h"].n);
            float scale = (float)meta["scale"].n;
            string format = meta["format"].str;

            JsonNode frames = json["frames"];
            // Add throws on a duplicate frame key; the JSON object keys are expected to be unique.
            Dictionary<string, TPAtlasImage> imageMap = new Dictionary<string, TPAtlasImage>(frames.keys.Count);
            foreach (string key in frames.keys)
            {
                // Atlas size is truncated to ints for UV calculation, so fractional sizes are
                // dropped.
                TPAtlasImage img = TPAtlasImage.FromJson(frames[key], key, (int)size.width, (int)size.height);
                imageMap.Add(key, img);
            }

            return new TPAtlas(imageMap, name, size, format, scale);
        }
    }

    /// <summary>
    /// Represents an object/structure holding all TexturePacker image information for
    /// a single image (sprite, icon, etc) in a TexturePacker atlas.
    /// </summary>
    public class TPAtlasImage
    {
        /// <summary>
        /// Initializes an empty instance of <see cref="TPAtlasImage"/> best used for unit testing only.
        /// </summary>
        public TPAtlasImage()
        {
            Name = "TPAtlasImage";
            AtlasPixelRect = new Rect(0f, 0f, 1f, 1f);
            AtlasUvRect = new Rect(0f, 0f, 1f, 1f);
            Rotated = false;
            Trimmed = false;
            SpriteSourceSize = new Rect(0f, 0f, 1f, 1f);
            SourceSize = new Rect(0f, 0f, 1f, 1f);
        }
        public TPAtlasImage(string name, Rect atlasPixelRect, bool rotated, bool trimmed, Rect spriteSrcSize, Rect srcSize, int atlasWidth, int atlasHeight)
        {
            Name = name;
            Rotated = rotated;
            Trimmed = trimmed;
            SpriteSourceSize = spriteSrcSize;
            SourceSize = srcSize;
            AtlasPixelRect = atlasPixelRect;

            CalculateUvRect(atlasWidth, atlasHeight);
        }

        /// <summary>
        /// Gets the name of the image/sprite.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Returns the coordinates of the image/sprite in pixels.
        /// </summary>
        public Rect AtlasPixelRect { get; protected set; }

        /// <summary>
        /// Returns the coordinates of the image/sprite as UV coordinates.
        /// </summary>
        public Rect AtlasUvRect { get; protected set; }

        /// <summary>
        /// Returns true if the image is rotated by 90 degrees.
        /// </summary>
        public bool Rotated { get; protected set; }

        /// <summary>
        /// Returns true if TexturePacker trimmed any part of this image.
        /// </summary>
        public bool Trimmed { get; protected set; }

        /// <summary>
        /// Returns the source rectangle for this image/sprite.
        /// </summary>
        public Rect SpriteSourceSize { get; protected set; }

        /// <summary>
        /// Return the source size for this image/sprite.
        /// </summary>
        public Rect SourceSize { get; protected set; }

        /// <summary>
        /// Calculates the UV rect of this image on the atlas.
        /// </summary>
        private void CalculateUvRect(float atlasWidth, float atlasHeight)
        {
            // Pixel rect to UVs through NGUI; a 64x32 frame at 0,0 on a 256x256 atlas spans 0.25
            // by 0.125 of the texture.
            AtlasUvRect = NGUIMath.ConvertToTexCoords(AtlasPixelRect, (int)atlasWidth, (int)atlasHeight);
        }

        public static TPAtlasImage FromJson(JsonNode json, string name, int atlasWidth, int atlasHeight)
        {
            JsonNode frame = json["frame"];
            Rect rect = new Rect((float)frame["x"].n, (float)frame["y"].n, (float)frame["w"].n, (float)frame["h"].n);
            bool rotated = json["rotated"].b;
            bool trimmed = json["trimmed"].b;
            frame = json["spriteSourceSize"];
            Rect spriteSrc = new Rect((float)frame["x"].n, (float)frame["y"].n, (float)frame["w"].n, (float)frame["h"].n);
            frame = json["sourceSize"];
            // Source size keeps only width and height; its origin is always zero.
            Rect src = new Rect(0, 0, (float)frame["w"].n, (float)frame["h"].n);

            return new TPAtlasImage(name, rect, rotated, trimmed, spriteSrc, src, atlasWidth, atlasHeight);
        }
    }
}
