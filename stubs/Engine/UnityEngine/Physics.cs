// Stand-in for the Unity engine's physics (not the real engine): colliders keep their shape values; nothing collides and rays hit nothing.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool _enabled = true;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 _center;
        [SerializeField] Vector3 _size = Vector3.one;

        public Vector3 center { get { return _center; } set { _center = value; } }
        public Vector3 size { get { return _size; } set { _size = value; } }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh _sharedMesh;

        public Mesh sharedMesh { get { return _sharedMesh; } set { _sharedMesh = value; } }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
    }
}
