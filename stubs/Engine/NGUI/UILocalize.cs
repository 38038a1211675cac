// Stand-in for NGUI's UILocalize (not the real library): sets its label's text (or sprite's name) to Localization's value for its key.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	/// <summary>The key looked up in Localization.</summary>
	public string key;

	void Start()
	{
		Localize();
	}

	/// <summary>Sent by Localization when the language changes.</summary>
	void OnLocalize(Localization loc)
	{
		Localize();
	}

	/// <summary>Shows the value for the key (the key itself when the language has none).</summary>
	public void Localize()
	{
		if (string.IsNullOrEmpty(key)) return;
		string val = Localization.Localize(key);
		UIWidget w = GetComponent<UIWidget>();
		UILabel lbl = w as UILabel;
		UISprite sp = w as UISprite;
		if (lbl != null)
		{
			UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);
			if (input != null && input.label == lbl) input.defaultText = val;
			else lbl.text = val;
		}
		else if (sp != null) sp.spriteName = val;
	}
}
