using UnityEngine;

[ExecuteInEditMode]
public class DisplayTextureOverlay : MonoBehaviour
{
    // Texture drawn over the screen
    public Texture Image;
    private Color _previousColor;
    Rect _targetRect = new Rect();
    // Offset of the drawn image from the screen center
    public Vector2 Offset = new Vector2();
    // Change 0 - 1 to control the amount of transparency
    public float Transparency = 0.6f;
    // Scale applied to the drawn image size
    public float ImageSizeScale = 1f;

    void OnGUI()
    {
        if (Image == null)
        {
            return;
        }
        // Store cache, so we don't lose our UI color to white.
        _previousColor = GUI.color;

        // Change our alpha, so we always show a little bit
        GUI.color = new Color(_previousColor.r, _previousColor.g, _previousColor.b, Transparency);
  
        // Centering uses the unscaled size but the width and height are scaled, so with
        // ImageSizeScale 2 a 100px image starts at center-50 and spans 200px, off center.
        _targetRect.Set(Screen.width * 0.5f - Image.width * 0.5f + Offset.x, Screen.height * 0.5f - Image.height * 0.5f + Offset.y, Image.width * ImageSizeScale, Image.height * ImageSizeScale);

        // Finally...Draw texture to the screen.
        GUI.DrawTexture(_targetRect, Image);

        // Reinstate the color cache
        GUI.color = _previousColor;
    }
}
