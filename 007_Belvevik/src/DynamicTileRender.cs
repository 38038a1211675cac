/*
 * Redraws the world map's dynamic geometry each frame into seven meshes, one per material:
 * influence, font, map atlas, sigil atlas, particle additive, then map atlas and sigil atlas
 * again. DrawChunks first publishes camera and zoom values into DigitBaseTile statics, then lets
 * each visible tile (meshes 0 to 4) or each army marker and debug tile (meshes 5 and 6) write
 * quads into fixed-size arrays. The arrays are sized once per mesh from the screen resolution, and
 * unused vertices are parked far away so the arrays never change length. A font texture rebuild
 * callback sets a flag that makes tiles re-render their text on the next draw.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.WorldMap;
using Belvevik.Shared.Utility;
using UnityEngine;

public class DynamicTileRender
{
    private const int SETTLEMENT_ZOOMED_PIXEL_SIZE = 42;
    private readonly List<int> _oldVertCounts = new List<int>();
    private List<MeshFilter> _generatedMeshFilters;
    private List<Material> _materials;
    private List<Vector3[]> _vertices;
    private List<Vector2[]> _uvs;
    private List<int[]> _triangles;
    private List<Color[]> _colors;
    private int _maxQuadsPerMesh;
    private bool _fontAtlasChanged;
    private bool _fontAtlasChangedWhileChanging;

    /// <summary>
    /// These properties only wrap static fields, so every instance shares the same font material
    /// and atlases.
    /// </summary>
    public Material FontMat
    {
        get { return fontMat; }
        set { fontMat = value; }
    }

    public UIAtlas MapAtlas
    {
        get { return mapAtlas; }
        set { mapAtlas = value; }
    }

    public UIAtlas SigilAtlas
    {
        get { return sigilAtlas; }
        set { sigilAtlas = value; }
    }

    public static Material fontMat;
    public static UIAtlas mapAtlas;
    public static UIAtlas sigilAtlas;
    public bool Ready;

    /// <summary>
    /// The renderer list must hold at least seven entries; positions 0 and 4 supply materials, and
    /// the others receive them.
    /// </summary>
    public DynamicTileRender(List<MeshRenderer> dynamicTileMeshRenderers, int maxQuadsPerMesh, Material fontMat, UIAtlas mapAtlas, UIAtlas sigilAtlas)
    {
        _materials = new List<Material>(dynamicTileMeshRenderers.Count);
        _generatedMeshFilters = new List<MeshFilter>(dynamicTileMeshRenderers.Count);

        FontMat = TileTextRenderer.dynamicFont.material;
        MapAtlas = mapAtlas;
        SigilAtlas = sigilAtlas;
        foreach (var meshRenderer in dynamicTileMeshRenderers)
        {
            _generatedMeshFilters.Add(meshRenderer.GetComponent<MeshFilter>());
        }

        DigitKingdomTile.InfluenceMaterial = dynamicTileMeshRenderers[0].material;
        DigitBaseTile.ParticleAdditiveMaterial = dynamicTileMeshRenderers[4].material;

        // Here fontMat names the constructor parameter, not the static field set from the dynamic
        // font above.
        dynamicTileMeshRenderers[1].material = fontMat;
        dynamicTileMeshRenderers[2].material = mapAtlas.spriteMaterial;
        dynamicTileMeshRenderers[3].material = sigilAtlas == null ? null : sigilAtlas.spriteMaterial;
        dynamicTileMeshRenderers[5].material = mapAtlas.spriteMaterial;
        dynamicTileMeshRenderers[6].material = sigilAtlas == null ? null : sigilAtlas.spriteMaterial;
        // _materials must stay in the same order as the renderers, because DrawChunks uses one
        // index for the material, the mesh filter and every array list.
        _materials.Add(dynamicTileMeshRenderers[0].material);
        _materials.Add(fontMat);
        _materials.Add(mapAtlas.spriteMaterial);
        _materials.Add((sigilAtlas == null ? null : sigilAtlas.spriteMaterial));
        _materials.Add(DigitBaseTile.ParticleAdditiveMaterial);
        _materials.Add(mapAtlas.spriteMaterial);
        _materials.Add((sigilAtlas == null ? null : sigilAtlas.spriteMaterial));

        _vertices = new List<Vector3[]>(_materials.Count);
        _uvs = new List<Vector2[]>(_materials.Count);
        _triangles = new List<int[]>(_materials.Count);
        _colors = new List<Color[]>(_materials.Count);
        // Integer divisions run first: at 1920x1080, 1920/42 = 45 and 1080/42 = 25, giving 1125
        // quads, which is then scaled by the input scale squared and truncated to int.
        _maxQuadsPerMesh = (int)((Screen.currentResolution.width / (SETTLEMENT_ZOOMED_PIXEL_SIZE)) * (Screen.currentResolution.height / (SETTLEMENT_ZOOMED_PIXEL_SIZE)) * Utilities.GetInputScale() * Utilities.GetInputScale());


        Ready = true;
        // Removing before adding keeps this handler from being registered twice on the shared
        // font.
        TileTextRenderer.dynamicFont.textureRebuildCallback -= TextAtlasHasChanged;
        TileTextRenderer.dynamicFont.textureRebuildCallback += TextAtlasHasChanged;
    }

    /// <summary>
    /// A rebuild arriving while the flag is still set also sets the second flag, which keeps
    /// _fontAtlasChanged alive through one more material pass of DrawChunks before it clears.
    /// </summary>
    private void TextAtlasHasChanged()
    {
        if (_fontAtlasChanged)
        {
            _fontAtlasChangedWhileChanging = true;
        }
        _fontAtlasChanged = true;
    }

    public void DrawChunks(List<UITileChunk> chunks, Dictionary<UIPath, DigitArmyMarker> armies, MapRect visibleRect)
    {
        try
        {
            if (!Ready)
                return;

            // The camera values are taken in the local space of mesh 0 and stored on DigitBaseTile
            // before any tile generates data in the loop below.
            Vector3 cameraPos = _generatedMeshFilters[0].transform.InverseTransformPoint(Camera.allCameras[0].transform.position);
            DigitBaseTile.CameraPos = cameraPos * 1000;

            Vector3 v = _generatedMeshFilters[0].transform.InverseTransformPoint(Camera.allCameras[0].ViewportToWorldPoint(new Vector3(0f, 1f)));
            Vector3 m = _generatedMeshFilters[0].transform.InverseTransformPoint(Camera.allCameras[0].ViewportToWorldPoint(new Vector3(1f, 1f)));

            // The width is the local distance between the viewport's top-left and top-right
            // corners.
            DigitBaseTile.CameraWidth = Mathf.Abs(v.x - m.x) * 250;
            DigitBaseTile.zoomLevel = 1f / MapTouchCapture.MapCamera.orthographicSize;
            // InverseLerp maps orthographic size 7 to 0 and size 1 to 1 and clamps outside that
            // range; size 4 gives 0.5, which squaring turns into 0.25.
            DigitBaseTile.zoomLevelNormalized = Mathf.InverseLerp(7, 1, MapTouchCapture.MapCamera.orthographicSize);
            DigitBaseTile.zoomLevelNormalized *= DigitBaseTile.zoomLevelNormalized;
            // The map atlas mesh sits at z -40 while the squared zoom is below 0.5 and at -55
            // above it, so size 4 (0.25) gives -40.
            _generatedMeshFilters[2].transform.localPosition = new Vector3(0f, 0f, DigitBaseTile.zoomLevelNormalized < .5f ? -40f : -55f);

            ClientSingleton.Instance.SigilManager.RenderSigils();
            ClientSingleton.Instance.SigilLargeManager.RenderSigils();

            int index = 0;
            foreach (Material material in _materials)
            {
                int generatedMeshVerts = 0;

                Mesh mesh = _generatedMeshFilters[index].mesh;
    
                int vertCount = 0;
                int trianglesIndex = 0;
                int verticesLength = mesh.vertexCount;
                // A vertex count of zero marks a mesh whose arrays have not been built yet; the
                // Add calls below assume meshes are handled in index order, so list entry i is
                // appended while lists hold i entries.
                if (verticesLength == 0)
                {
                    //reallocating the mesh verts. Cannot clear the mesh because of weird bug
                    _generatedMeshFilters[index].mesh = mesh;

                    var maxQuadsCount = _maxQuadsPerMesh;
                    // Meshes 3 and 6 share the sigil material, so both get a third of the budget
                    // and the particle mesh gets a quarter: with 1125 quads that is 375 and 281.
                    if (SigilAtlas != null && material == SigilAtlas.spriteMaterial)
                        maxQuadsCount /= 3;
                    else if (material == DigitBaseTile.ParticleAdditiveMaterial)
                        maxQuadsCount /= 4;

                    // Each quad takes 4 vertices and 6 triangle indices.
                    var verticesArrayLength = maxQuadsCount * 4;
                    _vertices.Add(new Vector3[verticesArrayLength]);
                    _uvs.Add(new Vector2[verticesArrayLength]);
                    var triangleArrayLength = maxQuadsCount * 6;
                    _triangles.Add(new int[triangleArrayLength]);
                    _colors.Add(new Color[verticesArrayLength]);
                        
                    var triangles = _triangles[index];
                    var colors = _colors[index];
                    // The index pattern is fixed once: vertices v to v+3 form triangles (v, v+1,
                    // v+2) and (v+2, v+1, v+3), so later frames only rewrite positions, colours
                    // and UVs.
                    while (vertCount < verticesArrayLength)
                    {
                        triangles[trianglesIndex] = vertCount;      // 0
                        triangles[trianglesIndex + 1] = vertCount + 1;  // 1
                        triangles[trianglesIndex + 2] = vertCount + 2;  // 2
                        triangles[trianglesIndex + 3] = vertCount + 2;  // 2
                        triangles[trianglesIndex + 4] = vertCount + 1;      // 1
                        triangles[trianglesIndex + 5] = vertCount + 3;      // 3
                        vertCount += 4;
                        trianglesIndex += 6;
                    }

                    // Colours start opaque white.
                    for (var i = 0; i < colors.Length; i++)
                    {
                        colors[i] = new Color(1f, 1f, 1f, 1f);
                    }

                    _oldVertCounts.Add(0);

                    mesh.vertices = _vertices[index];
                    mesh.colors = colors;
                    mesh.uv = _uvs[index];
                    mesh.triangles = _triangles[index];
                }

                Vector3[] vertices = _vertices[index];
                Vector2[] uvs = _uvs[index];
                Color[] meshColors = _colors[index];
                // The array length is passed to every generator as its capacity.
                int vertexSize = _vertices[index].Length;

                // Add our tiles to our veritices & uvs
                if (index <= 4)
                {
                    foreach (UITileChunk chunk in chunks)
                    {
                        foreach (DigitBaseTile tile in chunk.Tiles)
                        {
                            int tileX = tile.GetTilePosition().X;
                            int tileY = tile.GetTilePosition().Y;

                            // This shift only changes the point tested against the visible rect,
                            // not the tile. With the rect wider and taller than 8, a tower at
                            // (10,10) with the view centre at (20,10) is tested at (14,10); when
                            // the rect is smaller and the centre lies within 14 tiles, the centre
                            // itself is tested, so the tower counts as visible.
                            if (tile is DigitTowerTile)
                            {
                                var tilePosition = new Vector2(tileX, tileY);
                                var cameraLookingAt = new Vector2(visibleRect.Left + visibleRect.Width * 0.5f, visibleRect.Top + visibleRect.Height * 0.5f);

                                if (visibleRect.Width > 8 && visibleRect.Height > 8)
                                {
                                    var offset = (cameraLookingAt - tilePosition).normalized * 4;
                                    tileX += Mathf.CeilToInt(offset.x);
                                    tileY += Mathf.CeilToInt(offset.y);
                                }
                                else if ((cameraLookingAt - tilePosition).magnitude < 14f)
                                {
                                    tileX = (int)cameraLookingAt.x;
                                    tileY = (int)cameraLookingAt.y;
                                }

                            }

                            // A tile outside the rect writes no geometry and releases its sigil
                            // sprite.
                            if (visibleRect.Contains(tileX, tileY))
                            {
                                // Because the flag clears after the first material pass below,
                                // text re-rendering is requested while mesh 0 is processed, unless
                                // a second rebuild keeps it set for another pass.
                                if (_fontAtlasChanged)
                                {
                                    tile.ReRenderText = true;
                                }
                                tile.GenerateMeshData(material, ref vertices, ref meshColors, ref uvs, ref generatedMeshVerts, vertexSize);
                            }
                            else
                            {
                                tile.ReleaseSigilSprite();
                            }
                        }
                    }
                }
                else
                {
                    foreach (DigitArmyMarker army in armies.Values)
                    {
                        if (army == null)
                            continue;
                        army.GenerateMeshData(material, ref vertices, ref meshColors, ref uvs, ref generatedMeshVerts, vertexSize);
                    }
                    // debugPoints is static and shared by every instance.
                    foreach (DigitDebugTile dt in debugPoints)
                    {
                        dt.GenerateMeshData(material, ref vertices, ref meshColors, ref uvs, ref generatedMeshVerts, vertexSize);
                    }
                }

                if (!_fontAtlasChangedWhileChanging)
                {
                    _fontAtlasChanged = false;
                }
                _fontAtlasChangedWhileChanging = false;

                var vertsAssignedToMesh = generatedMeshVerts;
                // A mesh that was empty last frame and is still empty keeps its arrays as they
                // are; one that had geometry and now has none still goes on, so its old quads are
                // overwritten with the dummy vertex.
                if (_oldVertCounts[index] == 0 && vertsAssignedToMesh == 0) //optimization, if there is no vertices, do not assign it
                {
                    index++;
                    continue;
                }

                _oldVertCounts[index] = vertsAssignedToMesh;
                //Fill up the unused verts with denormalized dummy (dumb dumb doubles) vertices and put them behind the camera to avoid wasting draw calls.
                //If done this way the mesh has fixed size and wont need full reallocation
                Vector3 dummyVertex = new Vector3(-100000, 0f, 0f);
                // All remaining vertices collapse onto one point far off the map, making their
                // triangles degenerate while the array length, and so the mesh allocation, stays
                // fixed.
                for (; generatedMeshVerts < vertexSize; generatedMeshVerts++)
                {
                    vertices[generatedMeshVerts] = dummyVertex;
                }
                mesh.vertices = vertices;
                mesh.colors = meshColors;
                mesh.uv = uvs;
                mesh.RecalculateBounds(); // This re-calculates the bounds (set to a massive number on .Clear()). Needed or else clipping on TileMesh
                index++;
            }
        }
        catch (System.Exception)
        {
            // Eat it.
        }
    }

    /// <summary>
    /// Drawn in the last two material passes of DrawChunks.
    /// </summary>
    private static List<DigitDebugTile> debugPoints = new List<DigitDebugTile>();

    public static void AddDebugPoint(MapPoint pos)
    {
    }

    public static void AddDebugPoint(MapPoint pos, Color c)
    {
    }

    public static void ClearDebugPoints()
    {
        debugPoints.Clear();
    }
}
