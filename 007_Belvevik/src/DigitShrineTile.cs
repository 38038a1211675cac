/*
 * Draws one shrine tile on the world map into shared vertex, color and UV buffers. Each material
 * pass draws something different. The sprite pass draws a shadow, the shrine sprite and the
 * occupier's sigil glow. The sigil pass draws the occupier's sigil. The influence pass draws an
 * alliance influence disk. UpdateContents and KingdomInfoRecievedCallback track the occupier and
 * its kingdom info. Each sigil pass asks SigilLargeManager for the sigil, and SetSigilCallBack
 * stores the result for later passes. Sprite tables and the disk mesh are static, so the first
 * tile built fills them.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model;

using Belvevik.Lumberjack;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Shared.Utility;

public class DigitShrineTile : DigitBaseTile
{
	/// <summary>
	/// Shared by all shrine tiles; created empty and filled only by the constructor that first
	/// builds the sprite tables.
	/// </summary>
	protected static Dictionary<string, CachedSpriteData> _cachedSpriteData = null;
	
	protected static Dictionary<ShrineTypes, string> _shrineSpriteHeld = null;
	protected static Dictionary<ShrineTypes, Vector3> _shrineOffsets = null;

	/// <summary>
	/// Disk mesh for the influence pass, built once and shared.
	/// </summary>
	protected static CachedDiskData _cachedDiskData = null;
	
	/// <summary>
	/// Added to two of the shadow quad's corners to stretch the shadow out from the shrine.
	/// </summary>
	public static Vector3 ShrineShadowOffset = new Vector3(210f, -120f, 0);

	ShrineTypes _resourceType = ShrineTypes.FAITH;

	bool _occupied = false;

	public string UserID;

	private const string sigilGlow = "SigilGlow";
	string _occupierId = null;

	/// <summary>
	/// Sigil placement; R is added to corners 2 and 3 and B to corners 0 and 2, for both the sigil
	/// and its glow.
	/// </summary>
	public static Vector3 SigilOffset = new Vector3(102f, -145f, -36f);
	public static Vector3 SigilOffsetR = new Vector3(0f, 0, 0);
	public static Vector3 SigilOffsetB = new Vector3(0f, 0, 0);
	
	private KingdomInfo _kingdomInfo = null;

	/// <summary>
	/// Null until SetSigilCallBack fills it; set back to null whenever the occupier, occupancy or
	/// kingdom info becomes stale.
	/// </summary>
	private CachedSpriteData sigilSpriteData;
	private AlphaLerp _sigilAlphaLerp = new AlphaLerp();
	
	/// <summary>
	/// When the user does not match, the sigil is cleared and the given kingdom info is not
	/// stored.
	/// </summary>
	public void KingdomInfoRecievedCallback(string userId, KingdomInfo kingdomInfo)
	{
		// Clears the sigil for an empty user id, a null info, or a user other than the current
		// non-empty UserID.
		if (string.IsNullOrEmpty(userId) || kingdomInfo == null ||(!string.IsNullOrEmpty(UserID) && userId != UserID))
		{
			sigilSpriteData = null;
			Belvevik.Lumberjack.Logger.LogUi(LogLevel.DEBUG, "KingdomInfoRecievedCallback userID changed");
		}
		
		// Info for another user is dropped; with no UserID set, any info, even null, is stored.
		if (!string.IsNullOrEmpty(UserID) && userId != UserID)
		{
			return;
		}
		
		_kingdomInfo = kingdomInfo;
	}
	
	/// <summary>
	/// Clears the sigil only when kingdom info is present; without it the sigil data is kept.
	/// </summary>
	public override void ReleaseSigilSprite()
	{
		if (_kingdomInfo != null)
		{
			if (sigilSpriteData != null)
			{
				sigilSpriteData = null;
			}
		}
	}
	
	/// <summary>
	/// Returns true when the caller should request kingdom info; this stays true on every call
	/// while an occupier is set and no info has arrived.
	/// </summary>
	public bool UpdateContents(string occupierId, bool occupied)
	{
		bool requested = false;
		
		if (occupied != _occupied)
		{
			_occupied = occupied;
			
			if (!_occupied)
			{
				sigilSpriteData = null;
			}
		}
		
		// This runs whenever the occupier changes, including to or from a null occupier.
		if (_occupierId != occupierId)
		{
			_occupierId = occupierId;

			if (_occupierId != null)
			{
				UserID = _occupierId;
				requested = true;
				Belvevik.Lumberjack.Logger.LogUi(LogLevel.DEBUG, "UpdateContents requestKingdomInfo");
			}
			
			sigilSpriteData = null;			
			UserID = _occupierId;
			_kingdomInfo = null;
		}
		
		// After an occupier change _kingdomInfo is null, so this branch decides the result for any
		// non-null occupier.
		if (_occupierId != null && _kingdomInfo == null)
		{
			requested = true;	
			sigilSpriteData = null;
			UserID = _occupierId;
		}

		return requested;

	}
	
	/// <summary>
	/// Dictionary.Add throws on a repeated name, so each sprite is cached once.
	/// </summary>
	private void CreateCachedSpriteData(string spriteName, UIAtlas atlas)
	{
		CachedSpriteData spriteData = new CachedSpriteData();
		spriteData.FillData(atlas.GetSprite(spriteName), atlas, false);
		_cachedSpriteData.Add(spriteName, spriteData);
	}

	/// <summary>
	/// The sprite tables, the disk and the glow sprite are built together, only while
	/// _shrineSpriteHeld is null.
	/// </summary>
	public DigitShrineTile(ShrineTypes type, string occupierId, bool occupied, MapPoint tilePos, MapPoint gridUpperLeft, Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas)
			: base(tilePos, gridUpperLeft, fontMat, spriteAtlas, sigilAtlas)
	{
		_resourceType = type;
		_occupied = occupied;
		_occupierId = occupierId;
		if (occupierId != null)
		{
			UserID = occupierId;
		}

		if (_cachedSpriteData == null)
		{
			_cachedSpriteData = new Dictionary<string, CachedSpriteData>();
		}
		
		
		if (_shrineSpriteHeld == null)
		{
			_shrineSpriteHeld = new Dictionary<ShrineTypes, string>();
			_shrineOffsets = new Dictionary<ShrineTypes, Vector3>();
			
			_shrineSpriteHeld.Add(ShrineTypes.OPPRESSION, "shrine_abolition_occupied");
			_shrineSpriteHeld.Add(ShrineTypes.DAMNED, "shrine_damned_occupied");
			_shrineSpriteHeld.Add(ShrineTypes.FAITH, "shrine_life_occupied");
			_shrineSpriteHeld.Add(ShrineTypes.FIRE, "shrine_fire_occupied");
			_shrineSpriteHeld.Add(ShrineTypes.HASTE, "shrine_wind_occupied");
			_shrineSpriteHeld.Add(ShrineTypes.PROTECTION, "shrine_protection_occupied");
			_shrineSpriteHeld.Add(ShrineTypes.STRENGTH, "shrine_strength_occupied");
			
			

			_shrineOffsets.Add(ShrineTypes.OPPRESSION, new Vector3(0, 0, 0));
			_shrineOffsets.Add(ShrineTypes.DAMNED, new Vector3(0, 0, 0));
			_shrineOffsets.Add(ShrineTypes.FAITH, new Vector3(0, 0, 0));
			_shrineOffsets.Add(ShrineTypes.FIRE, new Vector3(0, 0, 0));
			_shrineOffsets.Add(ShrineTypes.HASTE, new Vector3(0, 0, 0));
			_shrineOffsets.Add(ShrineTypes.PROTECTION, new Vector3(-0, 0, 0));
			_shrineOffsets.Add(ShrineTypes.STRENGTH, new Vector3(0, 0, 0));
			
			foreach (var spriteData in _shrineSpriteHeld.Values)
			{
				CreateCachedSpriteData(spriteData, SpriteAtlas);
			}
			
			// The disk is filled only here, so the influence pass depends on a shrine tile having
			// been constructed.
			if (_cachedDiskData == null)
			{
				_cachedDiskData = new DigitBaseTile.CachedDiskData();
				_cachedDiskData.FillData(30, 10f * 0.001f, 300f);
			}

			CreateCachedSpriteData(sigilGlow, SpriteAtlas);
			
		}
	}

	/// <summary>
	/// Writes two quads from the same sprite: a translucent shadow, then the shrine in the tile
	/// color; each needs its own free space, so the shadow can be written without the shrine.
	/// </summary>
	private void RenderWorld(ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex)
	{
		string currentSprite = _shrineSpriteHeld[_resourceType];
		Vector3 offset = _shrineOffsets[_resourceType];
		CachedSpriteData cached = _cachedSpriteData[currentSprite];

		// The offsets are in tile units of 128; with every offset zero, the sprite is only lifted
		// 128 up.
		Vector3 preOffset = offset * 128f + new Vector3(GridRelativeWorldPos.x, GridRelativeWorldPos.y + 128f, 0);
		
		// Shadow
		if (index + 4 < maxIndex)
		{
			for (int i = 0; i < 4; ++i)
			{
				UvBuffer[index] = cached.uvs[i];
				
				Vector3 localOffset = new Vector3(0, 20f, 0);	
				colorBuffer[index] = new Color(0f, 0f, 0f, 0.4f);
				// Corners 0 and 2 are pushed by ShrineShadowOffset and made fully transparent,
				// while corners 1 and 3 move 20 up at alpha 0.4, so the shadow fades out along its
				// stretched edge.
				if (i == 0 || i == 2)
				{
					localOffset = ShrineShadowOffset;
					colorBuffer[index] = new Color(0, 0, 0, 0);
				}
				
				vertBuffer[index] = (preOffset + cached.vertices[i] + localOffset) / 1000;
				++index;
			}
		}
		
		
		// Actual Color of the spite
		if (index + 4 < maxIndex)
		{
			for (int i = 0; i < 4; ++i)
			{
				UvBuffer[index] = cached.uvs[i];

				vertBuffer[index] = (preOffset + cached.vertices[i]) / 1000;
				colorBuffer[index] = spriteColor;
				++index;
			}
		}
	}
	
	
	/// <summary>
	/// The influence pass returns before the other passes; the font pass draws nothing.
	/// </summary>
	public override void GenerateMeshData(Material material, ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex)
	{
		UpdateBlending();
		
		bool hasInfluence = false;
		bool isOwner = false;
		bool isMyAlliance = false;
		DigitKingdomTile.AllianceInfluence myAllianceInfluence = null;
		
		// An influence counts only when it matches the occupier's alliance, a user is set and it
		// is not yet disabled; the last match wins.
		foreach (var currentInfluence in DigitKingdomTile.s_allianceInfluences)
		{
			if (_kingdomInfo != null && currentInfluence.AllianceId == _kingdomInfo.Alliance && !string.IsNullOrEmpty(UserID) && currentInfluence.TimeDisabled > Time.time)
			{
				
				hasInfluence = true;
				isOwner = currentInfluence.Alliance.Members.Contains(UserID);
				isMyAlliance = (currentInfluence.AllianceId == DigitKingdomTile.ownAllianceId);

				myAllianceInfluence = currentInfluence;
			}

		}
		
		if(material == DigitKingdomTile.InfluenceMaterial)
		{
			// The disk is drawn only for the player's own alliance, and only when the occupier is
			// a member of it.
			if (hasInfluence && isMyAlliance && isOwner && myAllianceInfluence != null && index + _cachedDiskData.vertices.Length < maxIndex)
			{
				
				// Alpha rises from 0 to 1 over the 0.6 s after activation and falls to 0 over the
				// last 2 s before disabling; at full values the color alpha is the tile alpha ×
				// 0.2.
				float influenceAlpha = LinearMap(Time.time,  myAllianceInfluence.TimeActivated, myAllianceInfluence.TimeActivated + 0.6f, 0f, 1f);
				influenceAlpha *= LinearMap(Time.time, myAllianceInfluence.TimeDisabled-2, myAllianceInfluence.TimeDisabled, 1f, 0f);
				
				var preColor = (isMyAlliance ? Utilities.KOTR_Alliance_Own_Color : Utilities.KOTR_Alliance_Other_Color);
				Color myColor = DigitBaseTile.SetColorAlpha((preColor),alpha * influenceAlpha*0.2f);
				
				// The disk vertices are written only when they fit before maxIndex, and no
				// UVs are written.
				for (int i = 0; i < _cachedDiskData.vertices.Length; ++i)
				{
					vertBuffer[index] = (GridRelativeWorldPos + _cachedDiskData.vertices[i] 
						+ new Vector3( 0,0,-20f)) / 1000;
					colorBuffer[index] = myColor;
						
					++index;
				}
			}

			return;
		}
		
		if (material == this.FontMaterial)
		{
			
		}
		else
		if (material == this.SpriteMaterial)
		{
			RenderWorld(ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
			
			// The glow needs both kingdom info and a loaded sigil, so it appears only after both
			// callbacks have run.
			if(_kingdomInfo != null)
			{
				if (sigilSpriteData != null && index + 4 < maxIndex)
				{
					Color cachedColor = SetColorAlpha(white, alpha * _sigilAlphaLerp.Alpha);
					
					var glowData = _cachedSpriteData[sigilGlow];
					for (int i = 0; i < 4; ++i)
					{
					
						Vector3 localPos = glowData.vertices[i];
						localPos.Scale(DigitKingdomTile.SigilGlow);
						// Same corner offsets as the sigil quad, so the glow lines up with the
						// sigil.
						if (i >= 2)
						{
							localPos +=SigilOffsetR;
						}
						if (i == 2 || i == 0)
						{
							localPos += SigilOffsetB;
						}

						vertBuffer[index] = (GridRelativeWorldPos + new Vector3(0,20,0) + localPos* 1.2f + SigilOffset)
							/ 1000;

						UvBuffer[index] = glowData.uvs[i];
					
						colorBuffer[index] = cachedColor;

						++index;
					}
				}  
			}
		} else if (material == this.SigilMaterial)
		{
			// Nothing is drawn for an unoccupied shrine or a null occupier.
			if(_occupied && _occupierId != null)
			{
				// While occupied, the sigil is requested again on every sigil pass. The callback
				// fills sigilSpriteData, which is then drawn on a later pass.
				ClientSingleton.Instance.SigilLargeManager.RequestSigil(_occupierId, SetSigilCallBack);

				if (sigilSpriteData != null && index + 4 < maxIndex)
				{
					Color cachedColor = _sigilAlphaLerp.CalculateColor(white, alpha);
				
					var spriteData = sigilSpriteData;
				
					for (int i = 0; i < 4; ++i)
					{
					
						// A corner at (60, 60) becomes about (97.7, 117.2) after the x scale and
						// the 1.953125 factor, then (117.2, 140.6) after the 1.2 below.
						Vector3 localPos = spriteData.vertices[i];
						localPos.Scale(new Vector3(0.8333f, 1, 1));

						localPos *= 1.953125f;

						if (i >= 2)
						{
							localPos +=SigilOffsetR;
						}
						if (i == 2 || i == 0)
						{
							localPos += SigilOffsetB;
						}
										
					
					
						vertBuffer[index] = (GridRelativeWorldPos + localPos* 1.2f + SigilOffset) / 1000;

						UvBuffer[index] = spriteData.uvs[i];
					
						colorBuffer[index] = cachedColor;

						++index;
					}
				}  
			}
		}
	}
	/// <summary>
	/// The user id is not checked; the sprite is written into the existing object when there is
	/// one, or a new one otherwise.
	/// </summary>
	private void SetSigilCallBack(string userId, UIAtlas.Sprite sigilSprite)
	{
		if (sigilSpriteData == null)
		{
			sigilSpriteData = new CachedSpriteData();
		}

		sigilSpriteData.FillData(sigilSprite, SigilAtlas, false);
	}	
}
