// Stand-in for the Unity engine's Camera (not the real engine): inert, keeps its settings; world and screen coordinates map one to one.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Camera settings are only stored here. Unlike Unity, Render does nothing, WorldToScreenPoint
    /// and ScreenToWorldPoint give the point back unchanged, and ScreenPointToRay starts at that
    /// point and points along +z.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }

    public class Camera : Behaviour
    {
        [SerializeField] float _orthographicSize = 5f;
        [SerializeField] bool _orthographic;
        [SerializeField] float _fieldOfView = 60f;
        [SerializeField] float _nearClipPlane = 0.3f;
        [SerializeField] float _farClipPlane = 1000f;
        [SerializeField] float _depth;
        [SerializeField] int _cullingMask = -1;
        [SerializeField] CameraClearFlags _clearFlags = CameraClearFlags.Skybox;
        [SerializeField] Color _backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] Rect _rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] RenderTexture _targetTexture;

        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        public static Camera[] allCameras
        {
            get { return FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); }
        }

        public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }
        public bool orthographic { get { return _orthographic; } set { _orthographic = value; } }
        public float fieldOfView { get { return _fieldOfView; } set { _fieldOfView = value; } }
        public float nearClipPlane { get { return _nearClipPlane; } set { _nearClipPlane = value; } }
        public float farClipPlane { get { return _farClipPlane; } set { _farClipPlane = value; } }
        public float depth { get { return _depth; } set { _depth = value; } }
        public int cullingMask { get { return _cullingMask; } set { _cullingMask = value; } }
        public CameraClearFlags clearFlags { get { return _clearFlags; } set { _clearFlags = value; } }
        public Color backgroundColor { get { return _backgroundColor; } set { _backgroundColor = value; } }
        public Rect rect { get { return _rect; } set { _rect = value; } }
        public RenderTexture targetTexture { get { return _targetTexture; } set { _targetTexture = value; } }
        public TransparencySortMode transparencySortMode { get; set; }

        float _aspect;

        // Width over height of the view, unless a caller set its own.
        public float aspect
        {
            get { return _aspect > 0f ? _aspect : pixelRect.height == 0f ? 1f : pixelRect.width / pixelRect.height; }
            set { _aspect = value; }
        }

        public Rect pixelRect
        {
            get { return new Rect(_rect.x * Screen.width, _rect.y * Screen.height, _rect.width * Screen.width, _rect.height * Screen.height); }
            set { _rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }

        public Vector3 WorldToViewportPoint(Vector3 position) { return ScreenToViewportPoint(position); }

        /// <summary>
        /// Unlike Unity, this maps only through pixelRect and not into the world: with the full
        /// rect on an 800×600 screen, the viewport point (0.5, 0.5) gives (400, 300).
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position) { return ViewportToScreenPoint(position); }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width == 0f ? 0f : (position.x - r.x) / r.width, r.height == 0f ? 0f : (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position) { return new Ray(ScreenToWorldPoint(position), Vector3.forward); }

        public void Render() { }
    }
}
