/*
 * Builds a UIAtlas over a render-target texture so each rendered sigil cell can be drawn as a
 * named sprite. Init and InitCraft lay out two different cell grids on that texture,
 * GetPixelRectForSlot turns a sprite name back into its pixel rect, and Update can attach the
 * atlas to a target sprite once.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Lumberjack;

public class SigilRenderUIAtlas : MonoBehaviour {
	
	[SerializeField] private UISprite TargetUISprite;
	[SerializeField] private bool UpdateTargetSprite = false;

	
	private UIAtlas			_uiAtlas;
	
	/// <summary>
	/// Grid layout with sprites named from "1" upward. In the last two rows each row stops at
	/// column rowXCount - 2, leaving a 2 by 2 block for one double-size "hiRes" sprite. A 4 by 4
	/// grid gives 12 small sprites plus "hiRes" at column 2, row 2.
	/// </summary>
	public void InitCraft(Texture renderTarget, int spriteSizeX, int spriteSizeY, int rowXCount, int rowYCount, int bigSpriteSizeX, int bigSpriteSizeY, int padding, string shaderName = "Unlit/Transparent Colored") {

		_uiAtlas = gameObject.AddComponent<UIAtlas>();
		_uiAtlas.AboveIdealScreenSizeMode = FilterMode.Point;
		_uiAtlas.BellowIdealScreenSizeMode = FilterMode.Point;

        Material mat = new Material(Shader.Find(shaderName));
        DontDestroyOnLoad(mat);
        mat.name = "SigilCacheUIAtlas";
        mat.mainTexture = renderTarget;
        _uiAtlas.spriteMaterial = mat;
		
        List<UIAtlas.Sprite> sizes = new List<UIAtlas.Sprite>();
		
		int spriteIndex = 0;
		
		// adding indices + higher resolution sprite for chest
		for (int j = 0 ; j < rowYCount ; ++j)
		{
	        for (int i = 0; i < rowXCount ; ++i)
	        {
				// the last 2 rows/2 columns are reserved for bigger sprites
				if (j >= rowYCount - 2 && i >= rowXCount - 2)
				{
					break;
				}
				spriteIndex++;
				
	            UIAtlas.Sprite sprite	= new UIAtlas.Sprite();

				int posX 				= (spriteSizeX * i) + i * padding;
				int posY				= (spriteSizeX * j) + j * padding;
				
				sprite.inner			= new Rect(posX, posY, spriteSizeX, spriteSizeY);
				sprite.outer			= new Rect(posX, posY, spriteSizeX, spriteSizeY);
				sprite.name				= spriteIndex.ToString();
				sizes.Add(sprite);
			}
		}
		
		int higherResIndexX		= rowXCount - 2;
		int higherResIndexY		= rowYCount - 2;
		
		UIAtlas.Sprite sprite2;
		int posX2;
		int posY2;
		sprite2					= new UIAtlas.Sprite();
			
		// With spriteSizeX 32 and padding 2 on a 4-wide grid, posX2 is 32 * 2 + 2 * 2 = 68.
		posX2 					= (spriteSizeX * higherResIndexX) + higherResIndexX * padding;
		posY2					= (spriteSizeX * higherResIndexY) + higherResIndexY * padding;
			
		sprite2.inner			= new Rect(posX2, posY2, spriteSizeX * 2, spriteSizeY * 2);
		sprite2.outer			= new Rect(posX2, posY2, spriteSizeX * 2, spriteSizeY * 2);
		sprite2.name			= "hiRes";
		sizes.Add(sprite2);

        _uiAtlas.spriteList = sizes;
	}

	/// <summary>
	/// Lays out one top row of rowXCount large sprites named "big0" to "big" plus (rowXCount - 1),
	/// then the small grid below it, shifted down by bigSpriteSizeY and named by cell index from
	/// "0". With rowXCount 8, the cell at row 1, column 3 is named "11".
	/// </summary>
	public void Init(Texture renderTarget, int spriteSizeX, int spriteSizeY, int rowXCount, int rowYCount, int bigSpriteSizeX, int bigSpriteSizeY, int padding, string shaderName = "Unlit/Transparent Colored") {

		_uiAtlas = gameObject.AddComponent<UIAtlas>();
		_uiAtlas.AboveIdealScreenSizeMode = FilterMode.Point;
		_uiAtlas.BellowIdealScreenSizeMode = FilterMode.Point;
        
        Material mat = new Material(Shader.Find(shaderName));
        DontDestroyOnLoad(mat);
        mat.name = "SigilCacheUIAtlas";
        mat.mainTexture = renderTarget;
        _uiAtlas.spriteMaterial = mat;
		
        List<UIAtlas.Sprite> sizes = new List<UIAtlas.Sprite>();
		
		// writing bigger sprites
		for (int i = 0; i < rowXCount ; ++i)
		{			
			UIAtlas.Sprite sprite	= new UIAtlas.Sprite();

			int posX 				= (bigSpriteSizeX * i) + i * padding;
			int posY				= 0;
			
			// +1.5 and -1 top and bottom is for sprite offsets throwing off the next and/or previous sprite
			sprite.inner			= new Rect(posX + 1.5f, posY - 1.0f, bigSpriteSizeX, bigSpriteSizeY - 1.0f);
			sprite.outer			= new Rect(posX + 1.5f, posY - 1.0f, bigSpriteSizeX, bigSpriteSizeY - 1.0f);
			sprite.name				= "big" + i;
			sizes.Add(sprite);
		}
		
		// adding indices
		for (int j = 0 ; j < rowYCount ; ++j)
		{
	        for (int i = 0; i < rowXCount ; ++i)
	        {
				UIAtlas.Sprite sprite	= new UIAtlas.Sprite();

				int posX 				= (spriteSizeX * i) + i * padding;
				int posY				= (spriteSizeX * j) + j * padding + bigSpriteSizeY;
				
				sprite.inner			= new Rect(posX + 1.5f, posY - 1.0f, spriteSizeX, spriteSizeY - 1.0f);
				sprite.outer			= new Rect(posX + 1.5f, posY - 1.0f, spriteSizeX, spriteSizeY - 1.0f);
				sprite.name				= ((rowXCount * j) + i).ToString();
				sizes.Add(sprite);
			}
		}
		
        _uiAtlas.spriteList = sizes;
	}

	/// <summary>
	/// Unknown names log a warning and fall back to a 1 by 1 rect at the origin instead of
	/// returning null.
	/// </summary>
	public Rect GetPixelRectForSlot(string slotNr) {

		UIAtlas.Sprite sprite = _uiAtlas.GetSprite(slotNr);
        if (sprite == null)
        {
            Logger.LogUi(LogLevel.WARN, "SigilRenderUIAtlas:GetPixelRectForSlot - no sprite available for slot " + slotNr);
            return Rect.MinMaxRect(0, 0, 1, 1);
        }

        return sprite.outer;
	}

    public void Update()
    {
        // The flag is cleared after one assignment, so setting it in the inspector applies the
        // atlas to TargetUISprite once.
        if (UpdateTargetSprite == true)
        {
            // this should not be required but unittys recompile wrecks the components
            if (_uiAtlas == null)
            {
                _uiAtlas = gameObject.AddComponent<UIAtlas>();
            }

            TargetUISprite.atlas = _uiAtlas;
            UpdateTargetSprite = false;
        }
    }
}
