/*
 * Divides a fixed 558-unit span between a left sliced sprite and an arrow placed where it ends,
 * both sized through localScale.
 */
using UnityEngine;

public class SlicedArrowPanel : MonoBehaviour
{
    public UISlicedSprite _leftOfArrow;
    public UISlicedSprite _arrow;

    private float _progress;
    private int spanOfArrow = 558;
    private int startX = 28;
    private int endX = 485;

    public void Progress(float progress)
    {
        _progress = Mathf.Clamp01(progress);
        // Progress 0.5 gives 28 + 457 * 0.5 = 256 after truncation, leaving 302 for the arrow.
        int width = (int)(startX + (endX - startX) * _progress);

        _leftOfArrow.transform.localScale = new Vector3(width, _leftOfArrow.transform.localScale.y, _leftOfArrow.transform.localScale.z);
        _arrow.transform.localPosition = new Vector3(width, _arrow.transform.localPosition.y, _arrow.transform.localPosition.z);
        _arrow.transform.localScale = new Vector3(spanOfArrow - width, _arrow.transform.localScale.y, _arrow.transform.localScale.z);
    }
}
