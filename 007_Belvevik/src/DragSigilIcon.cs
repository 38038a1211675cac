/*
 * Keeps a draggable, resizable box in sync with two vector properties on a material. Each
 * LateUpdate converts the box's local position into a UV offset and its sprite size into min/max
 * UV bounds. SetMaterial does the reverse: it places and sizes the box from a newly chosen
 * material's vectors, then adopts that material. A corner handle either follows the box's
 * bottom-right corner or, while pressed, sets the box size. Reset and ResetForIcon recentre the
 * box at full size or at 30% of PixelRange.
 */
using UnityEngine;

public class DragSigilIcon : MonoBehaviour 
{
    public UISprite spriteBoundingBox; 
    public BoxCollider boxCollider;
    
    public Material TargetMaterial;
    
    public DragSigilIconCorner ScaleHanlde;
 
    public string ScaleAndOffsetPropertyName = "_Icon1ScaleOffset";
    public string MinMaxPropertyName = "_Icon1MinMaxUVs";
    /// <summary>
    /// Local-unit span mapped onto the UV range. Offsets use x negated, so with the default -390, a
    /// localPosition.x of 195 gives an offset of 0.5.
    /// </summary>
    public Vector2 PixelRange = new Vector2(-390, 500);

    Vector3 _newVec = new Vector3();
    Vector4 _scaleAndOffset = new Vector4();
    Vector4 _minMax = new Vector4();

    public void LateUpdate()
    {
        // Nothing is written until a material is set. The handle is processed first so that a size
        // taken from a dragged handle shows up in this frame's bounds.
        if (TargetMaterial != null)
        {
            //Handle the deadzone scale handle
            ProcessScaleHandle();

            _scaleAndOffset.Set(1f, 1f, this.transform.localPosition.x / -PixelRange.x, this.transform.localPosition.y / PixelRange.y);
            TargetMaterial.SetVector(ScaleAndOffsetPropertyName, _scaleAndOffset);

            // The bounds are centred on 0.5 and span size/PixelRange. For a height of 250 with
            // range 500, min y is 0.25 and max y is 0.75.
            _minMax.Set(
                ((1f - spriteBoundingBox.width/PixelRange.x) * .5f), ((1f - spriteBoundingBox.height/PixelRange.y) * .5f),
                1f - ((1f - spriteBoundingBox.width / PixelRange.x) * .5f), 1f - ((1f - spriteBoundingBox.height / PixelRange.y) * .5f)
                );

            TargetMaterial.SetVector(MinMaxPropertyName, _minMax);
        }
    }

    public void SetMaterial(Material m) 
    {
        _scaleAndOffset = m.GetVector(ScaleAndOffsetPropertyName);
        // Inverts the offset mapping used in LateUpdate and keeps the current z.
        _newVec.Set(_scaleAndOffset.z * -PixelRange.x, _scaleAndOffset.w * PixelRange.y, transform.localPosition.z);
        this.transform.localPosition = _newVec;

        _minMax = m.GetVector(MinMaxPropertyName);
        // The box size is the max minus min UV times PixelRange, which inverts the bounds
        // calculation; the collider's z comes from localScale.z.
        _newVec.Set((_minMax.z - _minMax.x) * PixelRange.x, (_minMax.w - _minMax.y) * PixelRange.y, transform.localScale.z);
        spriteBoundingBox.width = System.Convert.ToInt32(_newVec.x);
        spriteBoundingBox.height = System.Convert.ToInt32(_newVec.y);
        boxCollider.size = _newVec;

        //Handle the deadzone scale handle
        ProcessScaleHandle();

        // From the next LateUpdate on, the box is written to this material, and the previous
        // material keeps its last values.
        TargetMaterial = m;
    }

    /// <summary>
    /// Responsible for resizing/repositionning the resize handle
    /// </summary>
    private void ProcessScaleHandle()
    {
        //If the user is dragging the scale handle, then change the size of the sprite (and by extension the
        //boundingbox?
        if (ScaleHanlde.IsBeingDragged == false)
        {
            // An idle handle sits at the box's bottom-right corner. A box centred at 0,0 with
            // width 200 and height 100 puts it at 100,-50.
            _newVec.Set(transform.localPosition.x + (spriteBoundingBox.width * .5f), transform.localPosition.y - (spriteBoundingBox.height * .5f), transform.localPosition.z);
            ScaleHanlde.transform.localPosition = _newVec;
        }
        else
        {
            // While the handle is dragged, the box counts as centred on its own position, so its
            // size is twice the handle's distance. A handle at 100,-50 from a box at 0,0 gives
            // width 200 and height 100.
            _newVec.Set((transform.localPosition.x - ScaleHanlde.transform.localPosition.x) * -2f, (transform.localPosition.y - ScaleHanlde.transform.localPosition.y) * 2f, transform.localScale.z);
            spriteBoundingBox.width = System.Convert.ToInt32(_newVec.x);
            spriteBoundingBox.height = System.Convert.ToInt32(_newVec.y);
            boxCollider.size = _newVec;
        }
    }

    /// <summary>
    /// Full reset: centred, with the box size equal to PixelRange; the material picks this up on
    /// the next LateUpdate.
    /// </summary>
    public void Reset()
    {
        _newVec.Set(0f, 0f, transform.localPosition.z);
        transform.localPosition = _newVec;

        _newVec.Set(PixelRange.x, PixelRange.y, transform.localScale.z);
        spriteBoundingBox.width = System.Convert.ToInt32(_newVec.x);
        spriteBoundingBox.height = System.Convert.ToInt32(_newVec.y);
        boxCollider.size = _newVec;
    }

    public void ResetForIcon()
    {
        _newVec.Set(0f, 0f, transform.localPosition.z);
        transform.localPosition = _newVec;

        // Same as Reset but at 30% of PixelRange on each axis.
        _newVec.Set(PixelRange.x * .3f, PixelRange.y * .3f, transform.localScale.z);
        spriteBoundingBox.width = System.Convert.ToInt32(_newVec.x);
        spriteBoundingBox.height = System.Convert.ToInt32(_newVec.y);
        boxCollider.size = _newVec;
    }
}
