/*
 * Builds the map geometry for a kingdom tile: a town image and shield, a level marker or alliance
 * pip, the kingdom name and level text, a sigil with its glow, and a coloured influence disk for
 * alliances being shown. GenerateMeshData writes only the quads that belong to the material it is
 * given into shared vertex, colour and UV buffers, advancing the shared index, and the normalised
 * zoom decides which pieces appear. KingdomInfoRecievedCallback stores the kingdom data and flags
 * the text for rebuilding, and the font pass clears that flag. Static state shared by every tile
 * holds the sprite caches and the list of alliance influences, which ShowAllianceInfluence and
 * ClearAllianceInfluence time and prune.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Lumberjack;
using UnityEngine;
using System;
using System.Collections.Generic;

public class DigitKingdomTile : DigitBaseTile
{
	/// <summary>
	/// Glow timing for one alliance, in Time.time seconds. Both default times lie far in the past,
	/// so a fresh entry counts as expired until its times are set.
	/// </summary>
	public class AllianceInfluence {
		public string AllianceId = string.Empty;
		public AllianceInfo Alliance;
		public float TimeActivated = -5000f;
		public float TimeDisabled = -4000f;
	}

	// static
	public static List<AllianceInfluence> s_allianceInfluences = new List<AllianceInfluence>();
	/// <summary>
	/// ShowAllianceInfluence sets TimeDisabled this far ahead, so a glow lasts this long unless a
	/// later call shortens it to AllianceHideDuration.
	/// </summary>
	public const float AllianceGlowDuration = 10000f;
	/// <summary>
	/// Fade lengths in seconds for the influence disk. Setting TimeDisabled to now plus
	/// AllianceHideDuration starts a fade-out.
	/// </summary>
	public const float AllianceHideDuration = 2f;
	public const float AllianceShowDuration = 0.6f;
	public static Material InfluenceMaterial { get; set; }
	public static string ownAllianceId { get; set; }
	/// <summary>
	/// Scans every entry and returns the Alliance of the last one whose id equals ownAllianceId, or
	/// null when none matches.
	/// </summary>
	public static AllianceInfo ownAlliance 
	{ 
		get
		{ 
			AllianceInfo alliance = null;
			foreach(AllianceInfluence allianceInfluence in s_allianceInfluences){
				if(allianceInfluence.AllianceId == ownAllianceId)
				{
					alliance = allianceInfluence.Alliance;
				}
			}
			return alliance;
		}
	}

	public static string ownKingdomId { get; set; }

	private Belvevik.Kotr.Model.KingdomInfo _kingdomInfo;

	/// <summary>
	/// Glyph quads for the level text and the kingdom name. They are kept between frames and
	/// rebuilt only while ReRenderText is set.
	/// </summary>
	private BetterList<Vector3> _fontVerts = new BetterList<Vector3>();
	private BetterList<Vector2> _fontUvs = new BetterList<Vector2>();
	private BetterList<Vector3> _fontNameVerts = new BetterList<Vector3>();
	private BetterList<Vector2> _fontNameUvs = new BetterList<Vector2>();
	
	
	// size
	private Vector2 kingdomNameSize = Vector2.zero;

	/// <summary>
	/// The printed widths of the name and level strings are used to centre each text within a fixed
	/// width.
	/// </summary>
	private Vector2 levelSize = Vector2.zero;

	protected static CachedDiskData _cachedDiskData = null;
	/// <summary>
	/// Sprite geometry keyed by sprite name, filled once by the first constructor. Any name looked
	/// up later must be one of those added there, or the lookup throws and the surrounding catch
	/// ends that pass.
	/// </summary>
	protected static Dictionary<string, CachedSpriteData> _cachedSpriteData = null;
	
	// alpha
	private AlphaLerp _sigilAlphaLerp = new AlphaLerp();
	private AlphaLerp _labelAlphaLerp = new AlphaLerp();
	
	/// <summary>
	/// Town images by building rating. kingdownImageOffsets holds the matching offset at the same
	/// index, so both arrays must keep the same length.
	/// </summary>
	private static readonly string[] kingdownImages = new string[]
	{
		"K_01",
		"K_02",
		"K_03",
		"K_04", 
		"K_05"
	};
	
	private static readonly Vector3[] kingdownImageOffsets = new Vector3[]
	{
		Vector3.zero,
		Vector3.zero,
		new Vector3(20f, 10f, 0f), 
		new Vector3(20f, 10f, 0f), 
		new Vector3(40f, 30f, 0f)
	};
	
	private static readonly Vector3 worldMapTownOffset = new Vector3(26f, -3f, 0f);
	private static readonly Vector3 zoomedInMarkerPos = new Vector3(50, -24f, 0);
	private static readonly Vector3 zoomedInMarkerPos2 = new Vector3(70f, -24f, 0);
	private static readonly Vector3 textBGPos = new Vector3(0f, -50f, 0f);
	private static readonly Vector3 textNameOffset = new Vector3(-42f, 12f, 0f);
	private static readonly Vector3 zoomedInMarkerTextPos = new Vector3(-10f, 11f, 0f);
	
	private const string markerSprite = "map_player_level_outofrange";
	private const string markerInRangeSprite = "map_player_level_inrange";
	private const string textBackground = "map_object_label_bg";
	private const string shieldSprite = "settlement_crest_shield";
	private const string shieldKingdomSprite = "KingdomShield";
	private const string allianceGlowSprite = "allianceGlow";
	private const string ownAlliancePip = "icon_alliance_dot";
	private const string ownAllianceOutsideRange = "icon_alliance_dot_grey";
	private const string otherAlliancePip = "icon_alliance_other";
	private const string otherAllianceOutsideRange = "icon_alliance_other_grey";
	private const string allianceCreator = "icon_alliance_leader";
	private const string alliancePending = "icon_alliance_decide";
	private const string selfPending = "icon_alliance_pending";
	/// <summary>
	/// Per-axis scale for the sigil glow quad. It is static, so all tiles share it.
	/// </summary>
	public static Vector3 SigilGlow = new Vector3(5.5f,5.5f,1);
	public static TileParticleSystem ShieldParticleSystem;
	private const string sigilGlow = "SigilGlow";
	/// <summary>
	/// Normalised zoom below which the tile drops to a small shield and a centred marker; above it,
	/// sigils and the full-size shield are drawn.
	/// </summary>
	private const float markerZoomLevel = 0.38f;
	private CachedSpriteData sigilSpriteData;

	public string UserID;

	public DigitKingdomTile(string userId, MapPoint tilePos, MapPoint gridUpperLeft, Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas) : 
		base(tilePos, gridUpperLeft, fontMat, spriteAtlas, sigilAtlas)
	{
		UserID = userId;

		// The first instance loads every sprite the tile uses into the static cache, and later
		// instances skip this step.
		if (_cachedSpriteData == null)
		{
			_cachedSpriteData = new Dictionary<string, CachedSpriteData>();
			CreateCachedSpriteData(markerSprite, SpriteAtlas);
			CreateCachedSpriteData(markerInRangeSprite, SpriteAtlas);
			CreateCachedSpriteData(textBackground, SpriteAtlas);
			CreateCachedSpriteData(shieldSprite, SpriteAtlas);
			CreateCachedSpriteData(shieldKingdomSprite, SpriteAtlas);
			CreateCachedSpriteData(allianceGlowSprite, SpriteAtlas);
			CreateCachedSpriteData(ownAlliancePip, SpriteAtlas);
			CreateCachedSpriteData(otherAlliancePip, SpriteAtlas);
			CreateCachedSpriteData(ownAllianceOutsideRange, SpriteAtlas);
			CreateCachedSpriteData(otherAllianceOutsideRange, SpriteAtlas);
			CreateCachedSpriteData(allianceCreator, SpriteAtlas);
			CreateCachedSpriteData(alliancePending, SpriteAtlas);
			CreateCachedSpriteData(selfPending, SpriteAtlas);
			CreateCachedSpriteData(sigilGlow, SpriteAtlas);
			
			CreateCachedSpriteData(kingdownImages[0], SpriteAtlas);
			CreateCachedSpriteData(kingdownImages[1], SpriteAtlas);
			CreateCachedSpriteData(kingdownImages[2], SpriteAtlas);
			CreateCachedSpriteData(kingdownImages[3], SpriteAtlas);
			CreateCachedSpriteData(kingdownImages[4], SpriteAtlas);
		}
		if (_cachedDiskData == null)
		{
			_cachedDiskData = new CachedDiskData();
			// The disk cache is filled once with these arguments and shared by every tile's
			// influence pass.
			_cachedDiskData.FillData(40, 0.01f, 500f);
		}
	}

	public void KingdomInfoRecievedCallback(string userId, Belvevik.Kotr.Model.KingdomInfo kingdomInfo)
	{
		// For the first data on this tile, start a fade-in from zero, unless one is already
		// running; in that case the current alpha is kept.
		if (_kingdomInfo == null)
		{
			alpha = blendingIn ? alpha : 0.0f;
			blendingIn = true;
		}

		// drop the cached sigil if it has changed.
		if (_kingdomInfo != null && kingdomInfo.Sigil != null && _kingdomInfo.Sigil != null && !kingdomInfo.Sigil.Equals(_kingdomInfo.Sigil))
		{
			// Clearing the sprite stops the sigil quads until a later RequestSigil in the sigil
			// pass calls SetSigilCallBack again.
			sigilSpriteData = null;
		}

		DirtyKingdomInfoDisplayed = true;
		// kingdomInfo must be non-null, since it is read here without a check.
		shielded = kingdomInfo.Shielded;
		// Glyphs are rebuilt on the first data or when the name or level changes. Other field
		// changes keep the cached glyphs.
		if( (_kingdomInfo != null && (!_kingdomInfo.Name.Equals(kingdomInfo.Name) || !_kingdomInfo.Level.Equals(kingdomInfo.Level))) ||
		     _kingdomInfo == null )
		{
			ReRenderText = true;
		}
		_kingdomInfo = kingdomInfo;
	}
	
	private void CreateCachedSpriteData(string spriteName, UIAtlas atlas)
	{
		CachedSpriteData spriteData = new CachedSpriteData();
		spriteData.FillData(atlas.GetSprite(spriteName), atlas, false);
		_cachedSpriteData.Add(spriteName, spriteData);
	}

	public override void ReleaseSigilSprite()
	{
		// Dropping the sprite makes the sigil pass draw nothing until a requested sigil arrives
		// through SetSigilCallBack.
		if (_kingdomInfo != null && sigilSpriteData != null)
		{
			sigilSpriteData = null; 
		}
	}
	
	/// <summary>
	/// Draws the town image chosen by building rating and, when shielded, the shield, each as one
	/// quad not divided by zoomLevel. Without kingdom data the first image is used with no offset.
	/// Any exception is swallowed, leaving index wherever the writes stopped.
	/// </summary>
	private void RenderWorld(ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex)
	{
		try
		{
			CachedSpriteData cachedSpriteData;
			Vector3 textOffset = Vector3.zero;
			if (_kingdomInfo == null)
			{
				cachedSpriteData = _cachedSpriteData[kingdownImages[0]];
			}
			else 
			{
				// BuildingRating 1 maps to index 0. The clamp stops at the last of the five image
				// and offset entries, so a rating of 6 or more uses the largest image.
				int buildingRating = Mathf.Clamp(_kingdomInfo.BuildingRating - 1, 0, kingdownImages.Length - 1);
				cachedSpriteData = _cachedSpriteData[kingdownImages[buildingRating]];
				textOffset = kingdownImageOffsets[buildingRating];
			}

			if (index + 4 < maxIndex)
			{
				for (int indexX = 0; indexX < 4; ++indexX)
				{
					UvBuffer[index] = cachedSpriteData.uvs[indexX];
					// Example: rating 3 gives offset (20,10,0), so together with the town offset
					// the quad moves by (46,7,0) before the 1/1000 scale.
					vertBuffer[index] = (GridRelativeWorldPos + textOffset + worldMapTownOffset + cachedSpriteData.vertices[indexX])/ 1000f;
					colorBuffer[index] = spriteColor;
					++index;
				}
			}

			// draw shield
			if (shielded && index + 4 < maxIndex)
			{
				// populate vertices
				cachedSpriteData = _cachedSpriteData[shieldSprite];
				for (int indexX = 0; indexX < 4; ++indexX)
				{
					UvBuffer[index] = cachedSpriteData.uvs[indexX];
					vertBuffer[index] = (GridRelativeWorldPos + cachedSpriteData.vertices[indexX]) / 1000f;
					colorBuffer[index] = spriteColor;
					++index;
				}
			}
		}
		catch (Exception e)
		{
		}
	}

	/// <summary>
	/// Starts or keeps the glow for one alliance. An existing entry restarts only if it has expired
	/// or ends within AllianceHideDuration: at Time.time 100, an entry ending at 101 is reset to
	/// run from 100 to 10100, while one ending at 10000 keeps its times. Null or empty ids are
	/// ignored.
	/// </summary>
	public static void ShowAllianceInfluence(string allianceId, AllianceInfo alliance) {
		if(string.IsNullOrEmpty(allianceId)){
			return;
		}

		AllianceInfluence targetAllianceInfluence = null;
		bool foundAlliance = false;
		foreach(AllianceInfluence allianceInfluence in s_allianceInfluences){
			if(allianceInfluence.AllianceId == allianceId){
				if((Time.time + AllianceHideDuration) > allianceInfluence.TimeDisabled){
					allianceInfluence.TimeActivated = Time.time;
					allianceInfluence.TimeDisabled = Time.time + AllianceGlowDuration;
				}
				foundAlliance = true;
				targetAllianceInfluence = allianceInfluence;
				targetAllianceInfluence.Alliance = alliance;
			}
		}
		if(!foundAlliance) {
			targetAllianceInfluence = new AllianceInfluence();
			targetAllianceInfluence.AllianceId = allianceId;
			targetAllianceInfluence.Alliance = alliance;
			targetAllianceInfluence.TimeActivated = Time.time;
			targetAllianceInfluence.TimeDisabled = Time.time + AllianceGlowDuration;
		}

		// Entries are gathered first and removed after the loop, because the list cannot change
		// while it is being enumerated.
		List<AllianceInfluence> allianceToRemove = new List<AllianceInfluence>();
		// Showing the own alliance leaves the other entries alone. Showing any other alliance
		// removes expired entries and trims the rest to end within AllianceHideDuration, so they
		// fade out over the next two seconds.
		if(allianceId != ownAllianceId) {
			foreach(AllianceInfluence allianceInfluence in s_allianceInfluences){
				if(allianceInfluence == targetAllianceInfluence || allianceInfluence.AllianceId == ownAllianceId)
				{
					continue;
				}

				if(allianceInfluence.TimeDisabled < Time.time){
					allianceToRemove.Add(allianceInfluence);
				}
				if(allianceInfluence.TimeDisabled > (Time.time + AllianceHideDuration)){
					allianceInfluence.TimeDisabled = Time.time + AllianceHideDuration;
				}
			}
		}
		foreach(AllianceInfluence allianceInfluence in allianceToRemove){
			s_allianceInfluences.Remove(allianceInfluence);	
		}
		// A new entry is appended only after pruning, so it is never a removal candidate.
		if(!foundAlliance && targetAllianceInfluence != null)
		{
			s_allianceInfluences.Add(targetAllianceInfluence);
		}
	}

	/// <summary>
	/// Applies the same pruning to every entry except the own alliance's: expired entries are
	/// removed and active ones are set to fade out within AllianceHideDuration.
	/// </summary>
	public static void ClearAllianceInfluence() {
		List<AllianceInfluence> allianceToRemove = new List<AllianceInfluence>();
		foreach(AllianceInfluence allianceInfluence in s_allianceInfluences){
			if(allianceInfluence.AllianceId == ownAllianceId)
			{
				continue;
			}
			if(allianceInfluence.TimeDisabled < Time.time){
				allianceToRemove.Add(allianceInfluence);
			}
			if(allianceInfluence.TimeDisabled > (Time.time + AllianceHideDuration)){
				allianceInfluence.TimeDisabled = Time.time + AllianceHideDuration;
			}
		}
		foreach(AllianceInfluence allianceInfluence in allianceToRemove){
			s_allianceInfluences.Remove(allianceInfluence);	
		}
	}

	/// <summary>
	/// Blink phase with a 4 s period: 0 for the first 2 s, a ramp from 0 to 1 in the third, 1 in
	/// the fourth. Example: time 6.5 repeats to 2.5, giving 0.5; time 5 gives 1 - 2 = -1, clamped
	/// to 0. Callers only test whether it is above 0.
	/// </summary>
	private float Step(float time)
	{
		return Mathf.Clamp01(Mathf.Repeat(time, 4f) - 2f);
	}

	/// <summary>
	/// Writes the quads for the given material only. Text glyphs are rebuilt only in the font pass,
	/// which also clears ReRenderText. An exception abandons the rest of the pass and leaves index
	/// where the writes stopped.
	/// </summary>
	public override void GenerateMeshData(Material material, 
	                                      ref Vector3[] vertBuffer, 
		                                  ref Color[] colorBuffer,
	                                      ref Vector2[] UvBuffer,
	                                      ref int index, int maxIndex)
	{
		try
		{
			Vector3 midPointOfTile = zoomedInMarkerPos;
			// The marker offset slides from zoomedInMarkerPos2 at zoom 0 to zoomedInMarkerPos at
			// 1; at 0.5 it is (60,-24,0). Below markerZoomLevel the marker is centred on the tile
			// instead.
			midPointOfTile = Vector3.Lerp(zoomedInMarkerPos2, zoomedInMarkerPos, zoomLevelNormalized);
			if(zoomLevelNormalized < markerZoomLevel){
				midPointOfTile = Vector3.zero;
			}
			UpdateBlending();
			
			bool allianceValid = false;
			bool isAllianceMember = false;
			bool isAllianceOwner = false;
			bool pendingMember = false;
			bool ownAlliance = false;
			bool pendingUser = false;
			AllianceInfluence allianceInfluence = null;
			// Picks the first live influence for this tile's alliance. pendingUser is set only
			// when the tile's user is a pending member and equals ownKingdomId.
			for(int allianceIndex = 0; allianceIndex < s_allianceInfluences.Count; allianceIndex++){
				AllianceInfluence currentSelectedAllianceInfluence = s_allianceInfluences[allianceIndex];
				if(_kingdomInfo != null && 
				   currentSelectedAllianceInfluence.Alliance != null && 
				   currentSelectedAllianceInfluence.AllianceId == _kingdomInfo.Alliance && 
				   !string.IsNullOrEmpty(UserID) &&
				   currentSelectedAllianceInfluence.TimeDisabled > Time.time)
				{
					allianceValid = true;
					isAllianceMember = currentSelectedAllianceInfluence.Alliance.Members.Contains(UserID);
					isAllianceOwner = currentSelectedAllianceInfluence.Alliance.Creator == UserID;
					pendingMember = currentSelectedAllianceInfluence.Alliance.PendingMembers.Contains(UserID);
					ownAlliance = currentSelectedAllianceInfluence.AllianceId == ownAllianceId;
					if(pendingMember){
						pendingUser = ownKingdomId == UserID;
					}
					allianceInfluence = currentSelectedAllianceInfluence;
					break;
				}
			}

			// from here, draw the influences behind the text. Don't unroll this into a debug map tile plx.
			if (material == InfluenceMaterial)
			{
				// draw the influence
				if(allianceValid && isAllianceMember && allianceInfluence != null){
					// The first factor maps the AllianceShowDuration after activation onto 0 to 1.
					// The second maps the last AllianceHideDuration before TimeDisabled onto 1 to
					// 0. Their product fades the disk in and out, and the result is then scaled by
					// a fifth of the tile alpha.
					float multiplier = LinearMap(Time.time, allianceInfluence.TimeActivated, (allianceInfluence.TimeActivated + AllianceShowDuration), 0f, 1f);
					multiplier *= LinearMap(Time.time, (allianceInfluence.TimeDisabled - AllianceHideDuration), (allianceInfluence.TimeDisabled), 1f, 0f);

					Color outColor = SetColorAlpha((ownAlliance ? Utilities.KOTR_Alliance_Own_Color : Utilities.KOTR_Alliance_Other_Color), this.alpha * multiplier * .2f);
					for (int circleIndex = 0; circleIndex < _cachedDiskData.vertices.Length; circleIndex++)
					{
						// Only positions and colours are written for the disk vertices; their UV
						// slots are not touched.
						vertBuffer[index] = (GridRelativeWorldPos + _cachedDiskData.vertices[circleIndex] + new Vector3(0,0,-20f))/ 1000f;
						colorBuffer[index] = outColor;
						++index;
					}
				}
			}
			// fonts
			else if (material == FontMaterial)
			{
				// Make the name
				if(( _kingdomInfo != null)
					&&(ReRenderText))
				{
					_fontNameVerts.Clear();
					_fontNameUvs.Clear();
					// TileTextRenderer.finalSize is shared state, so it is set before each Print:
					// 12 for the name, 14 for the level.
					TileTextRenderer.finalSize = 12;

					//set name
					string kingdomName = _kingdomInfo.Name;
					// Names longer than 11 characters are cut to 11 and get "..."; a 14-character
					// name prints as its first 11 characters plus the ellipsis.
					bool overview = kingdomName.Length > 11;
					kingdomName = kingdomName.Substring(0, 11 > kingdomName.Length ? kingdomName.Length : 11);
					if(overview)
					{
						kingdomName += "...";
					}
					TileTextRenderer.Print(kingdomName, _fontNameVerts, _fontNameUvs);
					kingdomNameSize = TileTextRenderer.CalculatePrintedSize(kingdomName);
				}

				Color outColor = SetColorAlpha(Utilities.KOTR_Brown_Color, this.alpha);
				// draw the kingdom name
				if(_kingdomInfo != null && zoomLevelNormalized > 0.8f && index + _fontNameVerts.size < maxIndex)
				{
					outColor = _labelAlphaLerp.CalculateColor(Utilities.KOTR_Brown_Color, this.alpha);
					for (int indexX = 0; indexX < _fontNameVerts.size; indexX++)
					{
						// Glyphs are scaled by 1/zoomLevel and shifted right by half the spare
						// width of an 87-unit label. For example, a name 47 wide moves by 20.
						vertBuffer[index] = (GridRelativeWorldPos + (textBGPos + (_fontNameVerts[indexX] / zoomLevel) + (textNameOffset / zoomLevel) + new Vector3((87f - kingdomNameSize.x) * .5f, 0f, 0f) / zoomLevel) + new Vector3(0,0,-21f))/ 1000f;
						UvBuffer[index] = _fontNameUvs[indexX];
						colorBuffer[index] = outColor;
						++index;
					}
				}

				if (ReRenderText)
				{
					_fontVerts.Clear();
					_fontUvs.Clear();
					TileTextRenderer.finalSize = 14;
					
					// Tiles without kingdom data print ? as their level.
					string levelString = "?";
					if (_kingdomInfo != null)
					{
						levelString = string.Empty + _kingdomInfo.Level;
					}
					TileTextRenderer.Print(levelString, _fontVerts, _fontUvs);
					levelSize = TileTextRenderer.CalculatePrintedSize(levelString);
				}

				// The level text is skipped only while a pending member of the own alliance, who
				// is not the local player, is in the positive half of the Step blink. The text
				// then alternates with the alliancePending marker drawn in the sprite pass.
				outColor = SetColorAlpha(white, this.alpha);
				// hide the text if the alliance invite should be showing
				if(pendingUser || !ownAlliance || !allianceValid || !pendingMember || Step(Time.time) <= 0){
					// This renders the actual text itself

					if(index + _fontVerts.size < maxIndex)
					{
						for (int indexX = 0; indexX < _fontVerts.size; indexX++)
						{
							// The level text is centred within 20 units, in the same way as the
							// name, at the zoom-dependent marker position.
							vertBuffer[index] = (GridRelativeWorldPos + midPointOfTile + (_fontVerts[indexX] / zoomLevel) + (zoomedInMarkerTextPos / zoomLevel) + new Vector3((20f - levelSize.x) * .5f, 0f, 0f) / zoomLevel + new Vector3(0,0,-21f))/ 1000f;
							UvBuffer[index] = _fontUvs[indexX];
							colorBuffer[index] = outColor;
							++index;
						}
					}
				}
				// The flag is cleared here after both texts have been considered, so a change is
				// rebuilt only in the next font pass.
				ReRenderText = false;
			}
			// sprites
			else if (material == SpriteMaterial)
			{
				// Zoom bands: above 0.5, the town image and shield; between markerZoomLevel and
				// 0.5, the shield alone; below markerZoomLevel, the small shield further down.
				if (zoomLevelNormalized > 0.5f)
				{
					RenderWorld(ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
				}
				// draw shield
				else if(zoomLevelNormalized > markerZoomLevel)
				{
					CachedSpriteData spriteData = _cachedSpriteData[shieldSprite];
					if (shielded && index + 4 < maxIndex)
					{
						// populate vertices
						for (int indexX = 0; indexX < 4; ++indexX)
						{
							UvBuffer[index] = spriteData.uvs[indexX];
							vertBuffer[index] = (GridRelativeWorldPos + spriteData.vertices[indexX] + new Vector3(0.0f, 0.0f, -20.0f)) / 1000f; 
							colorBuffer[index] = spriteColor;
							++index;
						}
					}
				}

				if (index + 4 < maxIndex)
				{
					string markerSpriteName = markerSprite;
					bool inRange = false;
					if (_kingdomInfo != null)
					{
						// AttackValidator must be assigned before a tile with kingdom data reaches
						// this line; if it is null, the call throws and the catch drops the rest
						// of the pass.
						inRange = AttackValidator(this._kingdomInfo.Level);
						markerSpriteName = inRange ? markerInRangeSprite : markerSprite;
					}
					// Each later case overrides the earlier ones, so the last match wins: level
					// marker, then alliance pip, then the blinking pending icon, then the local
					// player's own pending icon.
					if(allianceValid && isAllianceMember){
						if(ownAlliance){
							markerSpriteName = inRange ? ownAlliancePip : ownAllianceOutsideRange;
						} else {
							markerSpriteName = inRange ? otherAlliancePip : otherAllianceOutsideRange;
						}
					}
					if(ownAlliance && allianceValid && pendingMember && Step(Time.time) > 0){
						markerSpriteName = alliancePending;
					}
					if(ownAlliance && allianceValid && pendingUser){
						// pending individual invite here
						markerSpriteName = selfPending;
					}

					// The leader icon is written before the marker, at the same position and
					// depth, so the marker quad follows it in the buffer.
					CachedSpriteData spriteData = _cachedSpriteData[allianceCreator];
					if(isAllianceOwner && allianceValid && isAllianceMember){ 
						for (int indexX = 0; indexX < 4; ++indexX)
						{
							vertBuffer[index] = (GridRelativeWorldPos + midPointOfTile + (spriteData.vertices[indexX]/zoomLevel) + new Vector3(0.0f, 0.0f, -20.0f)) / 1000f;
							UvBuffer[index] = spriteData.uvs[indexX];
							colorBuffer[index] = spriteColor;
							++index;
						}
					}
					
					spriteData = _cachedSpriteData[markerSpriteName];
					for (int indexX = 0; indexX < 4; ++indexX)
					{
						vertBuffer[index] = (GridRelativeWorldPos + midPointOfTile + (spriteData.vertices[indexX]/zoomLevel) + new Vector3(0.0f, 0.0f, -20.0f)) / 1000f;
						UvBuffer[index] = spriteData.uvs[indexX];
						colorBuffer[index] = spriteColor;
						++index;
					}
				}

				// draw text background
				if (zoomLevelNormalized > 0.8f && index + 4 < maxIndex)
				{
					// The label background appears in the same zoom band as the name text and
					// fades with _labelAlphaLerp.
					CachedSpriteData textBackGroundData = _cachedSpriteData[textBackground];
					Color labelColor = SetColorAlpha(white, alpha * _labelAlphaLerp.Alpha);
					for (int indexX = 0; indexX < 4; ++indexX)
					{
						vertBuffer[index] = (GridRelativeWorldPos + (textBGPos + (textBackGroundData.vertices[indexX] / zoomLevel)) + new Vector3(0.0f, 0.0f, -20.0f)) / 1000f;
						UvBuffer[index] = textBackGroundData.uvs[indexX];
						colorBuffer[index] = labelColor;
						++index;
					}
				}

				if (zoomLevelNormalized < markerZoomLevel)
				{
					CachedSpriteData spriteData = _cachedSpriteData[shieldSprite];
					if (shielded && index + 4 < maxIndex)
					{
						// populate vertices
						for (int indexX = 0; indexX < 4; ++indexX)
						{
							UvBuffer[index] = spriteData.uvs[indexX];
							// At low zoom the shield is drawn at a fifth of its size and scaled by
							// 1/zoomLevel.
							vertBuffer[index] = (GridRelativeWorldPos + ((spriteData.vertices[indexX] * 0.2f)/zoomLevel) + new Vector3(0.0f, 0.0f, -20.0f)) / 1000f; 
							colorBuffer[index] = spriteColor;
							++index;
						}
					}
				}
				// sigil
				if (_kingdomInfo != null && zoomLevelNormalized > markerZoomLevel && sigilSpriteData != null && index + 4 < maxIndex)
				{
					// The glow needs a loaded sigil sprite, so it appears only together with the
					// sigil. It uses the shared SigilGlow scale and z +22, where the sigil uses
					// -22.
					Color sigilColor = SetColorAlpha(white, alpha * _sigilAlphaLerp.Alpha);
					CachedSpriteData sigilTextBackgroundData = _cachedSpriteData[sigilGlow];
					for (int indexX = 0; indexX < 4; ++indexX)
					{
						Vector3 vertex = sigilTextBackgroundData.vertices[indexX];
						vertex.Scale(SigilGlow);
						// Above zoom 0.5, the (-25,24) offset puts the glow, like the sigil,
						// beside the town image; below that both are centred on the tile.
						if (zoomLevelNormalized > 0.5f)
						{
							vertBuffer[index] = (GridRelativeWorldPos + ((vertex * 0.4f)/zoomLevel) + new Vector3(-25, 24, 22)) / 1000f;
						}
						else 
						{
							vertBuffer[index] = (GridRelativeWorldPos + ((vertex * 0.4f)/zoomLevel) + new Vector3(0, 0, 22)) / 1000f;
						}
						UvBuffer[index] = sigilTextBackgroundData.uvs[indexX];
						colorBuffer[index] = sigilColor;
						++index;
					}
				}
			}
			// sigils
			else if (material == SigilMaterial && !string.IsNullOrEmpty(UserID) && zoomLevelNormalized > markerZoomLevel)
			{
				// The sigil is requested on every call of this pass. The result arrives through
				// SetSigilCallBack, which fills sigilSpriteData for later frames.
				ClientSingleton.Instance.SigilManager.RequestSigil(UserID, SetSigilCallBack);
				if (sigilSpriteData != null && index + 4 < maxIndex)
				{
					Color sigilColor = _sigilAlphaLerp.CalculateColor(white, alpha);
					CachedSpriteData sigilTextBackgroundData = sigilSpriteData;
					for (int indexX = 0; indexX < 4; ++indexX)
					{
						Vector3 vertex = sigilTextBackgroundData.vertices[indexX];
						vertex.Scale(new Vector3(0.8333f, 1f, 1f));
						vertex *= 1.953125f;
						if (zoomLevelNormalized > 0.5f)
						{
							vertBuffer[index] = (GridRelativeWorldPos + ((vertex * 0.4f)/zoomLevel) + new Vector3(-25, 24, -22)) / 1000f;
						}
						else 
						{
							vertBuffer[index] = (GridRelativeWorldPos + ((vertex * 0.4f)/zoomLevel) + new Vector3(0, 0, -22)) / 1000f;
						}
						UvBuffer[index] = sigilTextBackgroundData.uvs[indexX];
						colorBuffer[index] = sigilColor;
						++index;
					}
				}
				else
				{
					// While no sprite is available, the sigil's lerp alpha is held at 0.
					_sigilAlphaLerp.Alpha = 0;
				}
			}

			// This is reached after whichever material's pass ran, unless that pass threw.
			DirtyKingdomInfoDisplayed = false;
		}
		catch (Exception e)
		{
		}
	}
	
	/// <summary>
	/// Only logs the value; no tile state changes.
	/// </summary>
	public void SetAllianceState(bool isMember){
		Belvevik.Lumberjack.Logger.LogUi(LogLevel.INFO, "Setting alliance state : " + isMember);
	}
	
	/// <summary>
	/// Reuses the existing sprite data object when one exists and refills it from SigilAtlas; the
	/// userId argument is not read.
	/// </summary>
	private void SetSigilCallBack(string userId, UIAtlas.Sprite sigilSprite)
	{
		if (sigilSpriteData == null)
		{
			sigilSpriteData = new CachedSpriteData();
		}
		sigilSpriteData.FillData(sigilSprite, SigilAtlas, false);
	}
	
	/// <summary>
	/// Set by KingdomInfoRecievedCallback and cleared at the end of every GenerateMeshData call
	/// that does not throw.
	/// </summary>
	public bool DirtyKingdomInfoDisplayed;
	/// <summary>
	/// Copied from the latest kingdom info; every shield quad depends on it.
	/// </summary>
	private bool shielded;

	public static AttackValidator AttackValidator;
}
