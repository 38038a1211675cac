/*
 * Keeps a sprite centred inside a padded area whose size is set through OverallWidthHeight.
 */
using UnityEngine;
using Belvevik.Shared.Utility;

public class CenteredSpriteContainerFixedSize : MonoBehaviour
{
	[SerializeField] private PaddingWidget _padding;
	[SerializeField] private UISprite _sprite;
	
	/// <summary>
	/// The setter moves the sprite half the width right and half the height down, so (100, 40)
	/// places it at (50, -20).
	/// </summary>
	public Vector2 OverallWidthHeight  { get { return _padding.PaddingWidthHeight; } set { _padding.PaddingWidthHeight = value; _sprite.transform.localPosition = new Vector2( value.x * 0.5f, -value.y * 0.5f ); } }
	public string SpriteName { get { return _sprite.spriteName; } set { _sprite.ChangeSprite( value ); } }
	public Color SpriteColor { get { return _sprite.color; } set { _sprite.color = value; } }
	public UIAtlas SpriteAtlas { set { _sprite.atlas = value; } }
}
