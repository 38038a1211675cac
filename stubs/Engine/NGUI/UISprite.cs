// Stand-in for NGUI's UISprite (not the real library): keeps its atlas, sprite name, type and fill; no drawing.
using UnityEngine;

public class UISprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
	}

	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360,
	}

	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	[SerializeField] Type mType = Type.Simple;
	[SerializeField] FillDirection mFillDirection = FillDirection.Radial360;
	[SerializeField] float mFillAmount = 1.0f;
	[SerializeField] bool mInvert = false;

	/// <summary>The colour at the centre of a radial gradient.</summary>
	public Color RadialInnerColor = Color.white;
	/// <summary>Whether the sprite is tinted with the radial gradient.</summary>
	public bool useGradientColors = false;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { if (mAtlas != value) { mAtlas = value; MarkAsChanged(); } }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } }
	}

	public Type type
	{
		get { return mType; }
		set { if (mType != value) { mType = value; MarkAsChanged(); } }
	}

	public FillDirection fillDirection
	{
		get { return mFillDirection; }
		set { if (mFillDirection != value) { mFillDirection = value; MarkAsChanged(); } }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { float v = Mathf.Clamp01(value); if (mFillAmount != v) { mFillAmount = v; MarkAsChanged(); } }
	}

	public bool invert
	{
		get { return mInvert; }
		set { if (mInvert != value) { mInvert = value; MarkAsChanged(); } }
	}

	/// <summary>The sprite's data in its atlas, or null when the atlas has no sprite of that name.</summary>
	public UIAtlas.Sprite GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	/// <summary>The sprite's outer rectangle in texture coordinates (0-1).</summary>
	public Rect outerUV
	{
		get
		{
			UIAtlas.Sprite sp = GetAtlasSprite();
			if (sp == null) return new Rect(0f, 0f, 1f, 1f);
			Texture tex = mAtlas.texture;
			if (mAtlas.coordinates == UIAtlas.Coordinates.TexCoords || tex == null) return sp.outer;
			return NGUIMath.ConvertToTexCoords(sp.outer, tex.width, tex.height);
		}
	}

	/// <summary>Shows another sprite of the same atlas.</summary>
	public void ChangeSprite(string name)
	{
		spriteName = name;
	}

	/// <summary>Marks the sprite for a new look-up of its texture coordinates (force: even if unchanged).</summary>
	public void UpdateUVs(bool force)
	{
		if (force) MarkAsChanged();
	}

	/// <summary>A simple or filled sprite takes its sprite's size in pixels.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UIAtlas.Sprite sp = GetAtlasSprite();
		if (sp == null || mType == Type.Sliced || mType == Type.Tiled) return;
		Rect outer = sp.outer;
		Texture tex = mAtlas.texture;
		if (mAtlas.coordinates == UIAtlas.Coordinates.TexCoords && tex != null)
			outer = NGUIMath.ConvertToPixels(outer, tex.width, tex.height, true);
		width = Mathf.RoundToInt(outer.width) / sp.HDIntModifer;
		height = Mathf.RoundToInt(outer.height) / sp.HDIntModifer;
	}
}
