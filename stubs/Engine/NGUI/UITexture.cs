// Stand-in for NGUI's UITexture (not the real library): keeps its texture, alpha texture, shader and UV rectangle; no drawing.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;
	[SerializeField] Texture mAlphaTexture;
	[SerializeField] Shader mShader;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	Material mMat;

	public Texture mainTexture
	{
		get { return mTexture; }
		set
		{
			if (mTexture == value) return;
			mTexture = value;
			if (mMat != null) mMat.mainTexture = value;
			MarkAsChanged();
		}
	}

	/// <summary>The texture that carries the alpha of mainTexture (the material's _AlphaTex).</summary>
	public Texture alphaTexture
	{
		get { return mAlphaTexture; }
		set
		{
			if (mAlphaTexture == value) return;
			mAlphaTexture = value;
			if (mMat != null) mMat.SetTexture("_AlphaTex", value);
			MarkAsChanged();
		}
	}

	/// <summary>The widget's shader; one that was never set is NGUI's default, Unlit/Texture.</summary>
	public Shader shader
	{
		get { if (mShader == null) mShader = Shader.Find("Unlit/Texture"); return mShader; }
		set
		{
			if (mShader == value) return;
			mShader = value;
			if (mMat != null) mMat.shader = value;
			MarkAsChanged();
		}
	}

	/// <summary>The widget's own material, made from its shader and textures when first asked for.</summary>
	public Material material
	{
		get
		{
			if (mMat == null)
			{
				mMat = new Material(mShader);
				mMat.mainTexture = mTexture;
				if (mAlphaTexture != null) mMat.SetTexture("_AlphaTex", mAlphaTexture);
			}
			return mMat;
		}
	}

	/// <summary>The part of the texture shown, in texture coordinates.</summary>
	public Rect uvRect
	{
		get { return mRect; }
		set { if (mRect != value) { mRect = value; MarkAsChanged(); } }
	}
}
