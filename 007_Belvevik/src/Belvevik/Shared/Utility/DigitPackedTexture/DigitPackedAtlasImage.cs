using UnityEngine;

namespace Belvevik.Shared.Utility.DigitPackedTexture
{
    /// <summary>
    /// Where one image lies in its packed atlas, as fractions of the atlas: a 0..1 UV inside the
    /// image maps to uv * (Width, Height) + UVOffset.
    /// </summary>
    public class DigitPackedAtlasImage
    {
        public DigitPackedAtlasImage(Rect uvRect)
        {
            Width = uvRect.width;
            Height = uvRect.height;
            UVOffset = new Vector2(uvRect.x, uvRect.y);
        }

        public float Width { get; private set; }
        public float Height { get; private set; }
        public Vector2 UVOffset { get; private set; }
    }
}
