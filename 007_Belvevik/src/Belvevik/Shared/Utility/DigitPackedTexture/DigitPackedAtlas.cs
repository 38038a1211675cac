using System.Collections.Generic;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.TexturePacker;
using UnityEngine;

namespace Belvevik.Shared.Utility.DigitPackedTexture
{
    /// <summary>
    /// One packed atlas texture and the places of its images. The description is the
    /// TexturePacker JSON stored in the asset bundle under the atlas path plus "_DATA"; the texture
    /// itself (the atlas path) is only loaded by LoadTexture, on first use.
    /// </summary>
    public class DigitPackedAtlas
    {
        private readonly string _assetPath;

        private DigitPackedAtlas(string assetPath, string name, Dictionary<string, DigitPackedAtlasImage> imageMap)
        {
            _assetPath = assetPath;
            Name = name;
            ImageMap = imageMap;
        }

        public string Name { get; private set; }

        public Dictionary<string, DigitPackedAtlasImage> ImageMap { get; private set; }

        /// <summary>
        /// Null until LoadTexture has run.
        /// </summary>
        public Material Material { get; private set; }

        public static DigitPackedAtlas Load(string assetPath, string atlasName)
        {
            TextAsset json = (TextAsset)ClientSingleton.Instance.AssetBundleManager.LoadAsset(assetPath + "_DATA", typeof(TextAsset));
            TPAtlas description = TPAtlas.FromJson(new JsonNode(json.text));

            Dictionary<string, DigitPackedAtlasImage> imageMap = new Dictionary<string, DigitPackedAtlasImage>(description.ImageMap.Count);
            foreach (KeyValuePair<string, TPAtlasImage> image in description.ImageMap)
            {
                imageMap.Add(image.Key, new DigitPackedAtlasImage(image.Value.AtlasUvRect));
            }

            return new DigitPackedAtlas(assetPath, atlasName, imageMap);
        }

        /// <summary>
        /// Loads the texture into the atlas material once; later calls do nothing.
        /// </summary>
        public void LoadTexture()
        {
            if (Material == null)
            {
                Material = new Material(Shader.Find("Unlit/Transparent Colored"));
                Material.mainTexture = (Texture2D)ClientSingleton.Instance.AssetBundleManager.LoadAsset(_assetPath, typeof(Texture2D));
            }
        }
    }
}
