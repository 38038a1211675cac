/*
 * Fills a UIGrid with color swatches, one per entry in colors. The prototype sprite becomes the
 * first swatch, and a clone of it is made for each later color and parented to this object before
 * the grid repositions them. _isPopulated makes the fill run once, whether it starts from Awake or
 * from an explicit call. FindIndexByColor maps a float Color back to its palette index.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Lumberjack;

[RequireComponent(typeof(UIGrid))]
[AddComponentMenu("Belvevik/NGUI/Grid/Color Fill")]
public class UIColorGrid : MonoBehaviour
{
	public GameObject PrototypeUISprite;	
	public List<Color32> colors = new List<Color32>();

	bool _isPopulated;

	#region private API
	void Awake ()
	{
		if ( PrototypeUISprite == null )
		{
			Logger.LogUi(LogLevel.WARN, "UIColorGrid: prototype GO with UISprite component not available: "+name);
		}
		
		PopulateGrid ();
	}
	#endregion

	#region interface
	public void PopulateGrid()
	{
		// The flag is set only after a successful fill, so a call that returned early because the
		// sprite was missing can be retried.
		if (_isPopulated)
			return;

		UISprite spriteProto = PrototypeUISprite.GetComponent<UISprite>();
		if (spriteProto == null)
		{
			Logger.LogUi(LogLevel.WARN, "UIColorGrid: prototype GO has not UISprite component: "+name);
			return;
		}

		// colors must hold at least one entry, since the prototype takes colors[0].
		spriteProto.color = colors[0];

		// skip the first one, index = 1
		for (int index = 1; index < colors.Count; index ++)
		{
			CreateColorElement(index);
		}
        GetComponent<UIGrid>().Reposition(false);
		
		_isPopulated = true;
	}
	
	void CreateColorElement(int index)
	{
        GameObject colorElement = (GameObject)Object.Instantiate(PrototypeUISprite);	
		UISprite spriteComp = colorElement.GetComponent<UISprite>();
		spriteComp.color = colors[index];
		colorElement.name = colorElement.name + index.ToString();
		colorElement.transform.parent = transform;
		// Each clone starts at the prototype's world position; UIGrid.Reposition then lays the
		// swatches out.
		colorElement.transform.position = PrototypeUISprite.transform.position;
		colorElement.transform.localScale = PrototypeUISprite.transform.localScale;
		colorElement.transform.localRotation = PrototypeUISprite.transform.localRotation;
    }

    public int FindIndexByColor(Color col)
    {
        // Compare and find the position of the color on the palette
        for (var i = 0; i < colors.Count; i++)
        {
            // Each channel is scaled to 0-255 and rounded before comparing, e.g. 0.2 gives 51. The
            // first full match wins, and -1 means no match.
            if (Mathf.RoundToInt(col.r * 255) == colors[i].r)
            {
                if (Mathf.RoundToInt(col.g * 255) == colors[i].g)
                {
                    if (Mathf.RoundToInt(col.b * 255) == colors[i].b)
                    {
                        if (Mathf.RoundToInt(col.a * 255) == colors[i].a)
                        {
                            return i;
                        }
                    }
                }
            }
        }
        return -1;
    }
	#endregion
}
