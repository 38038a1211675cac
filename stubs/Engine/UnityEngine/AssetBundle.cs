// Stand-in for the Unity engine's AssetBundle (not the real engine). The stand-in's own bundle format: a UTF-8 JSON object
// {"assets": {"name": "text", ...}}. An asset comes back as a TextAsset holding its text, a Mesh from its JSON (MeshOf), or, when another type is asked
// (GameObject, Texture2D, a component...), as a blank asset of that type (missing art is blank). Data that is not such JSON is no bundle (null).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly Dictionary<string, string> _assets;
        bool _unloaded;

        AssetBundle(Dictionary<string, string> assets) { _assets = assets; }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(binary))
                {
                    JsonElement assets;
                    if (doc.RootElement.ValueKind != JsonValueKind.Object || !doc.RootElement.TryGetProperty("assets", out assets) || assets.ValueKind != JsonValueKind.Object)
                        return null;
                    Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (JsonProperty p in assets.EnumerateObject())
                        map[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                    return new AssetBundle(map);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return LoadFromMemory(binary); }

        public Object Load(string name) { return Load(name, typeof(Object)); }

        public Object Load(string name, Type type)
        {
            string text;
            if (_unloaded || name == null || !_assets.TryGetValue(name, out text)) return null;
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset asset = new TextAsset(Encoding.UTF8.GetBytes(text));
                asset.name = name;
                return asset;
            }
            if (type == typeof(Mesh)) return MeshOf(name, text);
            return Resources.BlankAsset(name, type);
        }

        // A mesh asset: {"vertices": [[x, y, z], ...], "uv": [[u, v], ...], "triangles": [i, ...]}.
        static Mesh MeshOf(string name, string text)
        {
            using (JsonDocument doc = JsonDocument.Parse(text))
            {
                JsonElement root = doc.RootElement;
                Mesh mesh = new Mesh();
                mesh.name = name;
                mesh.vertices = root.GetProperty("vertices").EnumerateArray().Select(v => new Vector3(v[0].GetSingle(), v[1].GetSingle(), v[2].GetSingle())).ToArray();
                mesh.uv = root.GetProperty("uv").EnumerateArray().Select(v => new Vector2(v[0].GetSingle(), v[1].GetSingle())).ToArray();
                mesh.triangles = root.GetProperty("triangles").EnumerateArray().Select(i => i.GetInt32()).ToArray();
                return mesh;
            }
        }

        public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest(Load(name, type)); }

        public Object[] LoadAll() { return _unloaded ? new Object[0] : _assets.Keys.Select(k => Load(k)).ToArray(); }

        public void Unload(bool unloadAllLoadedObjects) { _unloaded = true; }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
            Complete();
        }

        public Object asset { get; private set; }
    }
}
