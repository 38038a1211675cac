// Stand-in for the Unity engine's renderers, materials, shaders, textures, meshes and sprites (not the real engine): nothing is drawn; each keeps the values set on it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1 }

    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
        PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34
    }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public enum TransparencySortMode { Orthographic = 2 }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool _enabled = true;
        [SerializeField] Material[] _materials = new Material[0];

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        /// <summary>
        /// Always false here, while Unity reports true when any camera renders this renderer.
        /// </summary>
        public bool isVisible { get { return false; } }

        public int sortingOrder { get; set; }

        public bool castShadows { get; set; } = true;

        public bool receiveShadows { get; set; } = true;

        // Unity gives each renderer its own copy of a shared material on first use of .material.
        public Material material
        {
            get
            {
                if (_materials.Length == 0) return null;
                if (_instanced.Length != _materials.Length) _instanced = new bool[_materials.Length];
                // The copy keeps the source's name here; Unity gives a material copied this way
                // the suffix " (Instance)".
                if (!_instanced[0] && _materials[0] != null) { _materials[0] = new Material(_materials[0]); _instanced[0] = true; }
                return _materials[0];
            }
            set { sharedMaterial = value; }
        }

        bool[] _instanced = new bool[0];

        public Material sharedMaterial
        {
            get { return _materials.Length == 0 ? null : _materials[0]; }
            set
            {
                if (_materials.Length == 0) _materials = new Material[1];
                if (_instanced.Length != _materials.Length) _instanced = new bool[_materials.Length];
                _materials[0] = value;
                _instanced[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set { _materials = (Material[])value.Clone(); _instanced = new bool[_materials.Length]; }
        }

        public Material[] materials
        {
            get
            {
                if (_instanced.Length != _materials.Length) _instanced = new bool[_materials.Length];
                for (int i = 0; i < _materials.Length; i++)
                    if (!_instanced[i] && _materials[i] != null) { _materials[i] = new Material(_materials[i]); _instanced[i] = true; }
                return (Material[])_materials.Clone();
            }
            set { sharedMaterials = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite _sprite;
        [SerializeField] Color _color = Color.white;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }
        public Color color { get { return _color; } set { _color = value; } }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();

        public static Shader Find(string name)
        {
            // Each call makes a new Shader with the given name, even for a name that no shader
            // has; Unity returns null when it finds no such shader.
            Shader s = new Shader();
            s.name = name;
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (KeyValuePair<string, object> kv in source._properties) _properties[kv.Key] = kv.Value;
        }

        Material() { }

        public Shader shader { get; set; }

        public int renderQueue { get; set; } = -1;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        T Get<T>(string key, T fallback)
        {
            object v;
            return _properties.TryGetValue(key, out v) && v is T ? (T)v : fallback;
        }

        /// <summary>
        /// True only once a value was set under that name on this material or on the material it
        /// was copied from, while Unity answers from the properties its shader declares.
        /// </summary>
        public bool HasProperty(string propertyName) { return _properties.ContainsKey(propertyName); }

        public void SetColor(string propertyName, Color color) { _properties[propertyName] = color; }
        public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
        public void SetFloat(string propertyName, float value) { _properties[propertyName] = value; }
        public void SetVector(string propertyName, Vector4 vector) { _properties[propertyName] = vector; }
        public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
        public void SetTexture(string propertyName, Texture texture) { _properties[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { _properties[propertyName + "_ST_offset"] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_ST_offset", Vector2.zero); }
    }

    public class Texture : Object
    {
        [SerializeField] internal int _width;
        [SerializeField] internal int _height;

        public virtual int width { get { return _width; } set { _width = value; } }
        public virtual int height { get { return _height; } set { _height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        Color[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipmap flag is ignored here; Unity builds mip levels for the texture when it is
        /// true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            _width = width;
            _height = height;
            this.format = format;
            _pixels = new Color[Math.Max(0, width * height)];
        }

        Texture2D() : this(0, 0) { }

        public TextureFormat format { get; private set; }

        public void SetPixel(int x, int y, Color color)
        {
            // Coordinates outside the texture are dropped here; Unity clamps or repeats them
            // according to the texture's wrap mode.
            if (x < 0 || y < 0 || x >= _width || y >= _height) return;
            _pixels[y * _width + x] = color;
        }

        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.format = format;
            _width = width;
            _height = height;
            this.depth = depth;
        }

        RenderTexture() { }

        public int depth { get; set; }

        public RenderTextureFormat format { get; set; }

        public bool Create() { return true; }

        public void Release() { }

        /// <summary>
        /// Answers true even before Create or after Release; in Unity it is true only while the
        /// texture's memory exists.
        /// </summary>
        public bool IsCreated() { return true; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        Vector3[] _normals = new Vector3[0];
        Vector2[] _uv = new Vector2[0];
        Vector2[] _uv2 = new Vector2[0];
        Color[] _colors = new Color[0];
        int[] _triangles = new int[0];

        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
        public Vector2[] uv2 { get { return (Vector2[])_uv2.Clone(); } set { _uv2 = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = (Color[])value.Clone(); } }
        public Color32[] colors32 { get { return _colors.Select(c => (Color32)c).ToArray(); } set { _colors = value.Select(c => (Color)c).ToArray(); } }
        /// <summary>
        /// Setting triangles leaves bounds as they were here; Unity recalculates the bounds on that
        /// assignment, so code that reads bounds after setting triangles needs RecalculateBounds in
        /// this stub.
        /// </summary>
        public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }
        public int vertexCount { get { return _vertices.Length; } }
        public Bounds bounds { get; set; }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _normals = new Vector3[0];
            _uv = new Vector2[0];
            _uv2 = new Vector2[0];
            _colors = new Color[0];
            _triangles = new int[0];
            bounds = new Bounds();
        }

        public void MarkDynamic() { }

        public void Optimize() { }

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }

        // Appends the meshes into this one (their vertices moved by each instance's matrix when useMatrices); all in one sub-mesh.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>(), uvs2 = new List<Vector2>();
            List<Color> cols = new List<Color>();
            List<int> tris = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int offset = verts.Count;
                Matrix4x4 mat = ci.transform;
                foreach (Vector3 v in m._vertices) verts.Add(useMatrices ? mat.MultiplyPoint3x4(v) : v);
                foreach (Vector3 n in m._normals) norms.Add(useMatrices ? mat.MultiplyVector(n).normalized : n);
                uvs.AddRange(m._uv);
                uvs2.AddRange(m._uv2);
                cols.AddRange(m._colors);
                foreach (int t in m._triangles) tris.Add(t + offset);
            }
            _vertices = verts.ToArray();
            _normals = norms.Count == verts.Count ? norms.ToArray() : new Vector3[0];
            _uv = uvs.Count == verts.Count ? uvs.ToArray() : new Vector2[0];
            _uv2 = uvs2.Count == verts.Count ? uvs2.ToArray() : new Vector2[0];
            _colors = cols.Count == verts.Count ? cols.ToArray() : new Color[0];
            _triangles = tris.ToArray();
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(_vertices[0], Vector3.zero);
            foreach (Vector3 v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh _sharedMesh;
        bool _ownMesh;

        // Unity gives the filter its own copy of a shared mesh on first use of .mesh.
        public Mesh mesh
        {
            get
            {
                if (_sharedMesh == null) { _sharedMesh = new Mesh(); _ownMesh = true; }
                else if (!_ownMesh) { _sharedMesh = Instantiate(_sharedMesh); _ownMesh = true; }
                return _sharedMesh;
            }
            set { _sharedMesh = value; _ownMesh = true; }
        }

        public Mesh sharedMesh
        {
            get { return _sharedMesh; }
            set { _sharedMesh = value; _ownMesh = false; }
        }
    }

    public sealed class Sprite : Object { }

    public struct CharacterInfo
    {
        public int advance { get; set; }
        public int minX { get; set; }
        public int maxX { get; set; }
        public int minY { get; set; }
        public int maxY { get; set; }
        public Vector2 uvBottomLeft { get; set; }
        public Vector2 uvBottomRight { get; set; }
        public Vector2 uvTopLeft { get; set; }
        public Vector2 uvTopRight { get; set; }
    }

    // A blank font: it has no glyphs, so no character is ever in its texture.
    public sealed class Font : Object
    {
        public delegate void FontTextureRebuildCallback();

        public FontTextureRebuildCallback textureRebuildCallback;

        public Material material { get; set; }

        /// <summary>
        /// Does nothing here and does not call textureRebuildCallback; Unity adds the characters to
        /// the font texture and calls that callback when the texture is rebuilt.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size) { }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = new CharacterInfo();
            return false;
        }
    }
}
