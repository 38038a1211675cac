// Stand-in for NGUI's UIAtlas (not the real library): a material and a list of named sprite rectangles; no art. A blank atlas (missing art:
// no sprites listed) has a blank material and every sprite asked of it, blank.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	/// <summary>One sprite of the atlas: where it sits on the texture.</summary>
	[System.Serializable]
	public class Sprite
	{
		public string name;
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
		public float paddingLeft = 0f;
		public float paddingRight = 0f;
		public float paddingTop = 0f;
		public float paddingBottom = 0f;
		/// <summary>A sprite drawn at twice the resolution it is shown at.</summary>
		public bool isHDAsset = false;

		/// <summary>The scale from the sprite's pixels to the size it is shown at.</summary>
		public float HDmodifer { get { return isHDAsset ? 0.5f : 1f; } }
		/// <summary>The divisor from the sprite's pixels to the size it is shown at.</summary>
		public int HDIntModifer { get { return isHDAsset ? 2 : 1; } }
	}

	public enum Coordinates
	{
		Pixels,
		TexCoords,
	}

	[SerializeField] Material material;
	[SerializeField] List<Sprite> sprites = new List<Sprite>();
	[SerializeField] Coordinates mCoordinates = Coordinates.Pixels;
	[SerializeField] UIAtlas mReplacement;

	/// <summary>The atlas's texture carries its alpha in a second texture.</summary>
	public bool SplitAlpha = false;
	public FilterMode AboveIdealScreenSizeMode = FilterMode.Bilinear;
	public FilterMode BellowIdealScreenSizeMode = FilterMode.Bilinear;

	public Material spriteMaterial
	{
		get { return (mReplacement != null) ? mReplacement.spriteMaterial : (material ?? BlankMaterial()); }
		set { if (mReplacement != null) mReplacement.spriteMaterial = value; else material = value; }
	}

	public List<Sprite> spriteList
	{
		get { return (mReplacement != null) ? mReplacement.spriteList : sprites; }
		set { if (mReplacement != null) mReplacement.spriteList = value; else sprites = value; }
	}

	public Texture texture
	{
		get { return (mReplacement != null) ? mReplacement.texture : (spriteMaterial != null ? spriteMaterial.mainTexture : null); }
	}

	[System.NonSerialized] Dictionary<string, Sprite> mBlankSprites;

	// A blank atlas's material: blank art.
	Material BlankMaterial()
	{
		if (sprites.Count > 0) return null;
		material = new Material(Shader.Find("Unlit/Transparent Colored"));
		material.mainTexture = new Texture2D(1, 1);
		return material;
	}

	public Coordinates coordinates
	{
		get { return (mReplacement != null) ? mReplacement.coordinates : mCoordinates; }
		set { if (mReplacement != null) mReplacement.coordinates = value; else mCoordinates = value; }
	}

	/// <summary>Another atlas that this one hands every request to.</summary>
	public UIAtlas replacement
	{
		get { return mReplacement; }
		set
		{
			UIAtlas rep = value;
			if (rep == this) rep = null;
			mReplacement = rep;
		}
	}

	/// <summary>The names of all the atlas's sprites.</summary>
	public List<string> GetListOfSprites()
	{
		List<Sprite> list = spriteList;
		List<string> names = new List<string>(list.Count);
		for (int i = 0; i < list.Count; ++i)
			if (!string.IsNullOrEmpty(list[i].name)) names.Add(list[i].name);
		return names;
	}

	/// <summary>The sprite with this name, or null when the atlas has none (a blank atlas has them all).</summary>
	public Sprite GetSprite(string name)
	{
		if (mReplacement != null) return mReplacement.GetSprite(name);
		if (string.IsNullOrEmpty(name)) return null;
		if (sprites.Count == 0)
		{
			if (mBlankSprites == null) mBlankSprites = new Dictionary<string, Sprite>();
			Sprite blank;
			if (!mBlankSprites.TryGetValue(name, out blank)) mBlankSprites[name] = blank = new Sprite { name = name };
			return blank;
		}
		for (int i = 0, imax = sprites.Count; i < imax; ++i)
		{
			Sprite s = sprites[i];
			if (!string.IsNullOrEmpty(s.name) && name == s.name) return s;
		}
		return null;
	}
}
