// Stand-in for NGUI's UISpriteAnimation (not the real library): steps its sprite through the atlas sprites whose names start with namePrefix.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;

	UISprite mSprite;
	float mDelta = 0f;
	int mIndex = 0;
	bool mActive = true;
	List<string> mSpriteNames = new List<string>();

	void Start()
	{
		RebuildSpriteList();
	}

	void Update()
	{
		if (!mActive || mSpriteNames.Count < 2 || framesPerSecond <= 0) return;
		mDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		while (rate < mDelta)
		{
			mDelta -= rate;
			if (++mIndex >= mSpriteNames.Count)
			{
				mIndex = 0;
				mActive = loop;
			}
			if (mActive) mSprite.spriteName = mSpriteNames[mIndex];
		}
	}

	void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite == null || mSprite.atlas == null) return;
		List<UIAtlas.Sprite> sprites = mSprite.atlas.spriteList;
		for (int i = 0; i < sprites.Count; ++i)
		{
			string name = sprites[i].name;
			if (string.IsNullOrEmpty(namePrefix) || (name != null && name.StartsWith(namePrefix))) mSpriteNames.Add(name);
		}
		mSpriteNames.Sort(string.CompareOrdinal);
	}

	/// <summary>Goes back to the first frame and plays again.</summary>
	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		if (mSprite != null && mSpriteNames.Count > 0) mSprite.spriteName = mSpriteNames[0];
	}
}
