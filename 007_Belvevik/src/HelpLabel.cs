/*
 * Creates a "HelperLabel" prefab in Start and sets up its localized text, font, optional
 * background and outline, and a layout chosen by _pivot. SetText stores the key and, once the
 * helper exists, updates its label; called before Start, it only stores the key, which Start then
 * uses. After setup, a PlayerPrefs "helpLabels" value of 0 turns the whole object off.
 */
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

/// <summary>
/// A help pop-up system that allows me to toggle help labels from PlayerPrefs, and offers a generic text showing script
/// </summary>
public class HelpLabel : MonoBehaviour 
{
	[SerializeField] private string _localizeKey;
	[SerializeField] private UIFont _font;
	[SerializeField] private UIWidget.Pivot _pivot;
	[SerializeField] private bool _hasBG;
	[SerializeField] private bool _hasOutline;
	
	GameObject _helperGO;
	
	[SerializeField] private string _layerMask = "Default";
	
	public void SetText(string text)
	{
		_localizeKey = text;
		if (_helperGO != null)
		{
			// Takes the first UILabel found among the helper's children, inactive ones included;
			// unlike Start, this text is not run through ToUpperDigit.
			UILabel label = _helperGO.GetComponentsInChildren<UILabel>(true)[0];
			if (!string.IsNullOrEmpty(_localizeKey))
			{
				label.text = _localizeKey.Localize();
			}
		}
	}
	
	void Start() 
	{
		GameObject tt = Utilities.InstantiatePrefab("HelperLabel", gameObject, true);
		// Only the instance's root object gets the named layer.
		tt.layer = LayerMask.NameToLayer(_layerMask);
		_helperGO = tt;
        UILabel label = tt.GetComponentInChildren<UILabel>();
        if (!string.IsNullOrEmpty(_localizeKey))
        {
            label.text = _localizeKey.Localize().ToUpperDigit();
        }
		label.font = _font;
		
		UISprite sprBG = tt.GetComponentInChildren<UISprite>();
		sprBG.gameObject.SetActive(_hasBG);
		
		if (_hasOutline)
		{
			label.effectStyle = UILabel.Effect.Outline;
			label.effectDistance = new Vector2(1,1);
			label.effectColor = Color.black;
		}
		
		// Only the Left, Right and Top pivots are handled; any other pivot keeps the prefab's
		// default positions and background sprite.
		switch (_pivot)
		{
			case UIWidget.Pivot.Left:
			tt.transform.localPosition = new Vector3(0,0,0);
			
			sprBG.spriteName = "help_bg_left";
			break;
			case UIWidget.Pivot.Right:
			tt.transform.localPosition = new Vector3(-150,0,0);
			label.transform.localPosition = new Vector3(80,0,-1);
			
			sprBG.spriteName = "help_bg_right";
			break;
			case UIWidget.Pivot.Top:
			tt.transform.localPosition = new Vector3(-100f, -16f, 0f);
			label.transform.localPosition = new Vector3(65f, -12f, -1);
			label.width = 115;
			
			sprBG.spriteName = "help_bg_top";
			sprBG.width = 130;
			sprBG.height = 48;
			break;
		}
		
		// A missing key gives -1, so only an explicit stored 0 hides the label.
		int value = PlayerPrefs.GetInt("helpLabels", -1);
		if (value == 0)
			gameObject.SetActive(false);
		
	}
}
