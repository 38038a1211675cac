using Belvevik.Lumberjack;
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Digit/NGUI/Grid/Atlas Sprites Fill")]
[RequireComponent(typeof(UIGrid))]
/// <summary>
/// This takes all the sprites of a certain atlas and puts them in a grid
/// Example: if you have an atlas with e.g. icons, simply drag this script into an empty gameobject and it will
/// fill your atlas with all sprites.
/// Customizable options: grid-type and filterstring
/// Usage: provide a gameobject with an UISprite (this is just an example)
///        e.g. this could be your avatarframe + portrait
/// </summary>
public class UIAtlasSpritesGrid : MonoBehaviour
{
	public GameObject PrototypeUISprite;
	public UIAtlas Atlas;
    public UIPanel SpritesParentPanel;
    public bool OverwritePrototype;

    private bool _isPopulated;

	public string FilterPrefix = "i_";

	/// <summary>
	/// An error is logged for a missing prototype, but PopulateGrid still runs and fails when it
	/// reads the prototype.
	/// </summary>
	void Awake ()
	{
		if (PrototypeUISprite == null) { Logger.LogUi (LogLevel.ERROR, "UIAtlasSpritesGrid: prototype GO with UISprite component not available: " + name); }
        PopulateGrid();
    }

    public void PopulateGrid()
    {
        // This guard stops a second call from filling the grid twice.
        if (_isPopulated)
        {
            return;
        }
        UISprite prototypeSprite = PrototypeUISprite.GetComponent<UISprite>();
        if (prototypeSprite == null)
        {
            Logger.LogUi(LogLevel.ERROR, "UIAtlasSpritesGrid: prototype GO has not UISprite component: " + name);
            return;
        }

        List<UIAtlas.Sprite> filteredSpriteList = Atlas.spriteList.FindAll(FindSprites);
        int i = 0;

        // The prototype takes the first matching sprite, so there is no extra copy of it. With no
        // matching sprites, the prototype is left as it is.
        if (OverwritePrototype && filteredSpriteList.Count > 0)
        {
            OverwritePrototypeSprite(0, filteredSpriteList[0]);
            i = 1;
        }

        for (; i < filteredSpriteList.Count; i++)
        {
            CreateElement(i, filteredSpriteList[i]);
        }
        GetComponent<UIGrid>().Reposition();
        _isPopulated = true;
    }

	bool FindSprites(UIAtlas.Sprite sprite)
	{
		// The match is case-sensitive and only checks the start of the name. The default prefix is
		// "i_".
		if (sprite.name.StartsWith(FilterPrefix))
		{
			return true;
		}
		return false;
	}

	void CreateElement(int index, UIAtlas.Sprite atlasSprite)
	{
		GameObject newSpriteObject = (GameObject)Instantiate(PrototypeUISprite);
		UISprite sprite = newSpriteObject.GetComponent<UISprite>();
		sprite.panel = PrototypeUISprite.GetComponent<UISprite>().panel;
		sprite.atlas = Atlas;
		sprite.spriteName = atlasSprite.name;
		// This parent is replaced a few lines below by this grid's transform.
		sprite.gameObject.transform.parent = PrototypeUISprite.transform.parent;
		sprite.gameObject.name = PrototypeUISprite.name + "_" + atlasSprite.name;

		sprite.gameObject.transform.parent = this.transform;
		// The world position is copied first, and UIGrid.Reposition in PopulateGrid moves it into
		// its grid slot afterwards.
		sprite.gameObject.transform.position = PrototypeUISprite.transform.position;
		sprite.gameObject.transform.localScale = PrototypeUISprite.transform.localScale;
		sprite.gameObject.transform.localRotation = PrototypeUISprite.transform.localRotation;
	}

    void OverwritePrototypeSprite(int index, UIAtlas.Sprite atlasSprite)
    {
        GameObject newSpriteObject = PrototypeUISprite;
        UISprite sprite = newSpriteObject.GetComponent<UISprite>();
        sprite.spriteName = atlasSprite.name;
        sprite.gameObject.name = PrototypeUISprite.name + "_" + atlasSprite.name;
        sprite.gameObject.transform.parent = this.transform;
        sprite.gameObject.transform.position = PrototypeUISprite.transform.position;
        sprite.gameObject.transform.localScale = PrototypeUISprite.transform.localScale;
        sprite.gameObject.transform.localRotation = PrototypeUISprite.transform.localRotation;
    }


    
    /// <summary>
    /// The index is the child order in this transform, which is also the grid order once it is
    /// filled.
    /// </summary>
    public string GetAtlasSpriteNameByIndex(int index)
    {
        return transform.GetChild(index).GetComponent<UISprite>().spriteName;
    }

    public int GetAtlasSpriteIndexByName(string name)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponent<UISprite>().spriteName == name)
            {
                return i;
            }
        }
        // -1 means no child shows that sprite.
        return -1;
    }
}
