/*
 * Builds the vertex, colour and UV quads that draw a realm tower tile: a central big tower, four
 * small gate towers with chains and doors, pulsing flares and fire particles tinted by who
 * occupies each tower, and the occupiers' sigils. GenerateMeshData is called once per material
 * pass and sends each pass to its own part: RenderWorld for sprites, RenderTowerParticles for
 * additive particles, and inline code for sigils. All passes append to shared buffers through a
 * ref index and keep writing only while index + 4 < maxIndex. Sigil sprites arrive asynchronously
 * through SetSigilCallBack and are cached per user id. KingdomInfoRecievedCallback supplies the
 * big tower's occupier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using UnityEngine;

public class DigitTowerTile : DigitBaseTile
{
    private const string sigilGlow = "SigilGlow";
    private const string towerFlare = "RealmGateGlow01";

    private const string centerBigTower = "realm_tower_center";
    private const string smallTowerLeft = "realm_tower_small";
    private const string gateLeft = "GateLeft";
    private const string gateRight = "GateRight";
    private const string doorsOpen = "DoorsOpen";
    private const string doorsClosed = "DoorsClosed";
    private const string chainHolesRight = "ChainHolesRight";
    private const string chainHolesLeft = "ChainHolesLeft";
    private const string chains = "Chain";
	
    /// <summary>
    /// User id of the big tower's occupier; set only by KingdomInfoRecievedCallback and used for
    /// the big tower sigil, glow and main fires.
    /// </summary>
    private string			UserID;
    private KingdomInfo _kingdomInfo;
    private RealmTowerClick _realmTower;
		
    /// <summary>
    /// Per-user sigil quads filled by SetSigilCallBack; a null value counts as absent in every
    /// render check and is rebuilt on the next callback.
    /// </summary>
    private Dictionary<string, CachedSpriteData> sigilSpriteData = new Dictionary<string, CachedSpriteData>();
    private AlphaLerp _sigilAlphaLerp = new AlphaLerp();
    /// <summary>
    /// Refreshed from the realm tower on every RenderWorld call and used to pick the open or closed
    /// door sprite.
    /// </summary>
    private bool canAttackTower;

    /// <summary>
    /// Shared by every tower tile; it must be assigned before a particle pass, because
    /// RenderTowerParticles reads its Sprite and Particles without a null check.
    /// </summary>
    public static TileParticleSystem FireParticleSystem;

    public DigitTowerTile(MapPoint tilePos, MapPoint gridUpperLeft, RealmTowerClick realmTower, Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas)
        : base(tilePos, gridUpperLeft, fontMat, spriteAtlas, sigilAtlas)
    {
        _realmTower = realmTower;
        // The sprite cache is static, so only the first tower tile built fills it, using that
        // tile's SpriteAtlas; every later tile reuses those entries. Each name is added once,
        // because Dictionary.Add would throw on a repeated key.
        if (_cachedSpriteData == null)
        {
            _cachedSpriteData = new Dictionary<string, CachedSpriteData>();
            CreateCachedSpriteData(sigilGlow, SpriteAtlas);
            CreateCachedSpriteData(centerBigTower, SpriteAtlas);
            CreateCachedSpriteData(smallTowerLeft, SpriteAtlas);
            CreateCachedSpriteData(towerFlare, SpriteAtlas);
            CreateCachedSpriteData(gateLeft, SpriteAtlas);
            CreateCachedSpriteData(gateRight, SpriteAtlas);
            CreateCachedSpriteData(doorsOpen, SpriteAtlas);
            CreateCachedSpriteData(doorsClosed, SpriteAtlas);
            CreateCachedSpriteData(chainHolesRight, SpriteAtlas);
            CreateCachedSpriteData(chainHolesLeft, SpriteAtlas);
			CreateCachedSpriteData(chains, SpriteAtlas);
        }
    }

    protected static Dictionary<string, CachedSpriteData> _cachedSpriteData = null;

    protected static Dictionary<ShrineTypes, string> _shrineSpriteHeld = null;
    protected static Dictionary<ShrineTypes, Vector3> _shrineOffsets = null;

    /// <summary>
    /// All offsets below are in the same pre-scale units; every vertex is divided by 1000 when
    /// written, so (0, 360, 0) lands at y = 0.36.
    /// </summary>
    public static Vector3 MainTowerPosition = new Vector3(0f, 360f, 0);
    public static Vector3 MainTowerOffset = new Vector3(0f, -150f, 0);
    /// <summary>
    /// Packs the small tower layout: x is the horizontal distance of every small tower from the
    /// centre, y and z are the downward distances of the two rows, e.g. (250, -174) and (-250,
    /// -430).
    /// </summary>
    public static Vector3 TowerPositions = new Vector3(250f, 174f, 430f);
    public static Vector3 MainTowerShadowOffset = new Vector3(610f, -120f, 0);
    public static Vector3 SmallTowerShadowOffset = new Vector3(102f, -76f, 0);

    public static Color32 AllianceColor = new Color32(146, 41, 255, 255);
    public static Color32 OwnColor = new Color32(58, 109, 255, 255);
    public static Color32 OtherAllianceColor = new Color32(229, 112, 49, 255);

    public static Vector3 GateOffset = new Vector3(1.5f, -209.64f, 0);
    public static Vector3 Chain0Offset = new Vector3(-114.34f, -38.5f, -72.9f);
    public static Vector3 Chain1Offset = new Vector3(110.8f, -50.2f, -117.7f);
    public static Vector3 Chain2Offset = new Vector3(84.4f, 80.4f, -51.65f);
    public static Vector3 Chain3Offset = new Vector3(-81.4f, 81.2f, -132.91f);

    public static Vector3 ChainHoles0Offset = new Vector3(-22.03f, 4.93f, 0);
    public static Vector3 ChainHoles1Offset = new Vector3(22.1f, 3.38f, 0);

    public static Vector3 Door2Offset = new Vector3(-26, -87.84f, 0);
    public static Vector3 Door3Offset = new Vector3( 26, -87.84f, 0);

    public static Vector3 SigilOffset = new Vector3(0, -52f, -36f);
    public static Vector3 SigilGateHouseOffset = new Vector3(11.3f, 10.5f, 0f);
    public static Vector3 SigilOffsetR = new Vector3(36.5f, -37.4f, 0f);
    public static Vector3 SigilOffsetB = new Vector3(-0.4f, -19.5f, 0f);

    public static Vector3 FireParticleOffset = new Vector3(0, 94, 0);
    public static Vector3 FlareOffset = new Vector3(0, 84, 31f);

    public static Vector3 MainFireAOffset = new Vector3(11.7f, 54.54f, 1);
    public static Vector3 MainFireBOffset = new Vector3(-8.6f, 54.8f, 1);
    public static Vector3 MainFireCOffset = new Vector3(-.6f, 117.24f, 1);

    /// <summary>
    /// x narrows the main tower fire particles horizontally; y and z are the range handed to
    /// LinearMap for the pulsing flare size of the last two main fires.
    /// </summary>
    public static Vector3 MainFireSettings = new Vector3(0.15f, 0.95f, 1.23f);

    public void KingdomInfoRecievedCallback(string userId, KingdomInfo kingdomInfo)
    {
			
        // Treats a null kingdom or a change from an already set UserID as a reset: the incoming
        // user's sigil entry is set to null instead of removed, so render checks skip it until
        // SetSigilCallBack fills it again.
        if (kingdomInfo == null || (!string.IsNullOrEmpty(UserID) && userId != UserID))
        {
            if (sigilSpriteData != null && !string.IsNullOrEmpty(userId) && sigilSpriteData.ContainsKey(userId))
            {
                sigilSpriteData[userId] = null;
            }
						
            Logger.LogUi(LogLevel.ERROR, "KingdomInfoRecievedCallback userID changed");
        }
			
        // Stored even in the reset case, so a null kingdomInfo clears the occupier's kingdom while
        // UserID still takes the new id.
        _kingdomInfo = kingdomInfo;
        UserID = userId;
    }

    public override void ReleaseSigilSprite()
    {
    }
		
    /// <summary>
    /// Converts one atlas sprite into cached vertices and UVs under its own name; a name missing
    /// from the static cache later throws KeyNotFoundException in the render code.
    /// </summary>
    private void CreateCachedSpriteData(string spriteName, UIAtlas atlas)
    {
        CachedSpriteData spriteData = new CachedSpriteData();
        spriteData.FillData(atlas.GetSprite(spriteName), atlas, false);
        _cachedSpriteData.Add(spriteName, spriteData);
    }

    /// <summary>
    /// Draws the sprite pass in back-to-front order: the big tower's shadow, then for each small
    /// tower its shadow, chains, body, door or chain holes, with the big tower body inserted after
    /// the second small tower, and the gate doors last.
    /// </summary>
    private void RenderWorld(ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex)
    {
        CachedSpriteData spriteData = _cachedSpriteData[centerBigTower];
        // With GridRelativeWorldPos at zero this is (0, 360, 0); adding MainTowerOffset puts the
        // big tower's origin at (0, 210, 0), written as 0.21 after the /1000.
        Vector3 tileWorldPos = MainTowerPosition + GridRelativeWorldPos;

        //## main big tower
        if (index + 4 < maxIndex)
        {
            // Shadow quad: corners 0 and 2 move by the shadow offset at zero alpha, while corners
            // 1 and 3 move up 20 units at 40% black, which shears the sprite into a shadow that
            // fades toward the displaced corners.
            for (int i = 0; i < 4; ++i)
            {
                UvBuffer[index] = spriteData.uvs[i];
                Vector3 shadowOffset = new Vector3(0, 20, 0);
                colorBuffer[index] = new Color(0.0f, 0.0f, 0.0f, 0.4f);
                if (i == 0 || i == 2)
                {
                    shadowOffset = MainTowerShadowOffset;
                    colorBuffer[index] = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                }
                vertBuffer[index] = (tileWorldPos + MainTowerOffset + spriteData.vertices[i] + shadowOffset) / 1000;
                index++;
            }
        }

        // small towers render
        Vector3[] towerPos = new Vector3[]
        {
            new Vector3( TowerPositions.x,-TowerPositions.y),  
            new Vector3(-TowerPositions.x,-TowerPositions.y),

            new Vector3(-TowerPositions.x,-TowerPositions.z),  
            new Vector3( TowerPositions.x,-TowerPositions.z),
        };

        // Switches to the small tower sprite; the shadow loop below reuses the same corner rule
        // with SmallTowerShadowOffset.
        spriteData = _cachedSpriteData["realm_tower_small"];
        // Slot number in towerPos: 0 and 1 are the (±250, -174) row, 2 and 3 the (∓250, -430) row,
        // and each slot gets its own decorations below.
        int count = 0;
        foreach (Vector3 offset in towerPos)
        {
            if (index + 4 < maxIndex)
            {
                for (int i = 0; i < 4; ++i)
                {
                    UvBuffer[index] = spriteData.uvs[i];
                    Vector3 shadowOffset = new Vector3(0, 20, 0);
                    colorBuffer[index] = new Color(0.0f, 0.0f, 0.0f, 0.4f);
                    if (i == 0 || i == 2)
                    {
                        shadowOffset = SmallTowerShadowOffset;
                        colorBuffer[index] = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                    }

                    vertBuffer[index] = (tileWorldPos + offset + spriteData.vertices[i] + shadowOffset) / 1000;
                    ++index;
                }
            }

            // For slots 2 and 3 the two chain sprites are drawn before the tower body so the body
            // covers them; the second chain is shifted 13.09 units sideways and 10.1 up from the
            // first.
            if (count == 2)
            {
				// chain
				RenderSpriteWorldSpace(tileWorldPos + offset + Chain2Offset, spriteColor, _cachedSpriteData[chains], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
				RenderSpriteWorldSpace(tileWorldPos + offset + Chain2Offset + new Vector3(-13.09f, 10.1f), spriteColor, _cachedSpriteData[chains], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
            }
            else if (count == 3)
            {
				//chain
				RenderSpriteWorldSpace(tileWorldPos + offset + Chain3Offset, spriteColor, _cachedSpriteData[chains], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
                RenderSpriteWorldSpace(tileWorldPos + offset + Chain3Offset + new Vector3(13.09f, 10.1f), spriteColor, _cachedSpriteData[chains], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
            }

            // small tower
            RenderSpriteWorldSpace(tileWorldPos + offset, spriteColor, spriteData, ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);

            // Slots 2 and 3 get a gate leaf over the body at Door2Offset or Door3Offset, which are
            // mirror images (x = -26 and +26).
            if (count == 2)
            {
                RenderSpriteWorldSpace(tileWorldPos + offset + Door2Offset, spriteColor, _cachedSpriteData[gateLeft], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
            }
            else if (count == 3)
            {
                RenderSpriteWorldSpace(tileWorldPos + offset + Door3Offset, spriteColor, _cachedSpriteData[gateRight], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
            }

            // Slots 0 and 1 draw their chain holes and chains after the body, so these sit in
            // front of it.
            if (count == 0)
            {
                RenderSpriteWorldSpace(tileWorldPos + offset + ChainHoles0Offset, spriteColor, _cachedSpriteData[chainHolesLeft], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);

				// chain
				RenderSpriteWorldSpace(tileWorldPos + offset + Chain0Offset, spriteColor, _cachedSpriteData[chains], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
                RenderSpriteWorldSpace(tileWorldPos + offset + Chain0Offset + new Vector3(-13.09f, 10.1f), spriteColor, _cachedSpriteData[chains], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
            }
            else if (count == 1)
            {
                RenderSpriteWorldSpace(tileWorldPos + offset + ChainHoles1Offset, spriteColor, _cachedSpriteData[chainHolesRight], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);

				// chain
				RenderSpriteWorldSpace(tileWorldPos + offset + Chain1Offset, spriteColor, _cachedSpriteData[chains], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
                RenderSpriteWorldSpace(tileWorldPos + offset + Chain1Offset + new Vector3(13.09f, 10.1f), spriteColor, _cachedSpriteData[chains], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
            }

            // Drawn here, between the two rows, so the big tower covers the slot 0 and 1 towers
            // and is covered by the slot 2 and 3 towers.
            if (count == 1)   // render after small towers
            {
                RenderSpriteWorldSpace(tileWorldPos + MainTowerOffset, spriteColor, _cachedSpriteData[centerBigTower], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
            }
            ++count;
        }

        canAttackTower = _realmTower.CanAttackTower();
        // The doors are the last sprite drawn, so they lie over the big tower body.
        RenderSpriteWorldSpace(tileWorldPos + MainTowerOffset + GateOffset, spriteColor, _cachedSpriteData[canAttackTower ? doorsOpen : doorsClosed], ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
    }

    /// <summary>
    /// Draws a flare and a copy of the shared fire particle system at seven spots: the four small
    /// towers, then MainFireC, A and B on the big tower. A spot is drawn only if it has an occupier
    /// user id, and its colour comes from that occupier's alliance relation.
    /// </summary>
    private void RenderTowerParticles(Vector3 tileWorldPos, float zoomLevel, float zoomLevelNormalized, ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex)
    {
        CachedSpriteData spriteData = FireParticleSystem.Sprite;

        // The z value of 1.8 is the flare scale for the small towers; it is also added to the
        // vertex position, shifting depth by 1.8 units.
        Vector3[] towerPos = new Vector3[]
        {
            new Vector3(-TowerPositions.x,-TowerPositions.y, 1.8f),  
            new Vector3( TowerPositions.x,-TowerPositions.y, 1.8f),

            new Vector3(-TowerPositions.x,-TowerPositions.z, 1.8f),
            new Vector3( TowerPositions.x,-TowerPositions.z, 1.8f),

            MainFireCOffset,
            MainFireAOffset,
            MainFireBOffset
        };


        int smallTowerCounter = -1;
        foreach (Vector3 offset in towerPos)
        {
            smallTowerCounter++;
            string userId = string.Empty;  

            KingdomInfo kingdomInfo = null;

            // Slots that have a matching realm tile take their occupier from the tower's maps
            // keyed by that tile's Point; a missing key leaves userId or kingdomInfo at the
            // default from TryGetValue.
            if (smallTowerCounter < _realmTower.Tiles.Count)
            {
                _realmTower.OccupierUserIds.TryGetValue(_realmTower.Tiles[smallTowerCounter].Point, out userId);
                _realmTower.Occupiers.TryGetValue(_realmTower.Tiles[smallTowerCounter].Point, out kingdomInfo);
            }

            // Every slot past the tile count, always including the three main fires, uses the big
            // tower's own kingdom; the user id is only taken when _bigTowerTile is set, so
            // otherwise these slots are skipped.
            if (smallTowerCounter >= _realmTower.Tiles.Count)
            {
                kingdomInfo = _kingdomInfo;
                if (this._realmTower._bigTowerTile != null)
                    userId = this.UserID;
            }

            if (String.IsNullOrEmpty(userId))
                continue;

            // Orange by default; no kingdom or no alliance gives OwnColor; when the local alliance
            // is known, a member gives AllianceColor and a pending member gives OwnColor.
            Color color = OtherAllianceColor;
            if (kingdomInfo == null || (kingdomInfo != null && String.IsNullOrEmpty(kingdomInfo.Alliance)))
                color = OwnColor;
            else if (DigitKingdomTile.ownAlliance != null)
            {
                if (DigitKingdomTile.ownAlliance.Members.Contains(userId))
                    color = AllianceColor;
                else if (DigitKingdomTile.ownAlliance.PendingMembers.Contains(userId))
                    color = OwnColor;
            }

            // tower flare
            spriteData = _cachedSpriteData[towerFlare];

            // Slots 5 and 6 (MainFireA and B) pulse over a 0.5 s PingPong cycle with the range
            // 0.95 to 1.23 passed to LinearMap; every other slot uses offset.z, which is 1.8 for
            // the small towers and 1 for MainFireC.
            float dynamicSize = smallTowerCounter > 4 ? LinearMap(Mathf.PingPong(Time.time, 0.5f), 0,0.5f, MainFireSettings.y, MainFireSettings.z) : offset.z;

            if (index + 4 < maxIndex)
            {
                for (int i = 0; i < 4; ++i)
                {
                    UvBuffer[index] = spriteData.uvs[i];
                    // The flare bobs up by PingPong(..., 0.04) * 31, so 0 to 1.24 units, with each
                    // slot's phase shifted by 0.01 s.
                    vertBuffer[index] = (tileWorldPos + offset + FlareOffset + new Vector3(0, Mathf.PingPong(Time.time + smallTowerCounter * 0.01f, 0.04f) * FlareOffset.z, 0) + spriteData.vertices[i] * dynamicSize) / 1000;
                    colorBuffer[index] = new Color(1.0f, 1.0f, 1.0f, .7f) * color;
                    ++index;
                }
            }

            // tower fire/smoke
            spriteData = FireParticleSystem.Sprite;

            // Every slot reuses the same particles, so all fires move in sync; positions are
            // scaled by 500 and quads are scaled by size * 10, with x squeezed to 0.15 for the
            // last two main fires.
            for (int i = 0; i < FireParticleSystem.ParticleCount; ++i)
            {
                ParticleSystem.Particle particle = FireParticleSystem.Particles[i];

                Vector3 particlePos = particle.position * 500;
                Matrix4x4 rot = Matrix4x4.TRS(Vector3.zero, 
                                                    Quaternion.AngleAxis(particle.rotation, Vector3.forward),
                                                    new Vector3(smallTowerCounter > 4 ? MainFireSettings.x : 1f, 1.0f, 1.0f ) * particle.size * 10);

                if (index + 4 < maxIndex)
                {
                    for (int j = 0; j < 4; ++j)
                    {
						UvBuffer[index] = spriteData.uvs[j];
						vertBuffer[index] = (tileWorldPos + offset + particlePos + FireParticleOffset + rot.MultiplyPoint(spriteData.vertices[j])) / 1000;
						// Multiplies the particle's own colour by the occupier tint, so the fire
						// takes on the alliance colour.
						colorBuffer[index] = particle.color * color;
						++index;
                    }
                }
            }
        }
    }        



    /// <summary>
    /// Negates x; Vector3 is a struct, so the caller's value is left unchanged.
    /// </summary>
    private Vector3 Mirror(Vector3 pos)
    {
        pos.Scale(new Vector3(-1, 1, 1));
        return pos;
    }

    public override void GenerateMeshData(Material material, ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex)
    {
        Vector3 tileWorldPos = MainTowerPosition + GridRelativeWorldPos;

        // Runs before the material dispatch, so every pass in a frame sees the same blending
        // state.
        UpdateBlending();

        // ## Particles ##
        if (material == ParticleAdditiveMaterial)
        {
            RenderTowerParticles(tileWorldPos, zoomLevel, zoomLevelNormalized, ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
        }
        else
        // ## Font ## nothing to do
        if (material == FontMaterial)
        {
            return;
        }
        else
        // ## Sprite ##
        if (material == SpriteMaterial)
        {
            RenderWorld(ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);

            // The glow is drawn in the sprite pass, behind the sigil-pass quads, only once the big
            // tower occupier's sigil is cached.
            if (!String.IsNullOrEmpty(UserID) && sigilSpriteData.ContainsKey(UserID) && sigilSpriteData[UserID] != null)
            {
                if (index + 4 < maxIndex)
                {
                    Color color = SetColorAlpha(white, alpha * _sigilAlphaLerp.Alpha);
                    CachedSpriteData spriteData = _cachedSpriteData[sigilGlow];
                    
                    for (int i = 0; i < 4; ++i)
                    {
                        // Corners are reshaped one by one: corners 2 and 3 shift by SigilOffsetR
                        // and corners 0 and 2 by SigilOffsetB, which skews the glow quad before it
                        // is scaled by 1.2.
                        Vector3 pos = spriteData.vertices[i];
                        pos.Scale(DigitKingdomTile.SigilGlow);
                            
                        if (i >= 2) pos += SigilOffsetR;
                        if (i == 2 || i == 0) pos += SigilOffsetB;

                        vertBuffer[index] = (tileWorldPos + new Vector3(0, 20, 0) + pos * 1.2f + SigilOffset) / 1000;
                        UvBuffer[index] = spriteData.uvs[i];
                        colorBuffer[index] = color;
                        ++index;
                    }
                }
            }

        }
        else if (material == SigilMaterial)
        {
            // Small tower sigils appear only above 0.2 normalized zoom; below that no sigil is
            // requested for them.
            if (zoomLevelNormalized > 0.2f)
            {
                // Same order as the particle array, so slots 1 and 3 sit at +x and slots 0 and 2
                // at -x.
                Vector3[] towerPos = new Vector3[]
                {
                    new Vector3(-TowerPositions.x,-TowerPositions.y, 1.8f),  
                    new Vector3( TowerPositions.x,-TowerPositions.y, 1.8f),

                    new Vector3(-TowerPositions.x,-TowerPositions.z, 1.8f),
                    new Vector3( TowerPositions.x,-TowerPositions.z, 1.8f),
                };

                int count = -1;
                foreach (Vector3 offset in towerPos)
                {
                    count++;

                    string userId = null;
                    if (_realmTower != null && _realmTower.Tiles.Count > count)
                    {
                        _realmTower.OccupierUserIds.TryGetValue(_realmTower.Tiles[count].Point, out userId);
                        // Requested on every sigil pass; the sprite only shows up in a later
                        // frame, after SetSigilCallBack has filled sigilSpriteData.
                        ClientSingleton.Instance.SigilLargeManager.RequestSigil(userId, SetSigilCallBack);
                    }

                    if (!String.IsNullOrEmpty(userId) && sigilSpriteData.ContainsKey(userId) && sigilSpriteData[userId] != null)
                    {
                        CachedSpriteData spriteData = sigilSpriteData[userId];

                        if (index + 4 < maxIndex)
                        {
                            if (count == 1 || count == 3)
                            {
                                for (int i = 0; i < 4; ++i)
                                {
                                    Vector3 pos = spriteData.vertices[i];
                                    // Net scale is 0.8333 * 1.7857143 * 0.5 ≈ 0.744 on x and
                                    // 1.7857143 * 0.5 ≈ 0.893 on y.
                                    pos.Scale(new Vector3(0.8333f, 1.0f, 1.0f));
                                    pos *= 1.7857143f;

                                    if (i >= 2) pos += SigilOffsetR;
                                    if (i == 2 || i == 0) pos += SigilOffsetB;

                                    vertBuffer[index] = (tileWorldPos + offset + pos * 0.5f + SigilGateHouseOffset) / 1000;
                                    UvBuffer[index] = spriteData.uvs[i];
                                    colorBuffer[index] = Color.white;
                                    ++index;
                                }
                            }
                            else  // mirrored
                            {
                                // Left-side towers take the same sigil with the offsets mirrored;
                                // the R offset moves to corners 0 and 1 so the skew faces the
                                // other way.
                                for (int i = 0; i < 4; ++i)
                                {
                                    Vector3 pos = spriteData.vertices[i];
                                    pos.Scale(new Vector3(0.8333f, 1.0f, 1.0f));
                                    pos *= 1.7857143f;

                                    if (i < 2) pos += Mirror(SigilOffsetR);
                                    if (i == 2 || i == 0) pos += Mirror(SigilOffsetB);

                                    vertBuffer[index] = (tileWorldPos + offset + pos * 0.5f + Mirror(SigilGateHouseOffset)) / 1000;
                                    UvBuffer[index] = spriteData.uvs[i];
                                    colorBuffer[index] = Color.white;
                                    ++index;
                                }
                            }
                        }
                    }
                }
            }

            // ## big tower ##
            if (!String.IsNullOrEmpty(UserID))
            {
                // The big tower sigil is requested at every zoom level, unlike the small tower
                // sigils.
                ClientSingleton.Instance.SigilLargeManager.RequestSigil(UserID, SetSigilCallBack);
                if (!String.IsNullOrEmpty(UserID) && sigilSpriteData.ContainsKey(UserID) && sigilSpriteData[UserID] != null)
                if (index + 4 < maxIndex)
                {
                    // Fades with the same AlphaLerp as the glow in the sprite pass, drawn at 1.5
                    // times size with x narrowed to 0.8333.
                    Color color = _sigilAlphaLerp.CalculateColor(white, alpha);
                    CachedSpriteData spriteData = sigilSpriteData[UserID];

                    for (int i = 0; i < 4; ++i)
                    {
                        Vector3 pos = spriteData.vertices[i];
                        pos.Scale(new Vector3(0.8333f, 1.0f, 1.0f));

                        vertBuffer[index] = (tileWorldPos + pos * 1.5f + SigilOffset) / 1000;
                        UvBuffer[index] = spriteData.uvs[i];
                        colorBuffer[index] = color;
                        ++index;
                    }
                }
            }

        }//## sigil material
    }

    /// <summary>
    /// Receives a sigil sprite for any user requested from this tile; empty ids and null sprites
    /// are ignored, and an absent or null entry is created before FillData writes into it from
    /// SigilAtlas.
    /// </summary>
    private void SetSigilCallBack(string userId, UIAtlas.Sprite sigilSprite)
    {
        if (String.IsNullOrEmpty(userId) || sigilSprite == null)
            return;
            
        if (!sigilSpriteData.ContainsKey(userId))
            sigilSpriteData.Add(userId, new CachedSpriteData());
        else if (sigilSpriteData[userId] == null)
            sigilSpriteData[userId] = new CachedSpriteData();

        sigilSpriteData[userId].FillData(sigilSprite, SigilAtlas, false);
    }
}
