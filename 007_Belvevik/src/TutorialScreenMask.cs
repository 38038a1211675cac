/*
 * Draws a screen-dimming ring mesh around a circular cutout at this object's origin. The ring runs
 * from CutoutSize out to a radius that reaches every corner of the main camera's view, with
 * per-vertex colors fading from InnerColor to OuterColor. Awake finds or creates the MeshFilter,
 * mesh and MeshRenderer. Start builds the mesh, and LateUpdate rebuilds it only when the object
 * moves or the screen size changes. Setup only stores new values, which take effect at the next
 * UpdateMesh.
 */
using UnityEngine;

public class TutorialScreenMask : MonoBehaviour
{
    [SerializeField]
    private int SubdivisionCount = 40;
    [SerializeField]
    private float CutoutSize = 59;
    [SerializeField]
    private Color InnerColor = new Color(0f, 0f, 0f, 132f);
    [SerializeField]
    private Color OuterColor = new Color(0f, 0f, 0f, 255f);
    [SerializeField]
    private float BorderScaleFactor = 1f;

    [SerializeField]
    private Shader _vertexColorBlendShader;


    private MeshFilter _meshFilter;
    private MeshRenderer _meshRenderer;
    private Mesh _mesh;
    /// <summary>
    /// Position and screen size at the last rebuild, compared each LateUpdate to detect when the
    /// mesh is stale.
    /// </summary>
    private Vector3 _oldPosition;
    private int _oldScreenPixelSizeX;
    private int _oldScreenPixelSizeY;

	// -------------------------------------------//
	public void Setup(int subdivisions, float cutoutsize, Color innerColor, Color outerColor, float borderScaleFactor)
	{
        SubdivisionCount = subdivisions;
        CutoutSize = cutoutsize;
        InnerColor = innerColor;
        OuterColor = outerColor;
        BorderScaleFactor = borderScaleFactor;
	}

    void Awake()
    {
        // Runs before Start so that _mesh exists by the time UpdateMesh first clears and fills it.
        AssureRequiredComponentsAreAvailable();
    }
	// -------------------------------------------//

	// Use this for initialization
	void Start ()
    {
		UpdateMesh();
        _oldPosition = transform.position;
        _oldScreenPixelSizeX = Screen.width;
        _oldScreenPixelSizeY = Screen.height;
    }

    void LateUpdate()
    {
        // Rebuilding only on change avoids regenerating vertices and triangles every frame; the
        // cached values are refreshed only after a rebuild.
        if (transform.position != _oldPosition || _oldScreenPixelSizeX != Screen.width || _oldScreenPixelSizeY != Screen.height)
        {
            UpdateMesh();
            _oldPosition = transform.position;
            _oldScreenPixelSizeX = Screen.width;
            _oldScreenPixelSizeY = Screen.height;
        }
    }

	/// <summary>
	/// Sets the cutout to CutoutSize and the border to surround the entire viewport.
	/// </summary>
	public void UpdateMesh()
    {
        // Fewer than eight segments would make a visibly angular cutout, so the count is clamped
        // and written back to the field.
        if (SubdivisionCount < 8)
        {
            SubdivisionCount = 8;
        }

        float depthFromCamera = 10;

        // Viewport corners (0,0) and (1,1) are taken at distance 10 in front of the camera and
        // converted into this object's local space, so the radii below are in mesh units.
        Vector3 leftCornerOfCameraView = gameObject.transform.InverseTransformPoint(Camera.main.ViewportToWorldPoint(new Vector3(0, 0, depthFromCamera)));
        Vector3 rightCornerOfCameraView = gameObject.transform.InverseTransformPoint(Camera.main.ViewportToWorldPoint(new Vector3(1, 1, depthFromCamera)));

        // The other two corners are formed by swapping the x and y of the two corners already
        // found, giving all four corners of the view.
        Vector3 topLeftCornerOfCameraView = new Vector3(rightCornerOfCameraView.x, leftCornerOfCameraView.y, 0);
        Vector3 bottomRightCornerOfCameraView = new Vector3(leftCornerOfCameraView.x, rightCornerOfCameraView.y, 0);
        
        float bRCoVsqrMag = bottomRightCornerOfCameraView.sqrMagnitude;
        float rCoVsqrMag = rightCornerOfCameraView.sqrMagnitude;
        
        float diagLengthPosY = bRCoVsqrMag > rCoVsqrMag ? bottomRightCornerOfCameraView.magnitude : rightCornerOfCameraView.magnitude;

        float tLCoVsqrMag = topLeftCornerOfCameraView.sqrMagnitude;
        float lCoVsqrMag = leftCornerOfCameraView.sqrMagnitude;

        float diagLengthNegY = tLCoVsqrMag > lCoVsqrMag ? topLeftCornerOfCameraView.magnitude : leftCornerOfCameraView.magnitude;

        // The outer radius is the largest distance from the local origin to any of the four
        // corners, so the ring covers the whole view wherever the cutout sits; BorderScaleFactor
        // then pushes it further out.
        float distanceForOuterBorder = (diagLengthPosY > diagLengthNegY) ? diagLengthPosY : diagLengthNegY; // longest diagonal length is used to get the distance for the center-borders 
        
        distanceForOuterBorder *= BorderScaleFactor; // increase border further out

        _mesh.Clear();

        // visual representation of logic
        //               top
        //      +40,+40   |   -40,+40
        //      _         |         _
        //       \        |        /
        //        \       |       /
        //         \ +10  |  -10 /
        //          \_____|_____/
        //          |     |     |
        //    left -------0-------- right
        //          |_____|_____|
        //         / -10  |  +10 \
        //+40,-40 /       |       \ -40,-40
        //       /        |        \
        //      /_        |         \_
        //    +40,-40     |    -40,-40
        //               low 
        Vector3[] vertices = new Vector3[SubdivisionCount * 2];
        Color32[] colors = new Color32[vertices.Length];

        // Example: with 40 subdivisions each step is 9 degrees and the arrays hold 80 vertices.
        float deltaDegree = 360.0f / SubdivisionCount;

        // calculate all the vertecies, using generative x and y; color is set depending on distance
        int i = 0;

        float x = 0;
        float y = 0;

        float d = 0;
        // Each pass adds one inner vertex on the cutout circle and one outer vertex at the same
        // angle, so even indices are inner and odd indices are outer.
        while (i < vertices.Length)
        {
            x = Mathf.Cos(d * Mathf.Deg2Rad);
            y = Mathf.Sin(d * Mathf.Deg2Rad);
            vertices[i] = new Vector3(x, y, 0) * CutoutSize;
            colors[i] = InnerColor;
            ++i;
            vertices[i] = new Vector3(x, y, 0) * distanceForOuterBorder;
            colors[i] = OuterColor;
            ++i;
            d += deltaDegree;
        }

        _mesh.vertices = vertices;
        _mesh.colors32 = colors;

        // calculate triangels
        int[] triangles = new int[vertices.Length * 3];

        // The relation between indexable vertex :: vertexTriangleIndex
        // 0 :: 0
        // 1 :: ~
        // 2 :: 1
        // 3 :: ~
        // 4 :: 2

        int vTi = 0;
        // Each pass builds one quad of two triangles from inner and outer vertices at angle k and
        // k+1. There are SubdivisionCount - 1 passes, so every segment but the closing one is
        // covered.
        for (int j = 0; j < triangles.Length - 6; j += 6) // all except last step, the last triangle part
        {

            triangles[j] = vTi;
            triangles[j + 1] = vTi + 2;
            triangles[j + 2] = vTi + 1;
            triangles[j + 3] = vTi + 2;
            triangles[j + 4] = vTi + 3;
            triangles[j + 5] = vTi + 1;
            vTi += 2;
        }

        int lastTri = triangles.Length - 6;

        // The closing quad joins the last inner/outer pair back to vertices 0 and 1 to seal the
        // ring; the center is left without triangles, which forms the transparent hole.
        int lv = vertices.Length - 2; // last vertex in the row
        triangles[lastTri] = lv;
        triangles[lastTri + 1] = 0;
        triangles[lastTri + 2] = lv + 1;
        triangles[lastTri + 3] = 0;
        triangles[lastTri + 4] = 1;
        triangles[lastTri + 5] = lv + 1;

        _mesh.triangles = triangles;
        _mesh.RecalculateNormals();
        _mesh.RecalculateBounds();
    }

    private void AssureRequiredComponentsAreAvailable()
    {
        // A newly added MeshFilter gets a fresh named mesh; an existing one supplies its current
        // mesh instead.
        _meshFilter = gameObject.GetComponent<MeshFilter>();
        if (_meshFilter == null)
        {
            _meshFilter = gameObject.AddComponent<MeshFilter>();
            _mesh = new Mesh();
            _mesh.name = "ScreenMaskMesh";
            _meshFilter.mesh = _mesh;
        }
        else
        {
            _mesh = _meshFilter.mesh;
        }

        // Hack to look for the meshrenderer since it occasionally isn't initialized when _meshFilter is
        _meshRenderer = gameObject.GetComponent<MeshRenderer>();
        // A missing renderer is added with a material built from the assigned vertex-color shader,
        // so the mesh's vertex colors decide what is drawn.
        if (_meshRenderer == null)
        {
            MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
                Material material = new Material(_vertexColorBlendShader);
            meshRenderer.material = material;
        }
    }
}
