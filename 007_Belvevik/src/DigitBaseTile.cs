/*
 * Abstract base for world-map tiles that write their own quads into caller-supplied vertex, color
 * and UV buffers, with one GenerateMeshData call per material (font, sprite or sigil). It holds
 * the materials and atlases and turns a tile's map point into a position relative to the grid's
 * upper-left corner. Static camera and zoom values are shared by every tile. Nested helpers cache
 * sprite quads, ring geometry, a fade-in and particle arrays, while UpdateBlending and LinearMap
 * supply the fade and the zoom-dependent scaling that subclasses use.
 */
using Belvevik.Kotr.Model.WorldMap;
using UnityEngine;

using Belvevik.Shared.Utility;
using UnityEngine.Serialization;

public abstract class DigitBaseTile {
    /// <summary>
    /// One map point step equals 128 units, so tile (12,5) in a grid whose upper-left is (10,3)
    /// sits at (256, −256, 0); Y is negated so rows go downward.
    /// </summary>
    public const float TilePixelWidth = 128.0f;

    /// <summary>
    /// Builds a ring out of quads, each spanning the angles from i/quads to (i+1)/quads of a full
    /// turn. Vertices 2 and 3 lie at the start angle (inner, outer) and 1 and 0 at the end angle
    /// (outer, inner), so quads = 4 gives four 90° segments.
    /// </summary>
    protected class CachedDiskData
    {
        public Vector3[] vertices;

        public void FillData(int quads, float innersize, float outerSize)
        {
            vertices = new Vector3[quads * 4];
            for (int i = 0; i < quads; ++i)
            {
                float concreteAngle = (2f * Mathf.PI) * i / quads;

                float x = Mathf.Cos(concreteAngle);
                float y = Mathf.Sin(concreteAngle);

                vertices[(i * 4) + 2] = new Vector3(innersize * x, innersize * y, 0f);
                vertices[(i * 4) + 3] = new Vector3(outerSize * x, outerSize * y, 0f);

                concreteAngle = (2f * Mathf.PI) * (i + 1) / quads;

                x = Mathf.Cos(concreteAngle);
                y = Mathf.Sin(concreteAngle);

                vertices[(i * 4) + 1] = new Vector3(outerSize * x, outerSize * y, 0f);
                vertices[(i * 4) + 0] = new Vector3(innersize * x, innersize * y, 0f);
            }
        }
    }

    /// <summary>
    /// An independent fade-in for one drawable: if more than 0.5 s passes between draws, alpha
    /// resets to 0 and climbs 2 per second, reaching full in 0.5 s.
    /// </summary>
    public class AlphaLerp
    {
        protected float alpha;
        protected bool  blending;
        protected float lastDrawn = -2f;  //so it doesn't start out faded

        public AlphaLerp() { }

        public float Alpha { get { return alpha; } set { alpha = value; } }
        /// <summary>
        /// Call this once per frame per drawable, because each call stamps lastDrawn and advances
        /// the fade. The returned alpha is baseAlpha times the fade alpha.
        /// </summary>
        public Color CalculateColor(Color white, float baseAlpha)
        {
            Color color = SetColorAlpha(white, baseAlpha * alpha);

            if(Time.time - lastDrawn > 0.5f && !blending)
            {
                alpha = 0f;
                blending = true;
            }
            lastDrawn = Time.time;

            if (blending)
            {
                //starts blending
                alpha = Mathf.Clamp01(alpha + Time.deltaTime * 2);
                color = SetColorAlpha(white, baseAlpha * alpha);

                // The exact comparison works because Clamp01 returns exactly 1 once the sum passes
                // it.
                if (alpha == 1f)
                {
                    blending = false;
                }
            }

            return color;
        }
    }

    /// <summary>
    /// A fixed-size particle array, of which ParticleCount entries are in use, plus an unflipped
    /// sprite quad filled once at construction.
    /// </summary>
    public class TileParticleSystem
    {
        public ParticleSystem.Particle[] Particles;
        public int ParticleCount;
        public string ParticleSpriteName;
        public CachedSpriteData Sprite;

        public TileParticleSystem(int maxParticles, string spriteName, UIAtlas atlas)
        {
            Particles = new ParticleSystem.Particle[maxParticles];
            ParticleSpriteName = spriteName;
            Sprite = new CachedSpriteData();
            Sprite.FillData(atlas.GetSprite(spriteName), atlas, false);
        }
    }

    /// <summary>
    /// A four-vertex quad in pixel units with matching UVs. Index order is top-right, bottom-right,
    /// top-left, bottom-left, and the quad is centered horizontally before padding is applied.
    /// </summary>
    public class CachedSpriteData
    {
        protected UIAtlas.Sprite _sprite;

        public Vector2[] uvs = new Vector2[4];

        public Vector3[] vertices = new Vector3[4];

        public CachedSpriteData() { }

        public void FillData(UIAtlas.Sprite sprite, UIAtlas atlas, bool flip = false)
        {
            // A null sprite leaves the previous quad unchanged, which is all zeros if the quad was
            // never filled.
            if (sprite == null)
            {
                return;
            }

            // If there is no sprite, or if there is no change
            if (_sprite != null && sprite == _sprite && sprite.inner == _sprite.inner)
            {
                // A call with the same sprite and inner rect but a different flip value also
                // returns here, so the flip of the earlier fill stays.
                return;
            }
            
            // Save the specified sprite
            _sprite         = sprite;

            Rect  rectUv, pixelSize;
            
            Texture texture = atlas.spriteMaterial.mainTexture;
            // In TexCoords mode the atlas stores rects as normalized UVs, so the pixel size is
            // derived from the outer rect. Otherwise the rects are in pixels and the UVs are
            // computed from the inner rect.
            if (atlas.coordinates == UIAtlas.Coordinates.TexCoords)
            {
                rectUv      = sprite.inner;
                pixelSize   = NGUIMath.ConvertToPixels(sprite.outer, texture.width, texture.height, true);
            }
            else
            {
                pixelSize   = sprite.outer;
                rectUv      = NGUIMath.ConvertToTexCoords(sprite.inner, texture.width, texture.height);
            }
            // Take the resize setting into account if the sprite is an HD sprite
            if (sprite.isHDAsset)
            {
                // HD sprites only enlarge the quad; the UVs stay as read from the atlas.
                pixelSize.width     *= sprite.HDmodifer;
                pixelSize.height    *= sprite.HDmodifer;
            }

            // UV corners line up with the vertex order: index 0 gets the maximum corner
            // (top-right) and index 3 the minimum.
            Vector2 minUv = new Vector2(rectUv.xMin, rectUv.yMin);
            Vector2 maxUv = new Vector2(rectUv.xMax, rectUv.yMax);

            uvs[0]          = maxUv;
            uvs[1]          = new Vector2(maxUv.x, minUv.y);
            uvs[2]          = new Vector2(minUv.x, maxUv.y);
            uvs[3]          = minUv;
            
            // Flipping swaps the left and right UVs, mirroring the image horizontally.
            if (flip)
            {
                uvs[0]      = new Vector2(minUv.x, maxUv.y);
                uvs[1]      = minUv;
                uvs[2]      = maxUv;
                uvs[3]      = new Vector2(maxUv.x, minUv.y);
            }

            // changed these to account for the center pivot for ngui3
            vertices[0]     = new Vector3( pixelSize.width*0.5f, pixelSize.height,  0f);
            vertices[1]     = new Vector3( pixelSize.width*0.5f, 0,                 0f);
            vertices[2]     = new Vector3(-pixelSize.width*0.5f, pixelSize.height,  0f);
            vertices[3]     = new Vector3(-pixelSize.width*0.5f, 0,                 0f);

            // Applying padding directly to the vertices.
            for (int i = 0; i < vertices.Length; i++)
            {
                if (!flip)
                {
                    // Padding values are fractions of the sprite's size. With no padding, y shifts
                    // by −height/2, so the quad spans −h/2..h/2 and is centered. A paddingLeft of
                    // 0.1 on a 100-wide sprite moves it +5 in x, and the flipped branch negates
                    // this x shift to match the mirrored UVs.
                    vertices[i] += new Vector3(((-sprite.paddingRight + sprite.paddingLeft) * pixelSize.width) * 0.5f, (-1f + sprite.paddingBottom - sprite.paddingTop) * 0.5f * pixelSize.height, 0f);
                }
                else
                {
                    vertices[i] += new Vector3(((-sprite.paddingRight + sprite.paddingLeft) *pixelSize.width) *-0.5f, (-1f + sprite.paddingBottom - sprite.paddingTop) * 0.5f * pixelSize.height, 0f);
                }
            }
        }
        /// <summary>
        /// Scales in place, so repeated calls compound; a later FillData with a new sprite
        /// overwrites the result.
        /// </summary>
        public void ScaleVerts(float scale)
        {
            for (int i=0;i<vertices.Length;++i)
            {
                vertices[i] *= scale;
            }
        }
    }

    public UnityEngine.Material FontMaterial;
    public UnityEngine.Material SigilMaterial;
    public UnityEngine.Material SpriteMaterial;

    public UIAtlas SpriteAtlas;
    public UIAtlas SigilAtlas;

    protected CachedSpriteData _sigilData;
    /// <summary>
    /// Static, so one value applies to every tile. Subclasses divide offsets by zoomLevel and use
    /// zoomLevelNormalized as LinearMap input.
    /// </summary>
    public static UnityEngine.Vector3 CameraPos = UnityEngine.Vector3.zero;
    public static float CameraWidth = 0f;
    public static float zoomLevel        = 1f;
    public static float zoomLevelNormalized = 1f;

    /// <summary>
    /// True while UpdateBlending is raising alpha toward 1.
    /// </summary>
    protected bool blendingIn;

    protected static readonly Color white = new Color(1f, 1f, 1f, 1f);

    protected bool       hasMadeSigilRequest;
    protected MapPoint GridUpperLeft;
    protected MapPoint TilePosition;
    protected Vector3 GridRelativeWorldPos;

    public static Material ParticleAdditiveMaterial { get; set; }

    /// <summary>
    /// Each material comes from its atlas; with a null atlas the material stays null, and that
    /// material's pass matches none of the subclass branches.
    /// </summary>
    public DigitBaseTile(MapPoint tilePos, MapPoint gridUpperLeft, Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas)
    {
        TilePosition = tilePos;
        GridUpperLeft = gridUpperLeft;
        GridRelativeWorldPos = new Vector3(TilePosition.X - GridUpperLeft.X, -(TilePosition.Y - GridUpperLeft.Y), 0) * TilePixelWidth;
        FontMaterial = fontMat;
        SpriteAtlas = spriteAtlas;
        SigilAtlas = sigilAtlas;

        if (SpriteAtlas != null)
        {
            SpriteMaterial = SpriteAtlas.spriteMaterial;
        }

        if (SigilAtlas != null)
        {
            SigilMaterial = SigilAtlas.spriteMaterial;
        }
    }

    public MapPoint GetTilePosition()
    {
        return TilePosition;
    }

    public void SetTilePosition(MapPoint tilePosition, MapPoint gridUpperLeft)
    {
        TilePosition = tilePosition;
        GridUpperLeft = gridUpperLeft;
        GridRelativeWorldPos = new Vector3(TilePosition.X - GridUpperLeft.X, -(TilePosition.Y - GridUpperLeft.Y), 0) * TilePixelWidth;
    }

    /// <summary>
    /// Keeps the current GridUpperLeft and recomputes only the relative position.
    /// </summary>
    public void SetTilePosition(MapPoint tilePosition) {
        TilePosition = tilePosition;
        GridRelativeWorldPos = new Vector3(TilePosition.X - GridUpperLeft.X, -(TilePosition.Y - GridUpperLeft.Y), 0) * TilePixelWidth;
    }

	#region DigitBaseTile

    public abstract void GenerateMeshData(UnityEngine.Material material, ref UnityEngine.Vector3[] vertBuffer, ref UnityEngine.Color[] colorBuffer, ref UnityEngine.Vector2[] UvBuffer, ref int index, int maxIndex);

    #endregion

    #region Non-Mandatory Overrides
 
    /// <summary>
    /// DigitCRTTile rebuilds its level text only while this is true and clears it after each font
    /// pass.
    /// </summary>
    public bool ReRenderText = true;

    /// <summary>
    /// The large negative start makes the first UpdateBlending see a gap over 0.5 s, so each tile
    /// fades in from zero.
    /// </summary>
    protected float lastRenderTime = -10f;

    protected UnityEngine.Color spriteColor = UnityEngine.Color.white;

    protected float alpha = 1f;

#endregion

    #region Helpers

    /// <summary>
    /// Maps inVal from one range to another and clamps the result. Either range may run downward,
    /// and equal input bounds return outFrom. For example, LinearMap(0.35, 0.7, 0, 1, 4) = 1 + 0.5
    /// × 3 = 2.5.
    /// </summary>
    protected float LinearMap(float inVal, float inFrom, float inTo, float outFrom, float outTo)
    {
        float percentage = inFrom != inTo ? (inVal - inFrom)/(inTo-inFrom) : 0f;
        float output = outFrom + percentage * (outTo - outFrom);

        output = outFrom<outTo ? Mathf.Clamp(output, outFrom, outTo) : Mathf.Clamp(output, outTo, outFrom);
        return output;
    }

    //old armies and cts override this method
    public virtual void ReleaseSigilSprite() {
        // The base version only clears the request flag.
        hasMadeSigilRequest = false;
    }

    protected static Color SetColorAlpha(Color c, float alpha)
    {
        return new Color(c.r, c.g, c.b, alpha);
    }

    /// <summary>
    /// A gap of more than 0.5 s since the last call restarts alpha at 0, which then rises 0.6 per
    /// second and so takes about 1.7 s to reach full. Every call resets spriteColor to white with
    /// the current alpha.
    /// </summary>
    protected void UpdateBlending() {
        //letter clips when camera animates (so default it to blend)
        if (Time.time - lastRenderTime > 0.5f && !blendingIn) {
            alpha = 0f;
            blendingIn = true;
        }
        lastRenderTime = Time.time;

        if (blendingIn) {
            //starts blending
            alpha = Mathf.Clamp01(alpha + Time.smoothDeltaTime * 0.6f);
            // Blending stops once alpha reaches exactly 1, because Clamp01 caps it there.
            if (alpha == 1f) {
                blendingIn = false;
            }
        }

        spriteColor = SetColorAlpha(Color.white, alpha);
    }

    /// <summary>
    /// worldPos.z is used as a rotation in degrees about the forward axis, not as depth, and the
    /// quad is dropped without a write when fewer than five slots remain.
    /// </summary>
    protected void RenderSpriteWorldSpace(Vector3 worldPos, Color c, CachedSpriteData spriteData, ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex)
    {
        float rotation = worldPos.z;
        Vector3 position = new Vector3(worldPos.x, worldPos.y, 0f);
        
        Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(rotation, Vector3.forward), Vector3.one);
            
        
        if (index + 4 < maxIndex)
        {
            for (int i = 0; i < 4; i++)
            {
                UvBuffer[index] = spriteData.uvs[i];
                vertBuffer[index] = (position + matrix.MultiplyPoint(spriteData.vertices[i])) / 1000.0f;
                colorBuffer[index] = c;
                index++;
            }
        }
    }

    #endregion

    /// <summary>
    /// Creates a fresh object each time, so FillData's same-sprite check never skips here.
    /// </summary>
    public void SetSigilData(UIAtlas.Sprite sprite)
    {
        _sigilData = new CachedSpriteData();
        _sigilData.FillData(sprite, SigilAtlas);
    }
}
