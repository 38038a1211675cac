// Stand-in for NGUI's UIInput (not the real library): keeps its text on its label, takes typed text by the OnInput message, fires onSubmit/onSelect/onDeselect.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate char Validator(string currentText, char nextChar);
	public delegate void OnSubmit(string inputString);
	public delegate void OnSelectChange(string inputString);

	/// <summary>The label that shows the text.</summary>
	public UILabel label;
	/// <summary>The most characters the text takes; 0 for no limit.</summary>
	public int maxChars = 0;
	/// <summary>The label's colour while the input is selected or holds text.</summary>
	public Color activeColor = Color.white;
	/// <summary>Whether selecting the input empties it.</summary>
	public bool clearOnSelect = false;
	/// <summary>Whether the label shows the text as asterisks.</summary>
	public bool isPassword = false;
	/// <summary>Checks (and may change) each typed character; '\0' drops it.</summary>
	public Validator validator;

	/// <summary>Called with the text when Return is typed.</summary>
	public OnSubmit onSubmit;
	/// <summary>Called with the text when the input is selected.</summary>
	public OnSelectChange onSelect;
	/// <summary>Called with the text when the input loses the selection.</summary>
	public OnSelectChange onDeselect;

	string mText = "";
	string mDefaultText = "";
	Color mDefaultColor = Color.white;
	bool mDoInit = true;
	bool mSelected = false;

	/// <summary>The text the label shows while the input is empty: the label's first text unless set.</summary>
	public string defaultText
	{
		get { Init(); return mDefaultText; }
		set
		{
			Init();
			bool showingDefault = string.IsNullOrEmpty(mText);
			mDefaultText = value ?? "";
			if (showingDefault) UpdateLabel();
		}
	}

	public string text
	{
		get { Init(); return mText; }
		set
		{
			Init();
			mText = value ?? "";
			if (maxChars > 0 && mText.Length > maxChars) mText = mText.Substring(0, maxChars);
			UpdateLabel();
		}
	}

	/// <summary>Whether the input has the selection (UICamera.selectedObject).</summary>
	public bool selected
	{
		get { return mSelected; }
		set
		{
			if (value) UICamera.selectedObject = gameObject;
			else if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
			else OnSelect(false);
		}
	}

	/// <summary>Empties the input, so that its label shows the default text.</summary>
	public void ResetToDefaultText()
	{
		text = "";
	}

	void Init()
	{
		if (!mDoInit) return;
		mDoInit = false;
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (label != null)
		{
			mDefaultText = label.text;
			mDefaultColor = label.color;
		}
	}

	void UpdateLabel()
	{
		if (label == null) return;
		label.password = isPassword;
		bool empty = string.IsNullOrEmpty(mText);
		label.text = (empty && !mSelected) ? mDefaultText : mText;
		label.color = (mSelected || !empty) ? activeColor : mDefaultColor;
	}

	void Awake() { Init(); }

	/// <summary>Sent by UICamera (or selected) when the input gains or loses the selection.</summary>
	void OnSelect(bool isSelected)
	{
		Init();
		if (mSelected == isSelected) return;
		mSelected = isSelected;
		if (isSelected)
		{
			if (clearOnSelect) mText = "";
			UpdateLabel();
			if (onSelect != null) onSelect(mText);
		}
		else
		{
			UpdateLabel();
			if (onDeselect != null) onDeselect(mText);
		}
	}

	/// <summary>Typed text: '\b' deletes the last character, Return submits (an empty field its default text), any other character goes through the validator and maxChars.</summary>
	void OnInput(string input)
	{
		Init();
		if (!enabled || string.IsNullOrEmpty(input)) return;
		for (int i = 0; i < input.Length; ++i)
		{
			char c = input[i];
			if (c == '\b')
			{
				if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1);
			}
			else if (c == '\r' || c == '\n')
			{
				UpdateLabel();
				// As NGUI's input, an empty field submits the default text that its label shows.
				if (onSubmit != null) onSubmit(string.IsNullOrEmpty(mText) ? mDefaultText : mText);
			}
			else if (c >= ' ')
			{
				if (validator != null) c = validator(mText, c);
				if (c == 0) continue;
				if (maxChars > 0 && mText.Length >= maxChars) continue;
				mText += c;
			}
		}
		UpdateLabel();
	}
}
