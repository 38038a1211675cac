/*
 * Turns a radio-button prefab into a tab whose width follows its label text. Setting Data or Font
 * writes the label and calls ExpandWidthToTextSize. That method clamps the printed text width
 * between MinWidth and MaxWidth, pushes the result through Dimensions, and raises onChangeSize
 * when the size changed. Setting Data then also raises onUpdateData. The Dimensions setter sizes
 * the off, on and hover sprites, the label and the collider together, and the getter reads back
 * the largest of them.
 */
using UnityEngine;

public class BelvevikTabWidget : MonoBehaviour
{
    #region public EventHandlers mirroring Monobehavior
    public UIEventListener.VoidDelegate onChangeSize;
    public UIEventListener.VoidDelegate onUpdateData;
    #endregion

    #region private fields
	[SerializeField]
	private RadioButton     _radioButton;
	
	[SerializeField]
	private UIEventListener _eventListener;
	
	[SerializeField]
	private BoxCollider _boxCollider;
    
    [SerializeField]
    private UIDragPanelContents _dragContents;
	
	private BelvevikTabData         _data;
	#endregion

    #region public API
    public BelvevikTabData Data
	{
		set
		{
            _data = value;
			Text = _data.label;
            if ( onUpdateData != null )
            {
                onUpdateData(gameObject);
            }
		}
        get
        {
            return _data;
        }
	}
	
    /// <summary>
    /// Both default to 0, which clamps any text to width 0, so they need to be set before Text or
    /// Font.
    /// </summary>
    public float MaxWidth { get; set; }
    public float MinWidth { get; set; }
    public Transform TabRoot
    {
        get
        {
            return _radioButton.radioButtonRoot;
        }
        set
        {
            _radioButton.radioButtonRoot = value;
        }
    }
    public string Text
	{
        get
        {
            return _radioButton.label.text;
        }
        set
        {
            _radioButton.label.text = value;
            ExpandWidthToTextSize();
        }
	}
	
	public UIFont Font
	{
        get
        {
            return _radioButton.label.font;
        }
		set
		{
            _radioButton.label.font = value;
            ExpandWidthToTextSize();
        }
	}
	
	public Color TextColor
	{
        get
        {
            return _radioButton.label.color;
        }
		set
        {
            // Only the RGB channels of value are used; the label keeps its current alpha.
            _radioButton.label.color = new Color(value.r, value.g, value.b, _radioButton.label.color.a);
        }
	}

    [SerializeField]
    private float _textPadding = 5.0f;
	public void ExpandWidthToTextSize()
	{
		Vector2 oldDims = Dimensions;
		Vector2 lbl		= _radioButton.label.CalculatePrintedSize(Text);
		
		// Example: a printed width of 80 with limits 100 and 150 gives a label width of 100 and
		// sprites 110 wide at the default padding of 5; the height is kept.
		Dimensions = new Vector2(Mathf.Clamp(lbl.x, MinWidth, MaxWidth), Dimensions.y);
		            
		if(oldDims != Dimensions)
		{
			if(onChangeSize != null)
				onChangeSize(this.gameObject);
		}
	}
	
	public Vector2 Dimensions
	{
		set
		{
			// The sprites get the padding on both sides while the label keeps the raw width and is
			// centered inside them: for value (100, 50), the sprites are 110 wide and the label
			// sits at (55, -25).
			int width = (int)Belvevik.Shared.Utility.Utilities.Round(value.x+ _textPadding*2);
			
			int labelWidth = (int) Belvevik.Shared.Utility.Utilities.Round(value.x);
			int height = (int) Belvevik.Shared.Utility.Utilities.Round(value.y);
			
			_radioButton.offSprite.width = width;
			_radioButton.offSprite.height = height;
			
			_radioButton.onSprite.width = width;
			_radioButton.onSprite.height = height;
			
			_radioButton.hoverSprite.width = width;
			_radioButton.hoverSprite.height = height;
			
			_radioButton.label.width = labelWidth;
			_radioButton.label.height = height;
			
			_radioButton.label.transform.localPosition = new Vector3(_textPadding+ value.x*0.5f, -value.y*0.5f, -1);
			
			_boxCollider.size = new Vector3(labelWidth, value.y*2, 0);
			_boxCollider.center = new Vector3(labelWidth*0.5f, 0, -1);
		}
		get
		{
			// The width read here includes twice the text padding, so writing it straight back
			// widens the tab by that amount again.
			return new Vector2(GetMaxWidth(), GetMaxHeight());
		}
	}

	private int GetMaxWidth()
	{
		return Mathf.Max(new int[]{_radioButton.offSprite.width, _radioButton.onSprite.width, _radioButton.hoverSprite.width, 
            _radioButton.label.width});
	}
	
	private int GetMaxHeight()
	{
		return Mathf.Max(new int[]{_radioButton.offSprite.height, _radioButton.onSprite.height, _radioButton.hoverSprite.height, 
            _radioButton.label.height});
    }

    public UIDragPanelContents GetDragContents()
    {
       return _dragContents;
    }

    public UIEventListener EventListener
    {
        get { return _eventListener; }
    }
    
    public RadioButton RadioButton
    {
        get { return _radioButton; }
    }
    #endregion
}
