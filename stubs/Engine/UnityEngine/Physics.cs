// Stand-in for the Unity engine's physics (not the real engine): colliders keep their shape values; nothing collides and rays hit nothing.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool _enabled = true;
        [SerializeField] bool _isTrigger;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isTrigger { get { return _isTrigger; } set { _isTrigger = value; } }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 _center;
        [SerializeField] Vector3 _size = Vector3.one;

        public Vector3 center { get { return _center; } set { _center = value; } }
        public Vector3 size { get { return _size; } set { _size = value; } }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 _center;
        [SerializeField] float _radius = 0.5f;

        public Vector3 center { get { return _center; } set { _center = value; } }
        public float radius { get { return _radius; } set { _radius = value; } }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh _sharedMesh;

        public Mesh sharedMesh { get { return _sharedMesh; } set { _sharedMesh = value; } }
        public bool convex { get; set; }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return new RaycastHit[0]; }
    }
}
