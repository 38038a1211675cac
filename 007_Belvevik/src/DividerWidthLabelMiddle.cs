using UnityEngine;

/// <summary>
/// A script that allows U to resize the width of a label, along with the divider widths on either side
/// In order to make this label appear centered between the dividers
/// currently just works for label middle
/// </summary>
public class DividerWidthLabelMiddle : MonoBehaviour 
{
	[SerializeField] UILabel _resizeLabel;
	
	[SerializeField] UISprite _divLeft;
	[SerializeField] UISprite _divRight;
	
	[SerializeField] float _maxWidth;
	
	/// <summary>
	/// Runs every frame so the dividers follow any text change without callers needing to notify.
	/// </summary>
	void Update()
	{
		if(_resizeLabel.font != null)
		{
			float width = _resizeLabel.CalculatePrintedSize(_resizeLabel.text).x;
			// Each divider gets half the spare width, rounded up; e.g. max 200 and text 151 gives
			// 25 each. Text wider than max makes this negative.
			_divLeft.width = Mathf.CeilToInt((_maxWidth - width)*.5f);
			_divRight.width = Mathf.CeilToInt((_maxWidth - width)*.5f);
		}
	}
}
