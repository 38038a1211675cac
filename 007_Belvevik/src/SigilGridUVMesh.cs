/*
 * Draws a sigil texture on a square grid mesh that ripples in waves, while its banner parent sways
 * between random rotations. Start is a coroutine: it waits until the SigilManager can render
 * player sigils, rerenders them, and binds the atlas texture. It then builds an N by N vertex grid
 * (N = vertsInSquareSide) from the rect of the atlas sprite big1. CreateNewFlickerTarget picks new
 * wave-shaped targets on a timer, and Update eases the vertices toward them and recalculates
 * normals each frame. Banner rotation runs in Update from the first frame, before the mesh is
 * ready.
 */
using UnityEngine;
using System.Collections;
using Belvevik.Kotr.Services;

public class SigilGridUVMesh : MonoBehaviour
{
    /// <summary>
    /// General form of the nine-grid data: vertsInSquareSide vertices per side in row-major order
    /// (index = row * side + column, row 0 at the bottom), with two triangles per cell.
    /// </summary>
    public class CachedSigilGridData
    {
        public Vector2[] uvs;
        public Vector3[] vertices;
        public int[] indices;
        public int indicesCount;
        private int _quadSqrt;
        private int _vertsInSquareSide;
        /// <summary>
        /// The constructor replaces this with vertsInSquareSide squared.
        /// </summary>
        private int _vertCount = 6 * 6;

        /// <summary>
        /// Only sizes the arrays; CreateDefault fills them. vertsInSquareSide must be at least 2,
        /// because the grid steps divide by side - 1. A side of 6 gives 36 vertices, 25 cells and
        /// 150 indices.
        /// </summary>
        public CachedSigilGridData(int vertsInSquareSide)
        {
            _vertsInSquareSide = vertsInSquareSide;
            _vertCount = vertsInSquareSide * vertsInSquareSide;
            _quadSqrt = _vertsInSquareSide - 1;
            int quadCount = _quadSqrt * _quadSqrt;
            indicesCount = 6 * quadCount;
            uvs = new Vector2[_vertCount];
            vertices = new Vector3[_vertCount];
            indices = new int[indicesCount];
        }

        public void CreateDefault(Rect uvCoordsInner)
        {
            // Step between grid lines in UV space: a width of 0.2 with 6 vertices per side puts
            // the columns 0.04 apart.
            float x = uvCoordsInner.width / _quadSqrt;
            float y = uvCoordsInner.height / _quadSqrt;
            int x2 = 0;
            int z = 0;
            for (; z < _vertsInSquareSide; z++)
            {
                x2 = 0;
                for (; x2 < _vertsInSquareSide; x2++)
                {
                    uvs[z * _vertsInSquareSide + x2] = new Vector2(uvCoordsInner.xMin + x * x2, uvCoordsInner.yMin + y * z);
                }
            }
            // The geometry is always the unit square from -0.5 to 0.5 on x and y, at z 0.
            Rect vert_rect = new Rect(-0.5f, -0.5f, 1, 1);
            float x3 = (vert_rect.xMax - vert_rect.xMin) / _quadSqrt;
            float z2 = (vert_rect.yMax - vert_rect.yMin) / _quadSqrt;
            x2 = 0;
            z = 0;
            for (; z < _vertsInSquareSide; z++)
            {
                x2 = 0;
                for (; x2 < _vertsInSquareSide; x2++)
                {
                    vertices[z * _vertsInSquareSide + x2] = new Vector3(vert_rect.xMin + x3 * x2, vert_rect.yMin + z2 * z, 0);
                }
            }
            x2 = 0;
            z = 0;
            int indexCounter = 0;
            for (; z < _vertsInSquareSide - 1; z++)
            {
                x2 = 0;
                for (; x2 < _vertsInSquareSide - 1; x2++)
                {
                    // With side N, a cell with lower-left vertex a gets triangles (a, a+N, a+1)
                    // and (a+N, a+N+1, a+1). With N = 6, the first cell is (0,6,1) and (6,7,1).
                    indices[indexCounter] = (z + 0) * _vertsInSquareSide + x2 + 0;
                    indices[indexCounter + 1] = (z + 1) * _vertsInSquareSide + x2 + 0;
                    indices[indexCounter + 2] = (z + 0) * _vertsInSquareSide + x2 + 1;
                    indices[indexCounter + 3] = (z + 1) * _vertsInSquareSide + x2 + 0;
                    indices[indexCounter + 4] = (z + 1) * _vertsInSquareSide + x2 + 1;
                    indices[indexCounter + 5] = (z + 0) * _vertsInSquareSide + x2 + 1;
                    indexCounter += 6;
                }
            }
        }
    }

    [SerializeField]
    private MeshRenderer _meshRenderer;
    [SerializeField]
    private MeshFilter _meshFilter;
	public Vector3 rotationVectorAxis;
	public Transform _bannerParent;
    public SigilGridUVMesh.CachedSigilGridData gridData;
    /// <summary>
    /// Must stay fixed once Start has sized the arrays, because CreateNewFlickerTarget reads it on
    /// every call to index them.
    /// </summary>
    public int vertsInSquareSide = 6;
    /// <summary>
    /// Depth of the wave term added on z; larger values push vertices further toward negative z.
    /// </summary>
    public float mainWaveScale = 0.1f;
    private Vector3[] _lerpedVertices;
    private Vector3[] _targetVertPositions;
    private int _vertCount = 36;
    private bool _setupComplete;
    public float LerpSmooth = 0.4f;
	/// <summary>
	/// Degrees per second for RotateTowards, not a lerp fraction.
	/// </summary>
	public float RotationLerpSmooth = 15f;
    public float PickNewFlickerRate = 0.3f;
    public float PickRotationRate = 2;
	
	/// <summary>
	/// Upper bound, in degrees, of each random tilt around rotationVectorAxis.
	/// </summary>
	public float maxRotation = 60;
	private Quaternion _rotationTarget = Quaternion.identity;

    private IEnumerator Start()
    {
        SigilManager manager = ClientSingleton.Instance.SigilLargeManager;

        // Polls once per frame. Nothing below, including _setupComplete, happens until rendering
        // is available.
        while(!manager.IsPlayerSigilRenderingAvailable)
        {
            yield return null;
        }

        manager.RerenderSigils();

        // its important that these are instantiated after the sigil texture is loaded.
        _vertCount = vertsInSquareSide * vertsInSquareSide;
        _lerpedVertices = new Vector3[_vertCount];
        _targetVertPositions = new Vector3[_vertCount];

        // The mesh samples the whole atlas texture; the UVs built below pick out the big1 sprite
        // within it.
        _meshRenderer.material.SetTexture("_MainTex", manager.GetAtlas().spriteMaterial.mainTexture);

        if (this.gridData == null)
        {
            gridData = new SigilGridUVMesh.CachedSigilGridData(vertsInSquareSide);
            var pixelRect = manager.GetAtlas().GetSprite("big1").inner;
            int texWidth = manager.GetAtlas().texture.width;
            int texHeight = manager.GetAtlas().texture.height;
            // Turns the sprite's pixel rect into 0..1 texture coordinates for CreateDefault.
            Rect uvRect = NGUIMath.ConvertToTexCoords(pixelRect, texWidth, texHeight);
            gridData.CreateDefault(uvRect);
        }

        for (int i = 0; i < _vertCount; i++)
        {
            _targetVertPositions[i] = gridData.vertices[i];
            // Both arrays start at the rest shape, so easing begins from the flat grid.
            _lerpedVertices[i] = gridData.vertices[i];
        }

        Mesh mesh = new Mesh();
        mesh.MarkDynamic();
        mesh.vertices = _targetVertPositions;
        mesh.triangles = gridData.indices;
        mesh.uv = gridData.uvs;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();
        _meshFilter.mesh = mesh;

        CreateNewFlickerTarget();
        _setupComplete = true;

        InvokeRepeating("CreateNewFlickerTarget", 0, PickNewFlickerRate);
		// Both invokes name their methods by string. Update also picks a new rotation target
		// whenever the parent is within 5 degrees of the current one, so targets can change sooner
		// than PickRotationRate.
		InvokeRepeating("CreateNewRotationTarget", 0, PickRotationRate);
    }

    public void Update()
    {
		// Runs every frame, even before setup. _rotationTarget starts at identity, so a parent
		// already near identity gets a new target at once.
		if(Mathf.Abs(Quaternion.Angle(_bannerParent.rotation, _rotationTarget)) < 5)
			CreateNewRotationTarget();
		// Turns at most RotationLerpSmooth * deltaTime degrees per frame, which is 0.25 degrees at
		// 60 fps with 15.
		_bannerParent.rotation = Quaternion.RotateTowards(_bannerParent.rotation, _rotationTarget, RotationLerpSmooth * Time.deltaTime);
			
        if (!_setupComplete)
        {
            return;
        }

        for (int i = 0; i < _vertCount; i++)
        {
            _lerpedVertices[i] = Vector3.Lerp(_lerpedVertices[i], _targetVertPositions[i], LerpSmooth * Time.deltaTime);
        }

        Mesh mesh = _meshFilter.mesh;
        mesh.MarkDynamic();
        mesh.vertices = _lerpedVertices;
        // Normals are recomputed every frame so shading follows the moving surface.
        mesh.RecalculateNormals();
    }
	
	private void CreateNewRotationTarget()
	{
		// Random.value spans 0 to 1, so the tilt is between 0 and maxRotation degrees.
		_rotationTarget = Quaternion.AngleAxis(Random.value*maxRotation,rotationVectorAxis);
	}
	
    /// <summary>
    /// Works column by column. Each column c gets its own random phases, and rows 0 through N-2 of
    /// that column (vertex c + row * N) are offset from the rest shape by sine waves. The top row
    /// is never written, so it stays at the rest position copied in Start.
    /// </summary>
    private void CreateNewFlickerTarget()
    {
        float quadSideInv = 1f / (vertsInSquareSide - 1f);
        float waveScale = .1f;
        float offsetWaveScale = 0.1f;
        float zOffsetWaveScale = 0.3f;
        // Two pi, so each sine completes a full period as its phase term goes from 0 to 1.
        float e = 6.28318548f;
        float x = 0,y=0,z=0;
        float rx=0,ry=0,rz=0,csin=0;
        float offset=0;
        for (int c = 0; c < vertsInSquareSide; c++)
        {
            rx = Random.value;
            ry = Random.value;
            rz = Random.value;
            offset = Random.value;
            // p is the start index of the row. The phase term quadSideInv * (i + 1) runs 0.2, 0.4
            // ... 1.0 for N = 6, so each column covers most of one wave period.
            for (int i = 0, p = 0; i < vertsInSquareSide-1; i++, p += vertsInSquareSide)
            {
                x = Mathf.Sin((rx + quadSideInv * (i + 1)) * e) * waveScale;
                y = Mathf.Sin((ry + quadSideInv * (i + 1)) * e) * offsetWaveScale;
                // Uses ry as y does, so the z offset is always three times the y offset.
                z = Mathf.Sin((ry + quadSideInv * (i + 1)) * e) * zOffsetWaveScale;
                // The negated absolute value means this term only ever pushes vertices toward
                // negative z, by up to mainWaveScale.
                csin = -Mathf.Abs(Mathf.Sin((offset + quadSideInv * (i + 1)) * e) * mainWaveScale);

                _targetVertPositions[c + p].x = gridData.vertices[c + p].x + x;
                _targetVertPositions[c + p].y = gridData.vertices[c + p].y + y;
                _targetVertPositions[c + p].z = gridData.vertices[c + p].z + z + csin;
            }
        }
    }
}
