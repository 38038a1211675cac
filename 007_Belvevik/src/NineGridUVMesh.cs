/*
 * Draws a quad split into a 4 by 4 vertex grid (nine cells) that shows one pixel rectangle of a
 * texture and keeps changing its shape at random. Start builds or reuses CachedNineGridData and
 * loads its vertices, triangles and UVs into a new dynamic mesh. It then calls
 * CreateNewFlickerTarget every PickNewFlickerRate seconds to pick fresh target positions. Update
 * eases the drawn vertices toward those targets each frame. gridData.vertices stays the rest shape
 * that every new target is derived from.
 */
using UnityEngine;
using Belvevik.Kotr.Services;

public class NineGridUVMesh : MonoBehaviour
{
    /// <summary>
    /// Rest geometry for the grid: 16 vertices in row-major order (index = row * 4 + column, row 0
    /// at the bottom), their UVs in the same order, and 54 indices for 18 triangles, two per cell.
    /// </summary>
    public class CachedNineGridData
    {
        public Vector2[] uvs = new Vector2[16];
        public Vector3[] vertices = new Vector3[16];
        public int[] indices = new int[54];

        public CachedNineGridData()
        {
        }

        /// <summary>
        /// Fills all three arrays; the arrays from the field initializers are replaced, not written
        /// into. uvCoordsInner is in normalized texture space, and each axis is cut at about one
        /// third and two thirds of its span. Example: a rect at x 0.25 with width 0.5 gives UV
        /// columns of about 0.25, 0.4167, 0.5833 and 0.75.
        /// </summary>
        public void CreateDefault(Rect uvCoordsInner)
        {
            float x = uvCoordsInner.width * 0.3333f;
            float y = uvCoordsInner.height * 0.3333f;
            this.uvs = new Vector2[]{new Vector2(uvCoordsInner.xMin, uvCoordsInner.yMin), new Vector2(uvCoordsInner.xMin + x, uvCoordsInner.yMin), new Vector2(uvCoordsInner.xMax - x, uvCoordsInner.yMin), new Vector2(uvCoordsInner.xMax, uvCoordsInner.yMin), new Vector2(uvCoordsInner.xMin, uvCoordsInner.yMin + y), new Vector2(uvCoordsInner.xMin + x, uvCoordsInner.yMin + y), new Vector2(uvCoordsInner.xMax - x, uvCoordsInner.yMin + y), new Vector2(uvCoordsInner.xMax, uvCoordsInner.yMin + y), new Vector2(uvCoordsInner.xMin, uvCoordsInner.yMax - y), new Vector2(uvCoordsInner.xMin + x, uvCoordsInner.yMax - y), new Vector2(uvCoordsInner.xMax - x, uvCoordsInner.yMax - y), new Vector2(uvCoordsInner.xMax, uvCoordsInner.yMax - y), new Vector2(uvCoordsInner.xMin, uvCoordsInner.yMax), new Vector2(uvCoordsInner.xMin + x, uvCoordsInner.yMax), new Vector2(uvCoordsInner.xMax - x, uvCoordsInner.yMax), new Vector2(uvCoordsInner.xMax, uvCoordsInner.yMax)};
            // Vertices always span a unit square centred on the object's origin, from -0.5 to 0.5
            // on x and y with z at 0, whatever the UV rect is. The inner grid lines fall at about
            // -0.1667 and 0.1667.
            Rect vert_rect = new Rect(-0.5f, -0.5f, 1, 1);
            float x2 = (vert_rect.xMax - vert_rect.xMin) * 0.3333f;
            float z = (vert_rect.yMax - vert_rect.yMin) * 0.3333f;
            this.vertices = new Vector3[]{new Vector3(vert_rect.xMin, vert_rect.yMin, 0), new Vector3(vert_rect.xMin + x2, vert_rect.yMin, 0), new Vector3(vert_rect.xMax - x2, vert_rect.yMin, 0), new Vector3(vert_rect.xMax, vert_rect.yMin, 0), new Vector3(vert_rect.xMin, vert_rect.yMin + z, 0), new Vector3(vert_rect.xMin + x2, vert_rect.yMin + z, 0), new Vector3(vert_rect.xMax - x2, vert_rect.yMin + z, 0), new Vector3(vert_rect.xMax, vert_rect.yMin + z, 0), new Vector3(vert_rect.xMin, vert_rect.yMax - z, 0), new Vector3(vert_rect.xMin + x2, vert_rect.yMax - z, 0), new Vector3(vert_rect.xMax - x2, vert_rect.yMax - z, 0), new Vector3(vert_rect.xMax, vert_rect.yMax - z, 0), new Vector3(vert_rect.xMin, vert_rect.yMax, 0), new Vector3(vert_rect.xMin + x2, vert_rect.yMax, 0), new Vector3(vert_rect.xMax - x2, vert_rect.yMax, 0), new Vector3(vert_rect.xMax, vert_rect.yMax, 0)};
            // A cell with lower-left vertex a gets triangles (a, a+4, a+1) and (a+4, a+5, a+1), so
            // the first cell is (0,4,1) and (4,5,1). All 18 triangles share this winding.
            this.indices = new int[]{0, 4, 1, 4, 5, 1, 1, 5, 2, 5, 6, 2, 2, 6, 3, 6, 7, 3, 4, 8, 5, 8, 9, 5, 5, 9, 6, 9, 10, 6, 6, 10, 7, 10, 11, 7, 8, 12, 9, 12, 13, 9, 9, 13, 10, 13, 14, 10, 10, 14, 11, 14, 15, 11};
        }
    }

    [SerializeField]
    private Rect _PixelRect;
    [SerializeField]
    private MeshRenderer _meshRenderer;
    [SerializeField]
    private MeshFilter _meshFilter;
    /// <summary>
    /// Start builds the default grid only when this is still null, so a grid assigned beforehand is
    /// used as given.
    /// </summary>
    public NineGridUVMesh.CachedNineGridData gridData;
    private bool _setupComplete;
    /// <summary>
    /// This is what is drawn each frame. It is only written in Update, so it starts at all zeros
    /// and the mesh eases out from the origin during the first frames.
    /// </summary>
    private Vector3[] lerpedVertices = new Vector3[16];
    /// <summary>
    /// Random goal positions written by CreateNewFlickerTarget. Start also uses this array as the
    /// mesh's first vertex array.
    /// </summary>
    private Vector3[] _targetVertPositions = new Vector3[16];
    /// <summary>
    /// Divisor that turns _PixelRect from pixels into 0..1 UVs; a 256-pixel-wide rect with 1024
    /// gives a UV width of 0.25.
    /// </summary>
    public float TextureSize = 1024;
    /// <summary>
    /// Per-second easing rate. Update lerps by LerpSmooth * deltaTime, which is about 0.0117 per
    /// frame at 60 fps with 0.7. Vector3.Lerp clamps the factor at 1.
    /// </summary>
    public float LerpSmooth = 0.7f;
    /// <summary>
    /// Read only once, when Start schedules the repeating call, so later changes have no effect.
    /// </summary>
    public float PickNewFlickerRate = 0.2f;

    private void Start()
    {
        if (this.gridData == null)
        {
            // Dividing every component of the pixel rect by TextureSize gives the normalized rect
            // that CreateDefault expects.
            gridData = new NineGridUVMesh.CachedNineGridData();
            gridData.CreateDefault(new Rect(_PixelRect.x/ TextureSize, _PixelRect.y / TextureSize, _PixelRect.width / TextureSize, _PixelRect.height / TextureSize));
        }
        for (int i = 0; i < 16; i++)
        {
            _targetVertPositions[i] = gridData.vertices[i];
        }

        Mesh mesh = new Mesh();
        // Marks the mesh for frequent updates, since Update rewrites its vertices every frame.
        mesh.MarkDynamic();
        mesh.vertices = _targetVertPositions;
        mesh.triangles = gridData.indices;
        mesh.uv = gridData.uvs;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        mesh.Optimize();
        _meshFilter.mesh = mesh;

        // One target is picked right away, and the repeating invoke keeps replacing it.
        CreateNewFlickerTarget();
        // Update does nothing until this is set, so it never touches the mesh before Start has
        // built it.
        _setupComplete = true;

        // The method is named by string, so renaming CreateNewFlickerTarget also requires changing
        // this text.
        InvokeRepeating("CreateNewFlickerTarget", 0, PickNewFlickerRate);
    }

    public void Update()
    {
        if (!_setupComplete)
        {
            return;
        }

        for (int i = 0; i < 16; i++)
        {
            // Each vertex moves a fixed fraction of its remaining distance, so motion slows as it
            // nears the target. With a factor of 0.0117, a vertex 0.3 away moves about 0.0035 this
            // frame.
            lerpedVertices[i] = Vector3.Lerp(lerpedVertices[i], _targetVertPositions[i], LerpSmooth * Time.deltaTime);
        }

        // Reads back the mesh assigned in Start and replaces its whole vertex array; triangles and
        // UVs are unchanged.
        Mesh mesh = _meshFilter.mesh;
        mesh.MarkDynamic();
        mesh.vertices = lerpedVertices;
    }

    /// <summary>
    /// Builds a new target from the rest shape. It applies one random horizontal scale to every
    /// vertex, a vertical lift that grows by row, and one shared random shift to the four inner
    /// vertices only.
    /// </summary>
    private void CreateNewFlickerTarget()
    {
        // A random point within radius 0.5, applied only to inner vertices 5, 6, 9 and 10.
        Vector2 vert_offsetOuter = Random.insideUnitCircle * 0.5f;
        // Horizontal scale between 0.75 and 1.2, so the shape narrows or widens around x = 0.
        float xscale = 0.75f + Random.value * 0.45f;
        // Lift step between 0 and 0.2. Row 0 gets no lift, rows 1 and 2 get one and two steps, and
        // the top row gets three. With f2 = 0.1, the top edge rises from 0.5 to 0.8.
        float f2 = Random.value * 0.2f;
        // The bottom row keeps its rest y, so that edge stays on its baseline and only stretches
        // sideways.
        _targetVertPositions[0].y = gridData.vertices[0].y;
        _targetVertPositions[0].x = gridData.vertices[0].x * xscale;
        _targetVertPositions[1].y = gridData.vertices[1].y;
        _targetVertPositions[1].x = gridData.vertices[1].x * xscale;
        _targetVertPositions[2].y = gridData.vertices[2].y;
        _targetVertPositions[2].x = gridData.vertices[2].x * xscale;
        _targetVertPositions[3].y = gridData.vertices[3].y;
        _targetVertPositions[3].x = gridData.vertices[3].x * xscale;
        _targetVertPositions[4].y = gridData.vertices[4].y + f2 * 1f;
        _targetVertPositions[4].x = gridData.vertices[4].x * xscale;
        _targetVertPositions[7].y = gridData.vertices[7].y + f2 * 1f;
        _targetVertPositions[7].x = gridData.vertices[7].x * xscale;
        _targetVertPositions[8].y = gridData.vertices[8].y + f2 * 2f;
        _targetVertPositions[8].x = gridData.vertices[8].x * xscale;
        _targetVertPositions[11].y = gridData.vertices[11].y + f2 * 2f;
        _targetVertPositions[11].x = gridData.vertices[11].x * xscale;
        _targetVertPositions[12].x = gridData.vertices[12].x * xscale;
        _targetVertPositions[12].y = gridData.vertices[12].y + f2 * 3f;
        _targetVertPositions[13].x = gridData.vertices[13].x * xscale;
        _targetVertPositions[13].y = gridData.vertices[13].y + f2 * 3f;
        _targetVertPositions[14].x = gridData.vertices[14].x * xscale;
        _targetVertPositions[14].y = gridData.vertices[14].y + f2 * 3f;
        _targetVertPositions[15].x = gridData.vertices[15].x * xscale;
        _targetVertPositions[15].y = gridData.vertices[15].y + f2 * 3f;
        // Inner vertices are shifted before scaling, so the shift is scaled too. Vertex 5 rests at
        // about (-0.1667, -0.1667); with offset (0.2, 0.1), xscale 1 and f2 0.1, its target is
        // about (0.0333, 0.0333).
        _targetVertPositions[5].x = (gridData.vertices[5].x + vert_offsetOuter.x) * xscale;
        _targetVertPositions[5].y = gridData.vertices[5].y + vert_offsetOuter.y + f2 * 1f;
        _targetVertPositions[6].x = (gridData.vertices[6].x + vert_offsetOuter.x) * xscale;
        _targetVertPositions[6].y = gridData.vertices[6].y + vert_offsetOuter.y + f2 * 1f;
        _targetVertPositions[9].x = (gridData.vertices[9].x + vert_offsetOuter.x) * xscale;
        _targetVertPositions[9].y = gridData.vertices[9].y + vert_offsetOuter.y + f2 * 2f;
        _targetVertPositions[10].x = (gridData.vertices[10].x + vert_offsetOuter.x) * xscale;
        _targetVertPositions[10].y = gridData.vertices[10].y + vert_offsetOuter.y + f2 * 2f;
    }
}
