// Stand-in for NGUI's UIPopupList (not the real library): keeps its items and selection, shows it on its label, fires onSelectionChange and sends functionName.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public delegate void OnSelectionChange(string item);

	public List<string> items = new List<string>();
	/// <summary>The label that shows the selection.</summary>
	public UILabel textLabel;
	/// <summary>The object that gets functionName(selection) when the selection changes.</summary>
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	/// <summary>Called with the new selection.</summary>
	public OnSelectionChange onSelectionChange;

	[SerializeField] string mSelectedItem;

	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (textLabel != null) textLabel.text = value;
			if (onSelectionChange != null) onSelectionChange(mSelectedItem);
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Start()
	{
		// A list with no selection shows its first item.
		if (string.IsNullOrEmpty(mSelectedItem))
		{
			if (items.Count > 0) selection = items[0];
		}
		else if (textLabel != null) textLabel.text = mSelectedItem;
	}
}
